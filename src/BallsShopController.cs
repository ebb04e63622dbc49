/*
 * Shows the ball shop as a horizontally scrolled strip with one extra slot 0 ahead of the balls,
 * so strip index i maps to ball i - 1 in BallsInfo. The ball nearest the centre becomes active: it
 * is lifted out of the strip, animated if unlocked, and it picks which select, unlock or buy
 * button is shown. ScrollController callbacks report dragging, and Update snaps slow flings onto
 * the active ball and re-evaluates the nearest ball whenever the content moves. Unlocks by coins,
 * video or purchase all end in SelectBallWithIndex, which writes the choice to DataManager.
 * Initialize must run before UpdateContent, because it creates the balls array everything else
 * indexes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

/// <summary>
/// Per-slot references that the ball prefab must carry; the shop reaches each slot's visuals only
/// through this component.
/// </summary>
public class BallShopInfo : MonoBehaviour
{
    public RectTransform rTransform;
    public RectTransform ballBackground;
    public Image ballImage;
    public GameObject ballShadow;
    public Image ballShadowImage;
}

public class BallsShopController : MonoBehaviour 
{	
	[SerializeField]
	private ScrollRect scrollRect;
	[SerializeField]
	private ScrollController scrollController;
	[SerializeField]
 	private RectTransform canvasTransform;
 	[SerializeField]
	private RectTransform scrollContent;
	[SerializeField]
	private GameObject btnUnlockVideo;
	[SerializeField]
	private GameObject btnUnlockCoins;
	[SerializeField]
	private GameObject btnBuyBall;
	[SerializeField]
	private GameObject btnBuy2XCoins;
	[SerializeField]
	private GameObject btnSelect;
	[SerializeField]
	private GameObject imgSelected;
	[SerializeField] 
	private GameObject imgBtnPrizeIcon;
 	[SerializeField]
 	private GameObject lblUnlockedBalls;
 	[SerializeField]
 	private GameObject lblBallName;
 	[SerializeField]
 	private GameObject lblBtnBuyBall;
 	[SerializeField]
 	private GameObject lblBtnBuy2xCoins;
 	[SerializeField]
 	private GameObject lblBtnCoins;
 	[SerializeField]
 	private GameObject lblBallDescription;
	[SerializeField]
	private GameObject ballPrefab;
	[SerializeField]
	private Color[] backgroundsColors;
	[SerializeField]
	private Color[] shadowsColors;
	[SerializeField]
	private AudioClip changeBallSound;

 	/// <summary>
 	/// Holds ballsCount + 1 slots; slot 0 shows BallSprite(-1) and owns no entry in
 	/// BallsInfo.balls.
 	/// </summary>
 	private GameObject[] balls;
 	private Color whiteSemitransparent = new Color(1, 1, 1, 0.3f);
	
	/// <summary>
	/// -1 matches no real background, so the first activation always applies colours.
	/// </summary>
	private int backgroundIndex = -1;
	private int unlockCoinsCost;
	/// <summary>
	/// Strip index captured when a video starts and read when the reward callback arrives, since
	/// the active ball may change meanwhile.
	/// </summary>
	private int videoBallForUnlock = -1;
	private int selectedBallIndex;
	private int activeBallIndex;
	private float firstBallOffsetX;
	/// <summary>
	/// Starts at 1 so that the first Update after the content is placed at x 0 still counts as a
	/// move.
	/// </summary>
	private float prevOffsetX = 1;
	
	private bool dragging;
	/// <summary>
	/// Seconds left in the window in which further tick sounds count as a rapid series and get
	/// softer.
	/// </summary>
	private float soundTimer;
	private float soundGain;
	private float soundPitch;
	
	/// <summary>
	/// Animation speed in sprite frames per second.
	/// </summary>
	private int frameRate = 33;
	private int spriteIndex;
	private float spriteIndexFloat;
	private Sprite[] activeBallSprites;

    private void Start()
    {
		Log.Red("BallsShopController Start");
        // Show may already have run Initialize, so it is not repeated.
        if(balls == null)
            Initialize(); 
    }
	
	private void Initialize()
	{
		scrollController.OnDragged = ProcessDragging;
		scrollController.OnDraggingStateChanged = ProcessDraggingState;

 		int ballsCount = BallsInfo.instance.ballsCount;
		// Canvas width plus 132 per ball, matching the 132 spacing below; a 1080-wide canvas with
		// 10 balls gives 2400.
		scrollContent.sizeDelta = Vector2.right * (canvasTransform.sizeDelta.x + 132 * ballsCount);
		unlockCoinsCost = RSettings.GetInt(RSettings.VideoAdReward);
		lblBtnCoins.GetComponent<LabelController>().parameters = new object[]{ unlockCoinsCost };

		balls = new GameObject[ballsCount + 1];
		// With the first ball at half the canvas width, moving the content left by 132 * i centres
		// slot i; in the 1080 example slot 3 sits at 936 and content x -396 brings it to 540.
		firstBallOffsetX = canvasTransform.sizeDelta.x * 0.5f;

		for (int i = 0; i <= ballsCount; i++)
		{
			GameObject ball = Instantiate(ballPrefab, scrollContent);
			BallShopInfo ballInfo = ball.GetComponent<BallShopInfo>();
			ballInfo.rTransform.anchoredPosition = new Vector2 (firstBallOffsetX + i * 132, 130);
			ballInfo.rTransform.localScale = Vector3.one;
			// i - 1 keeps the strip-to-data shift, so slot 0 asks for sprite -1.
			ballInfo.ballImage.sprite = BallsInfo.instance.BallSprite(i - 1);
			balls[i] = ball;
		}
	}
	
	void OnApplicationFocus(bool hasFocus)
	{
		if(hasFocus == false)
			return;
		
		// On return to the app, only a visible unlock choice is re-checked, swapping video and
		// coins by current ad availability.
		if(btnUnlockVideo.activeSelf || btnUnlockCoins.activeSelf)
		{
			bool videoAdAvailable = ELBELIA.AdsManager.Instance.IsRewardedAdAvailable("p_unlock");
			btnUnlockVideo.SetActive(videoAdAvailable);
			btnUnlockCoins.SetActive(!videoAdAvailable);
		}
	}
	
	private void OnVideoAdRewardReceived(string placeId, bool finished)
	{
		// Only a finished view of the "p_unlock" placement grants the unlock.
		if(!finished || !placeId.Equals("p_unlock"))
			return;
		
		ProcessUnlockBall(videoBallForUnlock);
		
	    ELBELIA.AdsManager.Instance.TrackEvent(AnalyticsKeys.watched_video + AnalyticsKeys._ball, null, ELBELIA.AnalyticsNetwork.ForAnalytics);
	    // The name is read before videoBallForUnlock is reset, because the reset value would not
	    // index a ball.
	    string ballName = BallsInfo.instance.balls[videoBallForUnlock - 1].iapSuffix;
		videoBallForUnlock = -1;
		ELBELIA.AdsManager.Instance.TrackEvent(AnalyticsKeys.unlock_ball + ballName + AnalyticsKeys._video, null, ELBELIA.AnalyticsNetwork.ForAnalytics);
	}

	public void Show()
	{
		if(balls == null)
			Initialize();
		
		gameObject.SetActive(true);
		UpdateContent();
		GetComponent<BaseMenuController>().Show(true, 0.2f);
	}
	
	private void UpdateContent()
	{
		UpdateLblUnlockedBalls();
		backgroundIndex = -1;
		// An offer counter above 1 opens the shop on the offered ball, otherwise on the current
		// one; the increment turns the data index into a strip index.
		selectedBallIndex = DataManager.Instance.offerBallCounter > 1 ?
								DataManager.Instance.offerBallIndex :
								DataManager.Instance.activeBallIndex;
		selectedBallIndex++;
		ActivateBallWithIndex(selectedBallIndex);
		scrollContent.anchoredPosition = Vector2.left * (activeBallIndex * 132);
		// Pulses the prize icon: after a 1 s delay it scales to 1.2 in 0.1 s and back in 0.2 s,
		// repeating.
		imgBtnPrizeIcon.GetComponent<ELBELIA.Animator2D>()
			.StopAllAnimations().SetScale(1)
			.StartAnimation().Delay(1)
			.ScaleTo(1.2f, 0.1f).ScaleTo(1, 0.2f).CycleAnimation();
	}
	
	private void UpdateBallFrame(float delta)
	{
		// Fractional frames accumulate; with 20 sprites, 19.5 plus a 0.05 s step (1.65 frames)
		// gives 21.15, which wraps to 1.15 and shows frame 1.
		spriteIndexFloat += delta * frameRate;
		
		float maxIndex = activeBallSprites.Length;
		
		while(spriteIndexFloat >= maxIndex)
			spriteIndexFloat -= maxIndex;
		
		int value = (int)spriteIndexFloat;
		// The sprite is only replaced when the whole frame number changes.
		if(value != spriteIndex)
		{
			spriteIndex = value;
			BallShopInfo ballInfo = balls[activeBallIndex].GetComponent<BallShopInfo>();
			ballInfo.ballImage.sprite = activeBallSprites[spriteIndex];
		}
	}
	
	private void Update()
	{
		// Capping the step at 0.1 s keeps a long stall from jumping many frames or collapsing the
		// sound window.
		float delta = Time.deltaTime > 0.1f ? 0.1f : Time.deltaTime;
		
		if(soundTimer > 0)
			soundTimer -= delta;
						
		// Slot 0 and locked balls stay still.
		if(activeBallIndex > 0 && BallsInfo.instance.BallUnlocked(activeBallIndex - 1))
		{
			UpdateBallFrame(delta);
		}
		
		if(dragging)
			return;
			
		if(scrollRect.velocity.x != 0)
		{
			// Once a fling slows below 200 units per second, inertia is cut and the content
			// animates to centre the active ball.
			if(Mathf.Abs(scrollRect.velocity.x) < 200)
			{
				scrollRect.velocity = Vector2.zero;
				scrollContent.GetComponent<ELBELIA.Animator2D>()
					.StartAnimation()
					.MoveTo(Vector2.left * (activeBallIndex * 132));
			}
		}
		
		// Any change of content x, whether from a drag, inertia or the snap animation, re-picks
		// the nearest ball.
		if(scrollContent.anchoredPosition.x != prevOffsetX)
		{
			prevOffsetX = scrollContent.anchoredPosition.x;
			ProcessDragging();
		}
			
	}
	
	public void ProcessDraggingState(bool value)
	{
		Log.Green("BallsShopController DraggingChanged: " + value);
		dragging = value;
		
		if(dragging)
		{
			// The snap animation is stopped so it does not fight the finger.
			scrollContent.GetComponent<ELBELIA.Animator2D>().StopAllAnimations();
		}
	}
	
	private void ProcessDragging()
	{
		// Sentinel distance; the slot whose world x is closest to 0 wins.
		float ballOffset = 10000f;
		int newIndex = -1;
		
		for(int i = 0; i < balls.Length; i++)
		{
			float newOffset = Mathf.Abs(balls[i].transform.position.x);
			
			if(newOffset < ballOffset)
			{
				ballOffset = newOffset;
				newIndex = i;
			}
		}

		if(newIndex != activeBallIndex)
		{
			ActivateBallWithIndex(newIndex);
			PlayBallSound();
		}
	}
	
	private void PlayBallSound()
	{
		// Ticks within 0.1 s of each other fade: the second plays at gain 0.9 and pitch 0.98, the
		// third at 0.81 and 0.9604; a quiet gap resets both to 1.
		if(soundTimer > 0)
		{
			soundGain *= 0.9f;
			soundPitch *= 0.98f;
		}
		else
		{
			soundGain = 1;
			soundPitch = 1;
		}
		soundTimer = 0.1f;
		
		SoundController.instance.PlayAudioClip(changeBallSound, soundGain, soundPitch);
	}
	
	private void ActivateBallWithIndex(int newIndex, bool forceUpdateBallsColor = false)
	{
		BallsInfo ballsInfo = BallsInfo.instance;
		
		if(activeBallIndex != newIndex)
		{
			//control prev ball
			spriteIndex = ballsInfo.BallSpriteIndex(newIndex - 1);
			// Animation resumes from the new ball's resting frame.
			spriteIndexFloat = spriteIndex;
			BallShopInfo lastBallInfo = balls[activeBallIndex].GetComponent<BallShopInfo>();
			lastBallInfo.ballShadow.SetActive(true);
			lastBallInfo.ballBackground.GetComponent<ELBELIA.Animator2D>().StopAllAnimations();
			lastBallInfo.ballBackground.SetParent(lastBallInfo.rTransform);
			lastBallInfo.ballBackground.anchoredPosition = Vector2.zero;
			lastBallInfo.ballBackground.GetComponent<ELBELIA.Animator2D>().StartAnimation()
				.ScaleTo(0.5f, 0.1f);
			lastBallInfo.ballImage.sprite = ballsInfo.BallSprite(activeBallIndex - 1);
		}
		
		//set new values
		activeBallIndex = newIndex;
		bool isUnlocked = ballsInfo.BallUnlocked(activeBallIndex - 1);
		bool isPremium = ballsInfo.BallIsPremium(activeBallIndex - 1);
		bool isFree = ballsInfo.BallIsFree(activeBallIndex - 1);
		// Slot 0 has no sprites; Update never animates it.
		activeBallSprites = activeBallIndex > 0 ? ballsInfo.balls[activeBallIndex - 1].sprites : null;
		
		BallShopInfo ballInfo = balls[activeBallIndex].GetComponent<BallShopInfo>();
		ballInfo.ballShadow.SetActive(false);
		// The background is moved under this controller at y 130, so it stays put while the strip
		// scrolls.
		ballInfo.ballBackground.SetParent(transform);
		ballInfo.ballBackground.anchoredPosition = Vector2.up * 130;
		ballInfo.ballBackground.GetComponent<ELBELIA.Animator2D>().StopAllAnimations().StartAnimation()
			.ScaleTo(1f, 0.1f);
		
		// Only unlocked balls bob: up 20 and down 20, 1 s each way, repeating.
		if(isUnlocked)
        {
			ballInfo.ballBackground.GetComponent<ELBELIA.Animator2D>().StartAnimation()
				.MoveBy(Vector2.up * 20, 1, ELBELIA.Easing.easeInOut)
				.MoveBy(Vector2.down * 20, 1, ELBELIA.Easing.easeInOut).CycleAnimation();
        }
		
		bool videoAdsAvaliable = ELBELIA.AdsManager.Instance.IsRewardedAdAvailable("p_unlock");
		
		// If the active ball is the selected one, only the selected mark shows; unlocked shows
		// Select; locked free balls show video when an ad is ready, else coins; locked paid balls
		// show Buy, or the 2X coins button for premium ones.
		imgSelected.SetActive(activeBallIndex == selectedBallIndex);
		btnSelect.SetActive(activeBallIndex != selectedBallIndex && isUnlocked);
		btnUnlockVideo.SetActive(videoAdsAvaliable && activeBallIndex != selectedBallIndex && !isUnlocked && isFree);
		btnUnlockCoins.SetActive(!videoAdsAvaliable && activeBallIndex != selectedBallIndex && !isUnlocked && isFree);
		btnBuyBall.SetActive(activeBallIndex != selectedBallIndex && !isUnlocked && !isFree && !isPremium);
		btnBuy2XCoins.SetActive(activeBallIndex != selectedBallIndex && !isUnlocked && !isFree && isPremium);
 		lblBallDescription.SetActive(btnBuy2XCoins.activeSelf);
 		
 		lblBallName.GetComponent<LabelController>().textKey = ballsInfo.NameKey(activeBallIndex - 1);
		
		if(!isUnlocked && !isFree)
		{
			string iapSuffix = ballsInfo.balls[activeBallIndex - 1].iapSuffix;
			string price = DataManager.Instance.ProductCost(iapSuffix);
			
			if(btnBuyBall.activeSelf)
				lblBtnBuyBall.GetComponent<LabelController>().SetTextKeyAndParameters("{0}", new object[]{ price == null ? "buy" : price });
			
			if(btnBuy2XCoins.activeSelf)
				lblBtnBuy2xCoins.GetComponent<LabelController>().SetTextKeyAndParameters("{0}", new object[]{ price == null ? "buy" : price });
		}
		
		// Premium paid balls use background 1 and all others 0; colours are redone only when that
		// changes or when forced.
		int newBackgroundIndex = isPremium && !isFree ? 1 : 0;
		if(backgroundIndex != newBackgroundIndex || forceUpdateBallsColor)
			UpdateBackgroundAndBallsColor(newBackgroundIndex);
	}
	
	private void UpdateBackgroundAndBallsColor(int bgIndex)
	{
		backgroundIndex = bgIndex;
		GetComponent<BaseMenuController>().UpdateBackgroundColor(backgroundsColors[backgroundIndex]);
		
		for(int i = 0; i < balls.Length; i++)
		{
			bool isUnlocked = BallsInfo.instance.BallUnlocked(i - 1);
			
			BallShopInfo ballInfo = balls[i].GetComponent<BallShopInfo>();
			
			// Every slot is recoloured: unlocked balls are opaque, locked ones and their shadows
			// drop to 0.3 alpha.
			ballInfo.ballImage.color = isUnlocked ? Color.white : whiteSemitransparent;
			
			Color shadowColor = shadowsColors[backgroundIndex];
			shadowColor.a = isUnlocked ? 1 : 0.3f;
			ballInfo.ballShadowImage.color = shadowColor;
		}
	}
	
	private void UpdateLblUnlockedBalls()
	{
		int unlockedCount = BallsInfo.instance.ballsUnlockedCount;
		int allCount = BallsInfo.instance.ballsCount;
		// Passed to the label as one parameter, for example "7/20".
		string ratio = unlockedCount.ToString() + "/" + allCount.ToString();
		lblUnlockedBalls.GetComponent<LabelController>().parameters = new object[]{ ratio };
	}
	
	private void ProcessUnlockBall(int ballIndex)
	{
		// ballIndex is a strip index, so this also rejects slot 0 and the -1 left by a reset video
		// index.
		if(ballIndex <= 1) //gray, cannot be unlocked
			return;
		
		BallsInfo.instance.UnlockBall(ballIndex - 1);
						
		// The active ball is refreshed with forced colours and selected; any other ball is only
		// recoloured and recorded as selected.
		if(ballIndex == activeBallIndex)
		{
			ActivateBallWithIndex(activeBallIndex, true);
			BtnSelectPressed();
		}
		else
		{
			UpdateBackgroundAndBallsColor(backgroundIndex);
			SelectBallWithIndex(ballIndex);
		}

		UpdateLblUnlockedBalls();
	}

	/// <summary>
	/// The argument is a data index; it is compared and stored as index + 1, and only applied while
	/// no offer is pending.
	/// </summary>
	public void UpdateContentWithActiveBall(int activeBallIndex)
	{
		if(DataManager.Instance.offerBallCounter <= 1 && selectedBallIndex != activeBallIndex + 1)
		{
			selectedBallIndex = activeBallIndex + 1;
			ActivateBallWithIndex(selectedBallIndex, true);
			scrollContent.anchoredPosition = Vector2.left * (selectedBallIndex * 132);
		}
		else
		{
			UpdateBackgroundAndBallsColor(backgroundIndex);
		}
	}
	
	public void UpdateContentAfterPurchase(string iapSuffix)
	{
		// Converts the purchased ball's data index to a strip index.
		int ballIndex = BallsInfo.instance.BallIndex(iapSuffix) + 1;
		
		if(ballIndex == activeBallIndex)
		{
			ActivateBallWithIndex(activeBallIndex, true);
			BtnSelectPressed();
		}
		else
		{
			UpdateBackgroundAndBallsColor(backgroundIndex);
			SelectBallWithIndex(ballIndex);
		}
		
		UpdateLblUnlockedBalls();
	}
	
	private void SelectBallWithIndex(int bIndex)
	{
		selectedBallIndex = bIndex;
		// DataManager holds the data index; clearing the offer counter makes the next
		// UpdateContent open on this ball.
		DataManager.Instance.activeBallIndex = bIndex - 1;
		DataManager.Instance.offerBallCounter = 0;
	}

	#region Button Handling
	public void BtnSelectPressed()
	{
		SelectBallWithIndex(activeBallIndex);
		
		// Buttons are switched here directly instead of re-running ActivateBallWithIndex, so
		// animations are not restarted.
		imgSelected.SetActive(true);
		btnSelect.SetActive(false);
		btnUnlockVideo.SetActive(false);	
		btnUnlockCoins.SetActive(false);
		btnBuyBall.SetActive(false);
		btnBuy2XCoins.SetActive(false);
	}
	
	public void BtnBuyPressed()
	{
		string iapSuffix = BallsInfo.instance.balls[activeBallIndex - 1].iapSuffix;
 		GameStateController.instance.BtnBuyBallPressed(iapSuffix);
	}
	
	public void BtnCoinsPressed()
	{
		// When the deduction is refused, the coin shop opens instead.
		if(DataManager.Instance.ChangeCoinsValueBy(-unlockCoinsCost, false))
		{
			ProcessUnlockBall(activeBallIndex);
			
			string ballName = BallsInfo.instance.balls[activeBallIndex - 1].iapSuffix;
			ELBELIA.AdsManager.Instance.TrackEvent(AnalyticsKeys.unlock_ball + ballName + AnalyticsKeys._coins, null, ELBELIA.AnalyticsNetwork.ForAnalytics);
		}
		else
		{
			GameStateController.instance.BtnShopPressed();
		}
	}
	
	public void BtnVideoPressed()
	{
		if(ELBELIA.AdsManager.Instance.IsRewardedAdAvailable("p_unlock"))
		{
			videoBallForUnlock = activeBallIndex;
			// The loading overlay covers the screen while the ad starts.
			GameStateController.instance.OverlayScreenWithLoading(true, 2);
			ELBELIA.AdsManager.Instance.StartRewardedAd("p_unlock", OnVideoAdRewardReceived);
		}
		else
		{
			// With no ad ready, the coins option replaces the video button.
			btnUnlockVideo.SetActive(false);
			btnUnlockCoins.SetActive(true);
		}
	}
	#endregion
}
