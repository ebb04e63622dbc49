/*
 * Runs a gift popup in one of two modes chosen by videoGift. In free mode, a countdown from
 * DataManager must reach zero before a screen tap opens the gift. In video mode, a button opens
 * it, either free up to the VideoGiftFreeCount setting or after a rewarded ad. Show resets every
 * animated piece and drops the box in, and AnimateGift then makes it bob; StartGiftOpenning shakes
 * the box and hands off to OpenGift, which pays out coins or sometimes a ball. When the countdown
 * reaches zero, Update calls CloseGift, which shuts the lid. The opened flag blocks a second
 * opening until Show or CloseGift clears it.
 */
using UnityEngine;
using System;
using UnityEngine.UI;
using ELBELIA;

public class GiftMenuController : MonoBehaviour {
	[SerializeField] private bool videoGift;
	/// <summary>
	/// Resting spot of the box: Show drops it here from 400 up, and both the bob and the shake
	/// return to it.
	/// </summary>
	private Vector2 giftInitPosition = Vector2.up * 20;
	[SerializeField] private GameObject gift;
	[SerializeField] private GameObject imageGiftTop;
	[SerializeField] private GameObject imageGiftBottom;
	[SerializeField] private GameObject imageTap;
	[SerializeField] private GameObject imageGiftShadow;
	[SerializeField] private GameObject numberCoinsValue;
	[SerializeField] private GameObject ballObject;
	[SerializeField] private GameObject btnVideo;
	[SerializeField] private GameObject lblNextGiftTime;
	[SerializeField] private GameObject lblBtnVideo;
	[SerializeField] private AudioClip openGiftSound;

	/// <summary>
	/// Seconds until the free gift can be opened; zero or below means it is ready. It is reloaded
	/// from DataManager on Show, on regaining focus and after each free opening.
	/// </summary>
	float timeToFreeGift;
	/// <summary>
	/// Last whole-second value written to the label, so the text is rebuilt only when the
	/// rounded-up second changes.
	/// </summary>
	int timeToFreeGiftInt;
	int frameRate = 33;
	bool opened = false;
	/// <summary>
	/// Decided once per Show: true while fewer video gifts have been opened than
	/// VideoGiftFreeCount, so the button opens the gift without an ad.
	/// </summary>
	bool videoGiftFree;

	#region Unity Startup
	public void Show() {
		DataManager.Instance.videoGiftCounter = 0;
		timeToFreeGift = DataManager.Instance.timeToNextFreeGift;

		opened = false;
		gameObject.SetActive(true);

		if (videoGift) {
			btnVideo.SetActive(true);
			// With VideoGiftFreeCount 2 and one gift opened, this is true and the label key is
			// continue; after the second opening it becomes continueVideo.
			videoGiftFree = DataManager.Instance.videoGiftsOpened < RSettings.GetInt("VideoGiftFreeCount");
			lblBtnVideo.GetComponent<LabelController>().textKey = videoGiftFree ? "continue" : "continueVideo";

			float skipPopupAnimationTime = DataManager.Instance.instantSkip ? 0.2f : RSettings.GetFloat("VideoGiftSkipTimeDelay"); // 0.2f - standart popup animation time
			GetComponent<BaseMenuController>().Show(true, skipPopupAnimationTime);
		} else {
			// The countdown label is visible only while time remains, and its text is filled here
			// at once rather than on the next Update.
			lblNextGiftTime.GetComponent<Animator2D>().StopAllAnimations().SetOpacity(1f).Activate(timeToFreeGift > 0);
			UpdateLblNextGiftTime((int)Mathf.Ceil(timeToFreeGift));
			ballObject.GetComponent<Animator2D>().StopAllAnimations().SetScale(0.5f).Activate(false);
			imageTap.GetComponent<Animator2D>().StopAllAnimations().SetOpacity(1f).Activate(false);

			GetComponent<BaseMenuController>().Show(true, 0.2f);
		}

		numberCoinsValue.GetComponent<Animator2D>().StopAllAnimations().SetScale(1f).Activate(false);
		// Lid and base snap back to their closed offsets of plus and minus 135, undoing the spread
		// that OpenGift makes.
		imageGiftTop.GetComponent<Animator2D>().StopAllAnimations().SetPosition(Vector2.up * 135f);
		imageGiftBottom.GetComponent<Animator2D>().StopAllAnimations().SetPosition(Vector2.down * 135f);
		// The box starts 400 up and transparent, then fades in and falls to rest over 0.2 s after
		// a 0.1 s delay; AnimateGift runs only when the fall ends.
		gift.GetComponent<Animator2D>().StopAllAnimations().SetPosition(Vector2.up * 400f).SetOpacity(0f);
		gift.GetComponent<Animator2D>().StartAnimation().Delay(0.1f).FadeTo(1f, 0.2f);
		gift.GetComponent<Animator2D>().StartAnimation().Delay(0.1f).MoveTo(giftInitPosition, 0.2f).PerformAction(AnimateGift);
		imageGiftShadow.GetComponent<Animator2D>().SetOpacity(0f).Activate().StartAnimation().Delay(0.1f).FadeTo(1f, 0.2f);
	}

	/// <summary>
	/// On regaining focus, the video button is rechecked against ad availability, and a running
	/// free countdown is resynced from DataManager's stored value. UpdateTimeToFreeGift(0) then
	/// refreshes the label, or closes the gift if the time is already up.
	/// </summary>
	void OnApplicationFocus(bool hasFocus) {
		if (hasFocus) {
			if (videoGift) {
				if (!opened) {
					btnVideo.SetActive(AdsManager.Instance.IsRewardedAdAvailable("p_open_chest"));
				}
			} else {
				if (timeToFreeGift > 0) {
					timeToFreeGift = DataManager.Instance.timeToNextFreeGift;
					UpdateTimeToFreeGift(0);
				}
			}
		}
	}

	void OnVideoAdRewardReceived(string placeId, bool finished) {
		// Only a finished view of p_open_chest opens the gift; a skipped ad or any other place
		// leaves the button as it is.
		if (finished && placeId.Equals("p_open_chest")) {
			DataManager.Instance.rewardedVideoViewed = true;

			btnVideo.SetActive(false);
			StartGiftOpenning();
			GetComponent<BaseMenuController>().Show(false, 0.2f);

			AdsManager.Instance.TrackEvent(AnalyticsKeys.watched_video + AnalyticsKeys._gift);
		}
	}
	#endregion
	#region Update Methods
	/// <summary>
	/// Callers run this only while time remains, so CloseGift fires once per countdown. Rounding up
	/// means 4.3 s shows 5 and 3.9 s shows 4.
	/// </summary>
	void UpdateTimeToFreeGift(float deltaTime) {
		timeToFreeGift -= deltaTime;
		if (timeToFreeGift <= 0) {
			CloseGift();
		}

		int timeToFreeGiftNewInt = (int)Mathf.Ceil(timeToFreeGift);
		if (timeToFreeGiftInt != timeToFreeGiftNewInt) {
			UpdateLblNextGiftTime(timeToFreeGiftNewInt);
		}
	}

	void Update() {
		if (videoGift) {
			return;
		}

		if (timeToFreeGift > 0) {
			UpdateTimeToFreeGift(Time.deltaTime);
		}

		if (activeBallSprites != null) {
			// Frame time is capped at 0.1 s so that a long hitch cannot jump the ball animation
			// far ahead.
			float deltaTime = Time.deltaTime > 0.1f ? 0.1f : Time.deltaTime;
			UpdateBallFrame(deltaTime);
		}
	}

	int spriteIndex;
	float spriteIndexFloat;
	Sprite[] activeBallSprites;
	/// <summary>
	/// Advances a fractional frame index and wraps it into the array. With 10 sprites, 9.5 plus
	/// 0.033 × 33 gives about 10.59, which wraps to 0.59, so frame 0 is shown.
	/// </summary>
	void UpdateBallFrame(float delta) {
		spriteIndexFloat += delta * frameRate;

		float count = activeBallSprites.Length;
		while (spriteIndexFloat >= count) {
			spriteIndexFloat -= count;
		}

		int spriteIndexNew = (int)spriteIndexFloat;
		if (spriteIndexNew != spriteIndex) {
			spriteIndex = spriteIndexNew;
			ballObject.GetComponent<Image>().sprite = activeBallSprites[spriteIndex];
		}
	}

	/// <summary>
	/// Shows mm:ss, with an hh: prefix only from one hour up: 3725 gives 01:02:05 and 59 gives
	/// 00:59. The string is passed as a label format parameter.
	/// </summary>
	void UpdateLblNextGiftTime(int time) {
		timeToFreeGiftInt = time;
		int hours = timeToFreeGiftInt / 60 / 60;
		int mins = (timeToFreeGiftInt / 60) % 60;
		int secs = timeToFreeGiftInt % 60;

		string value = mins.ToString("D2") + ":" + secs.ToString("D2");
		if (hours > 0) {
			value = hours.ToString("D2") + ":" + value;
		}

        lblNextGiftTime.GetComponent<LabelController>().parameters = new object[] { value };
	}
	#endregion
	void EnableLabelNextGiftTimeAnimated(bool animated) {
		if (animated) {
			lblNextGiftTime.GetComponent<Animator2D>().SetOpacity(0f).Activate().StartAnimation().FadeTo(1f, 0.2f);
		} else {
			lblNextGiftTime.GetComponent<Animator2D>().SetOpacity(1f).Activate();
		}
	}

	/// <summary>
	/// Only free gifts have a tap hint: it fades in after 0.2 s and, from 1 s on, pulses to scale
	/// 1.2 and back in a loop.
	/// </summary>
	void EnableImageTap() {
		if (!videoGift) {
			imageTap.GetComponent<Animator2D>().SetOpacity(0f).SetScale(1f).Activate();
			imageTap.GetComponent<Animator2D>().StartAnimation().Delay(0.2f).FadeTo(1f, 0.2f);
			imageTap.GetComponent<Animator2D>().StartAnimation().Delay(1f).ScaleTo(1.2f, 0.1f).ScaleTo(1f, 0.2f).CycleAnimation();
        }
	}

	void AnimateGift() {
		// Endless bob of 30 units up and back, each leg lasting 1 s; the tap hint is enabled here
		// so that it appears only after the box settles.
		gift.GetComponent<Animator2D>().StartAnimation().MoveBy(Vector2.up * 30, 1, Easing.easeInOut).MoveTo(giftInitPosition, 1, Easing.easeInOut).CycleAnimation();

		if (timeToFreeGift <= 0) {
			EnableImageTap();
		}
	}

	public void ScreenTouched() {
		if (!videoGift && !opened && timeToFreeGift <= 0) {
			StartGiftOpenning();
			AdsManager.Instance.TrackEvent(AnalyticsKeys.free_gift_pressed);
		}
	}

	/// <summary>
	/// Setting opened first makes repeat taps do nothing. The box shakes ten times while it
	/// squeezes to 0.9 over 1 s, and the end of the squeeze calls OpenGift.
	/// </summary>
	void StartGiftOpenning() {
		opened = true;
		Vector2 shakeRight = new Vector2(20, 65);
		Vector2 shakeLeft = new Vector2(-20, 65);

		gift.GetComponent<Animator2D>().StopAllAnimations().SetPosition(giftInitPosition);
		gift.GetComponent<Animator2D>().StartAnimation().MoveTo(shakeRight, 0.05f).MoveTo(shakeLeft, 0.05f).RepeatTimes(10);
		gift.GetComponent<Animator2D>().StartAnimation().ScaleTo(0.9f, 1f).PerformAction(OpenGift);

		if (videoGift) {
			DataManager.Instance.videoGiftsOpened++;
		} else {
			// For free gifts the next countdown starts at once, so the label already shows the new
			// wait when OpenGift fades it in.
			DataManager.Instance.freeGiftsOpened++;
            DataManager.Instance.ResetFreeGiftTimer();
            timeToFreeGift = DataManager.Instance.timeToNextFreeGift;
			UpdateLblNextGiftTime((int)Mathf.Ceil(timeToFreeGift));
			imageTap.GetComponent<Animator2D>().StartAnimation(true).FadeTo(0f, 0.1f, Easing.easeOut).Deactivate(0f);
        }

        SoundController.instance.PlayAudioClip(openGiftSound);
	}

	void OpenGift() {
		gift.GetComponent<Animator2D>().StopAllAnimations().SetPosition(giftInitPosition).StartAnimation().ScaleTo(1f, 0.06f);
		imageGiftTop.GetComponent<Animator2D>().StartAnimation().MoveTo(Vector2.up * 220, 0.1f);
		imageGiftBottom.GetComponent<Animator2D>().StartAnimation().MoveTo(Vector2.down * 190, 0.1f);
		
		if (!videoGift) {
			EnableLabelNextGiftTimeAnimated(true);
		}

		// A draw of 0.3 against a chance of 0.25 gives coins; video gifts never give a ball.
		bool isBall = !videoGift && UnityEngine.Random.Range(0f, 1f) <= RSettings.GetFloat("FreeGiftBallChance");
		if (isBall) {
			BallsInfo info = BallsInfo.instance;
			int index = info.AnyBallIndexForPrize();

			// A ball that is already unlocked is still displayed, but it is not made active and no
			// unlock event is tracked.
			if (!info.BallUnlocked(index)) {
				info.UnlockBall(index);
				DataManager.Instance.activeBallIndex = index;
				string suffix = BallsInfo.instance.balls[index].iapSuffix;
				AdsManager.Instance.TrackEvent(AnalyticsKeys.unlock_ball + suffix + AnalyticsKeys._gift);
			}

			// Setting activeBallSprites starts the frame cycle in Update; CloseGift clears it.
			activeBallSprites = info.balls[index].sprites;
			ballObject.GetComponent<Image>().sprite = info.BallSprite(index);
			ballObject.GetComponent<Animator2D>().StopAllAnimations().SetPosition(Vector2.down * 10).SetScale(Vector2.one * 0.1f).Activate();
			ballObject.GetComponent<Animator2D>().StartAnimation().ScaleTo(0.56f, 0.1f).ScaleTo(0.5f, 0.03f);
			ballObject.GetComponent<Animator2D>().StartAnimation().MoveTo(Vector2.down * 10, 1, Easing.easeInOut).MoveTo(Vector2.down * 30, 1, Easing.easeInOut).CycleAnimation();
		} else {
			// generate coins
			int value = 0;
			if (videoGift) {
				value = RSettings.GetInt("VideoAdReward");
			} else {
				// The integer Random.Range excludes its upper bound, hence the +1. With min 10,
				// max 20 and a multiplier of 2, the payout is 20 to 40.
				value = UnityEngine.Random.Range(RSettings.GetInt("FreeGiftValueMin"), RSettings.GetInt("FreeGiftValueMax") + 1);
				value *= DataManager.Instance.coinsMultiplier;
			}

			DataManager.Instance.ChangeCoinsValueBy(value);
			numberCoinsValue.GetComponent<NumberController>().value = value;
			numberCoinsValue.GetComponent<Animator2D>().Activate().SetScale(Vector2.one * 0.2f).StartAnimation().ScaleTo(1.1f, 0.1f).ScaleTo(1f, 0.03f);
		}

		GameStateController.instance.GenerateBang(isBall, giftInitPosition);
	}

	/// <summary>
	/// Called when the countdown expires. If a prize is shown, the lid closes, any coin or ball
	/// readout shrinks away, and AnimateGift restarts the bob and tap hint; if not, only the tap
	/// hint is enabled.
	/// </summary>
	void CloseGift() {
		activeBallSprites = null;
		lblNextGiftTime.GetComponent<Animator2D>().StartAnimation().FadeTo(0f, 0.2f).Deactivate(0f);

		if (opened) {
			opened = false;
			imageGiftTop.GetComponent<Animator2D>().StartAnimation().MoveTo(Vector2.up * 135f, 0.1f);
			imageGiftBottom.GetComponent<Animator2D>().StartAnimation().MoveTo(Vector2.down * 135f, 0.1f).PerformAction(AnimateGift);

			if (numberCoinsValue.activeSelf) {
				numberCoinsValue.GetComponent<Animator2D>().StopAllAnimations().StartAnimation().ScaleTo(0.2f, 0.1f).Deactivate(0f);
			}

			if (ballObject.activeSelf) {
				ballObject.GetComponent<Animator2D>().StopAllAnimations().StartAnimation().ScaleTo(0.1f, 0.1f).Deactivate(0f);
			}
		} else {
			EnableImageTap();
		}
	}

	/// <summary>
	/// A free video gift opens at once. Otherwise an available ad starts behind a 2 s loading
	/// overlay and OnVideoAdRewardReceived opens the gift; with no ad available, the button is
	/// hidden.
	/// </summary>
	public void BtnVideoPressed() {
		if (videoGiftFree) {
			btnVideo.SetActive(false);
			StartGiftOpenning();
		} else if (AdsManager.Instance.IsRewardedAdAvailable("p_open_chest")) {
			GameStateController.instance.OverlayScreenWithLoading(true, 2f);
			AdsManager.Instance.StartRewardedAd("p_open_chest", OnVideoAdRewardReceived);
		} else {
			btnVideo.SetActive(false);
			GetComponent<BaseMenuController>().Show(true, 0.2f);
		}
	}
}
