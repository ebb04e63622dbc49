/*
 * Runs the revive offer after a game is lost. A bar fills over the configured timeout, and the
 * player can revive by paying coins or by watching the "p_revive" rewarded ad. When time runs out,
 * Close animates the popup away and finishes the game. An animated Show sets up the cost, the
 * timer and the visible button, then chains the background pop, the heart pulse and the delayed
 * close button; a non-animated Show resumes the offer. timerActive gates both the countdown in
 * Update and the button handlers, and it is cleared before any action starts.
 */
using UnityEngine;
using UnityEngine.UI;
using ELBELIA;

public class ContinueController : MonoBehaviour {
	[SerializeField]
	private GameObject background;
	[SerializeField]
	private GameObject imgBar, imgHeart, btnCoins, btnVideo, lblBtnCoins;
	[SerializeField]
	private AudioClip smashSound, popupSound;

	private Image imageBar;
	/// <summary>
	/// time counts up in seconds from zero to timeout, and the bar fill is time / timeout.
	/// </summary>
	private float timeout, time;
	private int saveGameCost;
	[HideInInspector]
	public bool timerActive = false;
	/// <summary>
	/// Records whether the close button was offered, so a resumed Show can restore the bottom bar
	/// in the same state.
	/// </summary>
	private bool btnCloseVisible = false;

	public void Show(bool animate = true) {
		gameObject.SetActive(true);

		// Turns taps back on after Close turned them off.
		btnCoins.GetComponent<Image>().raycastTarget = true;
		btnVideo.GetComponent<Image>().raycastTarget = true;

		if (animate) {
			//reset the flag
			btnCloseVisible = false;

			saveGameCost = RSettings.GetInt("SaveGameCost");
			lblBtnCoins.GetComponent<LabelController>().parameters = new object[]{saveGameCost};
			timerActive = false;

			//init timer for the button
			time = 0;
			timeout = RSettings.GetFloat("SaveGameTimeout");
			imageBar = imgBar.GetComponent<Image>();
			imageBar.fillAmount = 0;

			// Only one revive button shows: video when an ad is ready, otherwise coins.
			bool rewardedAvailable = AdsManager.Instance.IsRewardedAdAvailable("p_revive");
			btnVideo.SetActive(rewardedAvailable);
			btnCoins.SetActive(!rewardedAvailable);

			imgHeart.GetComponent<Animator2D>().StopAllAnimations().SetScale(1f);
			background.SetActive(false);
			// Schedules the background pop-in 0.3 seconds after the hidden background appears.
			GetComponent<Animator2D>().StopAllAnimations().StartAnimation().
			PerformAction(AnimateBackground, 0.3f);
		} else {
			//resume the button timer
			timerActive = true;

			GameStateController.instance.ShowTopBar(TopBarElements.Continue, false);
			if(btnCloseVisible)
				GameStateController.instance.ShowBottomBar(BottomBarElements.Continue, false);
			else
				GameStateController.instance.HideBottomBar(false);
		}
	}

	void OnEnable() {
        AdsManager.OnFullscreenFinished += FullscreenFinished;
	}
	
	void OnDisable() {
        AdsManager.OnFullscreenFinished -= FullscreenFinished;
    }
    
    /// <summary>
    /// After a fullscreen ad, the countdown resumes and the close button appears at once.
    /// </summary>
    private void FullscreenFinished() {
        timerActive = true;
        btnCloseVisible = true;
        GameStateController.instance.ShowBottomBar(BottomBarElements.Continue, false);
    }

	private void OnVideoAdRewardReceived(string placeId, bool finished) {
		// Revives only when the ad finished, the placement matches and the countdown had not run
		// out.
		if (finished &&
			placeId.Equals("p_revive") &&
			time < timeout) {
			timerActive = false;
			DataManager.Instance.rewardedVideoViewed = true;
			GameStateController.instance.SaveGameAndContinue();

			AdsManager.Instance.TrackEvent(AnalyticsKeys.watched_video+AnalyticsKeys._revive, null, AnalyticsNetwork.ForAnalytics);
		}
	}

	void OnApplicationFocus(bool hasFocus) {
		if (hasFocus) {
			// Ad availability can change while the app is out of focus, so the choice is
			// refreshed, but only while a revive button is showing.
			if (btnVideo.activeSelf || btnCoins.activeSelf) {
				bool rewardedAvailable = AdsManager.Instance.IsRewardedAdAvailable("p_revive");
				btnVideo.SetActive(rewardedAvailable);
				btnCoins.SetActive(!rewardedAvailable);
			}
		}
	}

	public void Close() {
		timerActive = false;

		// Blocks further taps during the closing animation.
		btnCoins.GetComponent<Image>().raycastTarget = false;
		btnVideo.GetComponent<Image>().raycastTarget = false;

		GameStateController.instance.HideTopBar();
		GameStateController.instance.HideBottomBar();
		// Pops to 1.2, shrinks to zero, then calls FinishGame.
		background.GetComponent<Animator2D>().StartAnimation().
		ScaleTo(1.2f, 0.05f).PerformAction(GameStateController.instance.PlayPopupSound).
		ScaleTo(0f, 0.15f, Easing.easeOut).PerformAction(GameplayController.instance.FinishGame);
	}
	
	private void AnimateBackground() {
		background.GetComponent<Animator2D>().Activate().SetScale(0f).StartAnimation().
		ScaleTo(1.2f, 0.15f, Easing.easeIn).PerformAction(PlaySmashSound).
		ScaleTo(1f, 0.05f).PerformAction(AnimateHeart);
	}

	private void PlaySmashSound() {
		SoundController.instance.PlayAudioClip(smashSound);
	}
	
	void Update() {
		// With a timeout of 5 s at 60 fps, each frame adds about 0.017 s. Once time reaches 5 it
		// is clamped, Close runs, and the bar shows full.
		if (timerActive && time < timeout) {
			time += Time.deltaTime;
			if (time >= timeout) {
				time = timeout;
				Close();
			}

			imageBar.fillAmount = time/timeout;
		}
	}

	private void ShowBtnClose() {
		btnCloseVisible = true;
		GameStateController.instance.PlayPopupSound();
		GameStateController.instance.ShowBottomBar(BottomBarElements.Continue, true);
	}
	
	private void AnimateHeart() {
		// The countdown starts only once the background has settled.
		timerActive = true;
		
		imgHeart.GetComponent<ELBELIA.Animator2D>().StartAnimation().Delay(0.6f).
		ScaleTo(1.1f, 0.1f).ScaleTo(1f, 0.3f).CycleAnimation();
		
		// instantSkip makes the close button appear with no delay.
		float skipDelay = DataManager.Instance.instantSkip ? 0f : RSettings.GetFloat("SaveGameSkipTimeDelay");
		if (skipDelay > 0f) {
			GetComponent<Animator2D>().StartAnimation().PerformAction(ShowBtnClose, skipDelay);
		} else {
			ShowBtnClose();
		}
	}

	public void BtnCoinsPressed() {
		if (timerActive) {			
			// Cleared first so a second tap cannot pay twice; if the coins are short, the shop
			// opens and the countdown stays paused.
			timerActive = false;
			if (DataManager.Instance.ChangeCoinsValueBy(-saveGameCost, false)) {
				DataManager.Instance.rewardedVideoViewed = true;
				GameStateController.instance.SaveGameAndContinue();	
			} else {
				GameStateController.instance.BtnShopPressed();
			}
		}
	}
	
	public void BtnVideoPressed() {
		if (timerActive) {
			// If the ad stopped being available after Show, swaps to the coins button instead of
			// starting the ad.
			if (AdsManager.Instance.IsRewardedAdAvailable("p_revive")) {
				timerActive = false;
				GameStateController.instance.OverlayScreenWithLoading(true, 2f);
				AdsManager.Instance.StartRewardedAd("p_revive", OnVideoAdRewardReceived);
			} else {
				btnVideo.SetActive(false);
				btnCoins.SetActive(true);
			}
		}
	}

}
