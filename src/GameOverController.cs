/*
 * Runs the game-over screen. Show resets per-display state and then either plays a staged intro
 * (penguin, snow, score block, then buttons sliding in from off-screen) or places everything at
 * rest at once; both paths end in AnimateIcons followed by ProcessVideoGiftAndInterstitial. The
 * GameOverElements value passed in is stored in menuElements and decides which of the
 * video/rate-us, gift, prize and try/buy blocks are visible; OnEnable and regaining focus refresh
 * these blocks. Update counts down the free-gift timer and plays the offer ball's sprite frames
 * once activeBallSprites is set. Rewarded-ad results come back through OnVideoAdRewardReceived and
 * are told apart by place id.
 */
using System;
using ELBELIA;
using UnityEngine;
using UnityEngine.UI;

public class GameOverController : MonoBehaviour
{
    /// <summary>
    /// Frames per second of the offer ball's sprite animation; UpdateBallFrame multiplies elapsed
    /// seconds by it.
    /// </summary>
    private const int frameRate = 33;

    [SerializeField]
    private GameObject mainBackground;

    [SerializeField]
    private GameObject btnVideo;

    [SerializeField]
    private GameObject btnRateUs;

    [SerializeField]
    private GameObject btnGift;

    [SerializeField]
    private GameObject btnPrize;

    [SerializeField]
    private GameObject btnTry;

    [SerializeField]
    private GameObject btnBuy;

    [SerializeField]
    private GameObject btnTryBuyBackground;

    [SerializeField]
    private GameObject btnTryBuyDescription;

    [SerializeField]
    private GameObject iconBtnRateUs;

    [SerializeField]
    private GameObject iconBtnVideo;

    [SerializeField]
    private GameObject iconBtnGift;

    [SerializeField]
    private GameObject iconBtnPrize;

    [SerializeField]
    private GameObject[] lblBtnVideo;

    [SerializeField]
    private GameObject[] lblBtnGift;

    [SerializeField]
    private GameObject[] lblBtnPrize;

    [SerializeField]
    private GameObject lblBtnBuy;

    [SerializeField]
    private GameObject lblDescription;

    [SerializeField]
    private GameObject btnShare;

    [SerializeField]
    private GameObject bestScoreBlock;

    [SerializeField]
    private GameObject lblScoreValue;

    [SerializeField]
    private GameObject imgLabelScore;

    [SerializeField]
    private GameObject imgLabelRecord;

    [SerializeField]
    private GameObject background;

    [SerializeField]
    private GameObject snow;

    [SerializeField]
    private GameObject penguin;

    [SerializeField]
    private GameObject penguinEyes;

    [SerializeField]
    private GameObject ice;

    [SerializeField]
    private GameObject ballObject;

    [SerializeField]
    private GameObject ballShadow;

    [SerializeField]
    private GameObject backgroundPartPrefab;

    [SerializeField]
    private Color backgroundColor;

    [SerializeField]
    private AudioClip recordBeatenSound;

    [SerializeField]
    private AudioClip playerSmashSound;

    /// <summary>
    /// Coin amount shown in both video button labels; Show reads it again each time.
    /// </summary>
    private int videoAdReward;

    private int miniGameCost;

    /// <summary>
    /// These two flags make each stage of ProcessVideoGiftAndInterstitial run once per animated
    /// Show, because only the animated path of Show resets them.
    /// </summary>
    private bool videoGiftProcessed;

    private bool adsProcessed;

    /// <summary>
    /// Set when the watch-video reward arrives. While it is true, the video button stays visible
    /// with its earned label and BtnVideoPressed ignores presses.
    /// </summary>
    private bool videoAdRewardEarned;

    /// <summary>
    /// Tells BtnRateUsPressed to try the native review request first; cleared after the first
    /// press, so later presses open the URL.
    /// </summary>
    private bool useNative;

    /// <summary>
    /// Resting anchored positions. The animated intro parks each button at x = -600 or 600 and then
    /// moves it here.
    /// </summary>
    private readonly Vector2 btnVideoPosition = new Vector2(0, 48);

    private readonly Vector2 btnGiftPosition = new Vector2(0, -48);

    private readonly Vector2 btnPrizePosition = new Vector2(0, -144);

    private readonly Vector2 btnTryBuyBackgroundPosition = new Vector2(0, 0);

    private readonly Vector2 btnTryBuyDescriptionPosition = new Vector2(0, -160);

    /// <summary>
    /// White with zero alpha, the start colour of the ice fade-in.
    /// </summary>
    private readonly Color witeTransparent = new Color(1f, 1f, 1f, 0f);

    /// <summary>
    /// Seconds left until the free gift, counted down in Update. timeToFreeGiftInt holds the
    /// whole-second value last written to the label, so the label is only rebuilt when that number
    /// changes.
    /// </summary>
    private float timeToFreeGift;

    private int timeToFreeGiftInt;

    private int spriteIndex;

    /// <summary>
    /// Fractional frame position of the ball animation. spriteIndex is the frame currently
    /// assigned, so the Image sprite is only replaced when the whole part changes.
    /// </summary>
    private float spriteIndexFloat;

    /// <summary>
    /// Stays null until AnimateIcons finds the try/buy block visible; Update skips the ball
    /// animation while it is null.
    /// </summary>
    private Sprite[] activeBallSprites;

    private GameOverElements menuElements;

    private void Start()
    {
        // Builds two interleaved grids of hidden tiles under background. The first is 5 by 7 at
        // multiples of 256 (x from -512 to 512, y from -768 to 768). The second, 4 by 6, is
        // shifted by 128 on both axes, so its tiles sit at the centres of the first grid's cells;
        // for example i = -2, j = -3 gives (-384, -640). AnimateSnow calls GameOverSnowController
        // on every child, so the prefab must carry that component.
        for (int i = -2; i <= 2; i++)
        {
            for (int j = -3; j <= 3; j++)
            {
                GameObject tile = Instantiate(backgroundPartPrefab);

                RectTransform rectTransform = tile.GetComponent<RectTransform>();
                rectTransform.SetParent(background.transform);
                rectTransform.anchoredPosition = new Vector2(i * 256, j * 256);
                // SetParent keeps the world transform by default, so the local scale is set
                // explicitly after parenting.
                rectTransform.localScale = Vector2.one;
                tile.SetActive(false);
            }
        }
        for (int i = -2; i <= 1; i++)
        {
            for (int j = -3; j <= 2; j++)
            {
                GameObject tile = Instantiate(backgroundPartPrefab);

                RectTransform rectTransform = tile.GetComponent<RectTransform>();
                rectTransform.SetParent(background.transform);
                rectTransform.anchoredPosition = new Vector2(128 + i * 256, 128 + j * 256);
                rectTransform.localScale = Vector2.one;
                tile.SetActive(false);
            }
        }
    }

    private void OnEnable()
    {
        // Re-applies the last stored menuElements. Before the first Show this is the enum's
        // default value.
        UpdateActiveButtons(menuElements);
        UpdateBtnFreeGift();
    }

    private void OnDisable()
    {
    }

    /// <summary>
    /// Shared callback for both rewarded-ad starts and does nothing unless the ad finished. For the
    /// watch-video place it grants coins, blocks further clicks on the button, swaps its labels and
    /// slides it back in. For the try-for-free place it sets the offer counter and starts a game.
    /// </summary>
    private void OnVideoAdRewardReceived(string placeId, bool finished)
    {
        if (finished)
        {
            if (placeId.Equals("p_watch_video"))
            {
                videoAdRewardEarned = true;
                btnVideo.GetComponent<Image>().raycastTarget = false;
                // The coin amount is read here through RSettings, not from the cached
                // videoAdReward field.
                DataManager.Instance.ChangeCoinsValueBy(RSettings.GetInt("VideoAdReward"));

                iconBtnVideo.SetActive(!videoAdRewardEarned);
                lblBtnVideo[0].SetActive(!videoAdRewardEarned);
                lblBtnVideo[1].SetActive(videoAdRewardEarned);

                // The button re-enters from x = -600 over 0.2 s, and the coin bang is generated
                // only after it reaches its resting position.
                btnVideo
                    .GetComponent<Animator2D>()
                    .StopAllAnimations()
                    .SetPosition(new Vector2(-600, btnVideoPosition.y))
                    .StartAnimation()
                    .MoveTo(btnVideoPosition, 0.2f)
                    .PerformAction(ShowVideoCoinsBang);

                AdsManager.Instance.TrackEvent(AnalyticsKeys.watched_video + AnalyticsKeys._coins);
            }
            else if (placeId.Equals("p_try_for_free"))
            {
                // Stores TryBallCount plus one in offerBallCounter before BtnPlayPressed starts
                // play. UpdateTryBuyBlock later reads this counter to decide whether the
                // description shows.
                DataManager.Instance.offerBallCounter = RSettings.GetInt("TryBallCount") + 1;
                GameStateController.instance.BtnPlayPressed();

                AdsManager.Instance.TrackEvent(
                    AnalyticsKeys.watched_video + AnalyticsKeys._try_ball
                );
            }
        }
    }

    private void Update()
    {
        // Counts down only while the gift button is shown and time remains. At zero,
        // UpdateBtnFreeGift re-reads timeToNextFreeGift to switch the button to its ready state,
        // and the button slides in again from x = 600.
        if (btnGift.activeSelf && timeToFreeGift > 0f)
        {
            timeToFreeGift -= Time.deltaTime;

            if (timeToFreeGift <= 0)
            {
                UpdateBtnFreeGift();

                btnGift
                    .GetComponent<Animator2D>()
                    .StopAllAnimations()
                    .SetPosition(new Vector2(600, btnGiftPosition.y))
                    .StartAnimation()
                    .MoveTo(btnGiftPosition, 0.2f);
            }
            else
            {
                // Uses the ceiling, so 59.3 s shows 59 seconds' label only once the value drops to
                // 59.0 or below; until then the rounded value is 60. The label is rebuilt about
                // once per second.
                int roundedSeconds = (int)Mathf.Ceil(timeToFreeGift);

                if (timeToFreeGiftInt != roundedSeconds)
                    UpdateLblNextGiftTime(roundedSeconds);
            }
        }

        if (activeBallSprites != null)
        {
            // Clamps the step to 0.1 s, so a long frame advances the ball by at most 3.3 frames
            // (0.1 × 33).
            float deltaTime = Time.deltaTime > 0.1f ? 0.1f : Time.deltaTime;
            UpdateBallFrame(deltaTime);
        }
    }

    private void UpdateBallFrame(float delta)
    {
        // Worked example with 8 sprites: an index of 7.5 plus 0.05 s × 33 gives 9.15, which wraps
        // to 1.15, so frame 1 is shown.
        spriteIndexFloat += delta * frameRate;

        float spritesCount = activeBallSprites.Length;

        while (spriteIndexFloat >= spritesCount)
            spriteIndexFloat -= spritesCount;

        int index = (int)spriteIndexFloat;
        if (index != spriteIndex)
        {
            spriteIndex = index;
            ballObject.GetComponent<Image>().sprite = activeBallSprites[spriteIndex];
        }
    }

    private void UpdateActiveButtons(GameOverElements elements)
    {
        // Must be assigned before the updaters run, because each of them reads menuElements rather
        // than the argument.
        menuElements = elements;

        UpdateBtnVideo();
        UpdateBtnFreeGift();
        UpdateBtnPrize();
        UpdateTryBuyBlock();
    }

    public void Show(GameOverElements elements, bool animated = true)
    {
        Log.Black("GameOverController Show animated: " + animated);
        gameObject.SetActive(true);
        mainBackground.GetComponent<Image>().color = backgroundColor;

        // Hides every snow tile; AnimateSnow reactivates them.
        foreach (Transform child in background.transform)
            child.gameObject.SetActive(false);

        penguinEyes.SetActive(false);
        background.SetActive(false);

        // The score label shows scoreRecord. recordBeaten picks whether the plain score caption or
        // the record caption is visible.
        lblScoreValue.GetComponent<NumberController>().value = DataManager.Instance.scoreRecord;
        imgLabelScore.SetActive(!DataManager.Instance.recordBeaten);
        imgLabelRecord.SetActive(DataManager.Instance.recordBeaten);

        ballShadow.SetActive(true);

        // Puts the ball back under its shadow at 50 units up, the same rest point AnimateIcons
        // uses for its bobbing loop.
        ballObject.transform.SetParent(ballShadow.transform);
        ballObject.GetComponent<Animator2D>().StopAllAnimations().SetPosition(Vector2.up * 50);

        GetComponent<Animator2D>().StopAllAnimations();
        penguin.GetComponent<Animator2D>().StopAllAnimations();

        videoAdReward = RSettings.GetInt("VideoAdReward");

        // The reward, gift and ad flags are only reset in animated mode, before the buttons read
        // them. A non-animated redisplay therefore keeps any reward already earned and does not
        // repeat the ads.
        if (animated)
        {
            useNative = RSettings.GetBool("RateUsNative");
            videoGiftProcessed = false;
            adsProcessed = false;
            videoAdRewardEarned = false;
        }

        UpdateActiveButtons(elements);

        // Stops any running icon pulse and restores scale 1, so the pulse loops from AnimateIcons
        // start from rest.
        iconBtnRateUs.GetComponent<Animator2D>().StopAllAnimations().SetScale(1);
        iconBtnVideo.GetComponent<Animator2D>().StopAllAnimations().SetScale(1);
        iconBtnGift.GetComponent<Animator2D>().StopAllAnimations().SetScale(1);
        iconBtnPrize.GetComponent<Animator2D>().StopAllAnimations().SetScale(1);

        if (animated)
        {
            // Re-enables clicks, which OnVideoAdRewardReceived turns off after a reward.
            btnVideo.GetComponent<Image>().raycastTarget = true;

            mainBackground.SetActive(false);
            penguin.SetActive(false);
            snow.SetActive(false);
            ice.SetActive(false);
            btnShare.SetActive(false);
            bestScoreBlock.SetActive(false);
            // Hidden again even though it was set above; AnimateNewRecord shows it with its own
            // scale-in.
            imgLabelRecord.SetActive(false);

            btnVideo
                .GetComponent<Animator2D>()
                .StopAllAnimations()
                .SetPosition(new Vector2(-600, btnVideoPosition.y));
            btnRateUs
                .GetComponent<Animator2D>()
                .StopAllAnimations()
                .SetPosition(new Vector2(-600, btnVideoPosition.y));
            btnGift
                .GetComponent<Animator2D>()
                .StopAllAnimations()
                .SetPosition(new Vector2(600, btnGiftPosition.y));
            btnPrize
                .GetComponent<Animator2D>()
                .StopAllAnimations()
                .SetPosition(new Vector2(-600, btnPrizePosition.y));
            btnTryBuyBackground
                .GetComponent<Animator2D>()
                .StopAllAnimations()
                .SetPosition(new Vector2(-600, btnTryBuyBackgroundPosition.y));
            btnTryBuyDescription
                .GetComponent<Animator2D>()
                .StopAllAnimations()
                .SetPosition(new Vector2(600, btnTryBuyDescriptionPosition.y));

            // Intro chain on the root animator: penguin after 0.3 s, snow after another 0.1 s,
            // score block after another 0.5 s, then ShowUI, which slides the parked buttons in.
            GetComponent<Animator2D>()
                .StartAnimation()
                .PerformAction(AnimatePenguin, 0.3f)
                .PerformAction(AnimateSnow, 0.1f)
                .PerformAction(AnimateScoreBlock, 0.5f)
                .PerformAction(ShowUI);

            // A banner is requested at the start of the intro when banner and popup ads are
            // available.
            if (DataManager.Instance.bannerAndPopupAdsAvailable)
                AdsManager.Instance.StartAdAtPlace("p_banner");
        }
        else
        {
            // Non-animated path: everything appears at rest, the blink loop starts directly and
            // the bars are shown without animation. Because the flags were not reset,
            // ProcessVideoGiftAndInterstitial skips any stage already done.
            mainBackground.SetActive(true);
            penguin.SetActive(true);
            snow.SetActive(true);
            ice.SetActive(true);
            btnShare.SetActive(true);
            bestScoreBlock.SetActive(true);

            AnimatePenguinEyes();

            btnVideo.GetComponent<Animator2D>().StopAllAnimations().SetPosition(btnVideoPosition);
            btnRateUs.GetComponent<Animator2D>().StopAllAnimations().SetPosition(btnVideoPosition);
            btnGift.GetComponent<Animator2D>().StopAllAnimations().SetPosition(btnGiftPosition);
            btnPrize.GetComponent<Animator2D>().StopAllAnimations().SetPosition(btnPrizePosition);
            btnTryBuyBackground
                .GetComponent<Animator2D>()
                .StopAllAnimations()
                .SetPosition(btnTryBuyBackgroundPosition);
            btnTryBuyDescription
                .GetComponent<Animator2D>()
                .StopAllAnimations()
                .SetPosition(btnTryBuyDescriptionPosition);

            GetComponent<Animator2D>()
                .StartAnimation()
                .PerformAction(AnimateIcons, 0.3f)
                .PerformAction(ProcessVideoGiftAndInterstitial);

            GameStateController.instance.ShowTopBar(TopBarElements.Home, false);
            GameStateController.instance.ShowBottomBar(BottomBarElements.GameOver, false);
        }
    }

    private void OnApplicationFocus(bool hasFocus)
    {
        // Ad availability and the gift timer may have changed while the app was in the background,
        // so both blocks are recomputed.
        if (hasFocus)
        {
            UpdateBtnVideo();
            UpdateBtnFreeGift();
        }
    }

    public void Hide(bool animated = true)
    {
        gameObject.SetActive(false);
    }

    private void UpdateBtnVideo()
    {
        // In screenshot mode both buttons in the shared top slot stay hidden.
        if (DataManager.SCREENSHOTS)
        {
            btnVideo.SetActive(false);
            btnRateUs.SetActive(false);
            return;
        }
        // Visible only for the Video elements, and then either because the reward was already
        // earned (so the earned label stays on screen) or because a rewarded ad is available.
        btnVideo.SetActive(
            menuElements == GameOverElements.Video
                && (
                    videoAdRewardEarned || AdsManager.Instance.IsRewardedAdAvailable(null)
                )
        );

        if (btnVideo.activeSelf)
        {
            iconBtnVideo.SetActive(!videoAdRewardEarned);
            lblBtnVideo[0].SetActive(!videoAdRewardEarned);
            lblBtnVideo[1].SetActive(videoAdRewardEarned);

            lblBtnVideo[0].GetComponent<LabelController>().parameters = new object[] { videoAdReward };
            lblBtnVideo[1].GetComponent<LabelController>().parameters = new object[] { videoAdReward };
        }

        // Rate-us uses the same slot and position. It appears when the Video elements are set but
        // the video button is hidden, or when the RateUs elements are set.
        btnRateUs.SetActive(
            (menuElements == GameOverElements.Video && !btnVideo.activeSelf)
                || menuElements == GameOverElements.RateUs
        );
    }

    private void UpdateBtnFreeGift()
    {
        btnGift.SetActive(
            menuElements == GameOverElements.Video || menuElements == GameOverElements.RateUs
        );

        if (btnGift.activeSelf)
        {
            timeToFreeGift = DataManager.Instance.timeToNextFreeGift;

            // A remaining time of zero or less means the gift is ready: the icon and first label
            // show. Otherwise the second label shows a countdown.
            bool freeGift = timeToFreeGift <= 0;

            iconBtnGift.SetActive(freeGift);

            lblBtnGift[0].SetActive(freeGift);
            lblBtnGift[1].SetActive(!freeGift);

            if (timeToFreeGift > 0f)
                UpdateLblNextGiftTime((int)timeToFreeGift);
        }
    }

    private void UpdateBtnPrize()
    {
        btnPrize.SetActive(
            menuElements == GameOverElements.Video || menuElements == GameOverElements.RateUs
        );

        if (btnPrize.activeSelf)
        {
            miniGameCost = RSettings.GetInt("MiniGameCost");

            // The prize is offered if a rewarded ad is available or there are enough coins. If
            // not, the second label gets the shortfall; for example, a cost of 100 with 70 coins
            // shows 30.
            bool prizeAvailable =
                AdsManager.Instance.IsRewardedAdAvailable(null)
                || DataManager.Instance.coinsCount >= miniGameCost;

            iconBtnPrize.SetActive(prizeAvailable);
            lblBtnPrize[0].SetActive(prizeAvailable);
            lblBtnPrize[1].SetActive(!prizeAvailable);

            if (!prizeAvailable)
                lblBtnPrize[1].GetComponent<LabelController>().parameters = new object[]
                {
                    miniGameCost - DataManager.Instance.coinsCount
                };
        }
    }

    private void UpdateTryBuyBlock()
    {
        // Shown for the TryBall and BuyBall elements, with only the matching button inside it.
        btnTryBuyBackground.SetActive(
            menuElements == GameOverElements.BuyBall || menuElements == GameOverElements.TryBall
        );

        if (btnTryBuyBackground.activeSelf)
        {
            btnTry.SetActive(menuElements == GameOverElements.TryBall);
            btnBuy.SetActive(menuElements == GameOverElements.BuyBall);

            if (btnBuy.activeSelf)
            {
                // The buy label shows the store price of the offer ball's IAP suffix. When
                // ProductCost returns null, the label gets the string "buy" instead.
                int offerBallIndex = DataManager.Instance.offerBallIndex;

                BallsInfo ballsInfo = BallsInfo.instance;

                string IAPCode = ballsInfo.balls[offerBallIndex].iapSuffix;

                string IAPCost = DataManager.Instance.ProductCost(IAPCode);

                lblBtnBuy.GetComponent<LabelController>().parameters = new object[]
                {
                    IAPCost == null ? "buy" : IAPCost
                };
            }
        }

        // The description appears only inside a visible try/buy block and while offerBallCounter
        // is above zero.
        btnTryBuyDescription.SetActive(
            btnTryBuyBackground.activeSelf && DataManager.Instance.offerBallCounter > 0
        );

        if (btnTryBuyDescription.activeSelf)
        {
            // A counter of exactly 1 selects the last-chance text and starts a jiggle loop. The
            // other positive values get the buy-now text and stay still.
            bool animate = DataManager.Instance.offerBallCounter == 1;

            string descriptionKey = animate
                ? "lastChanceToGetBonus_d"
                : "buyNowAndGetBonus_d";

            lblDescription
                .GetComponent<LabelController>()
                .SetTextKeyAndParameters(descriptionKey, new object[] { RSettings.GetInt("OfferCoins") });

            // Resets the label to the centre first, so the jiggle starts from zero and a
            // non-jiggling label sits exactly in place.
            lblDescription.GetComponent<Animator2D>().StopAllAnimations().SetPosition(Vector2.zero);

            if (animate)
                lblDescription
                    .GetComponent<Animator2D>()
                    .StartAnimation()
                    .MoveTo(Vector2.right, 0.05f)
                    .MoveTo(Vector2.left, 0.05f)
                    .CycleAnimation();
        }
    }

    /// <summary>
    /// Formats seconds as mm:ss, with hh: added when at least an hour remains. For example, 3725
    /// gives "01:02:05" and 125 gives "02:05". Storing the value lets Update skip rewrites within
    /// the same second.
    /// </summary>
    private void UpdateLblNextGiftTime(int time)
    {
        timeToFreeGiftInt = time;

        int hours = timeToFreeGiftInt / 60 / 60;
        int minutes = (timeToFreeGiftInt / 60) % 60;
        int seconds = timeToFreeGiftInt % 60;

        string labelText = minutes.ToString("D2") + ":" + seconds.ToString("D2");

        if (hours > 0)
            labelText = hours.ToString("D2") + ":" + labelText;

        lblBtnGift[1].GetComponent<LabelController>().parameters = new object[] { labelText };
    }

    private void AnimatePenguin()
    {
        // The penguin drops in at y = 140 from a tenth of its size. It overshoots to 1.2 in 0.15
        // s, plays the smash sound, settles to 1, starts blinking, and drifts to y = 120 over 1 s.
        penguin.SetActive(true);
        penguin.GetComponent<RectTransform>().anchoredPosition = Vector3.up * 140;
        penguin.transform.localScale = Vector3.one * 0.1f;

        penguin
            .GetComponent<Animator2D>()
            .StartAnimation()
            .ScaleTo(1.2f, 0.15f, Easing.easeIn)
            .PerformAction(PlayPlayerSmashSound)
            .ScaleTo(1f, 0.05f)
            .PerformAction(AnimatePenguinEyes)
            .MoveTo(Vector3.up * 120, 1f, Easing.easeInOut);
    }

    /// <summary>
    /// Self-rescheduling blink loop on the penguin's animator. An active penguinEyes object is the
    /// closed-eye state. The loop waits a random 2–4 s and closes the eyes for 0.1 s;
    /// Random.Range(0, 2) returns 0 or 1, so half the time it blinks twice. Each pass calls itself
    /// again, which reopens the eyes, so it repeats until the penguin's animations are stopped, as
    /// Show does.
    /// </summary>
    private void AnimatePenguinEyes()
    {
        if (DataManager.SCREENSHOTS)
            return;
        penguinEyes.SetActive(false);

        float delay = UnityEngine.Random.Range(2f, 4f);

        if (UnityEngine.Random.Range(0, 2) == 0)
        {
            penguin
                .GetComponent<Animator2D>()
                .StartAnimation()
                .PerformAction(ClosePenguinEyes, delay)
                .PerformAction(AnimatePenguinEyes, 0.1f);
        }
        else
        {
            penguin
                .GetComponent<Animator2D>()
                .StartAnimation()
                .PerformAction(ClosePenguinEyes, delay)
                .PerformAction(OpenPenguinEyes, 0.1f)
                .PerformAction(ClosePenguinEyes, 0.2f)
                .PerformAction(AnimatePenguinEyes, 0.1f);
        }
    }

    private void ClosePenguinEyes()
    {
        penguinEyes.SetActive(true);
    }

    private void OpenPenguinEyes()
    {
        penguinEyes.SetActive(false);
    }

    private void AnimateSnow()
    {
        // Ice fades from fully transparent to opaque over 0.3 s while the snow scales from 0.1 to
        // 1. Every background tile then plays its own scale-and-fade with a random delay of
        // 0.1–0.9 s.
        ice.SetActive(true);
        ice.GetComponent<Image>().color = witeTransparent;
        ice
            .GetComponent<Animator2D>()
            .StartAnimation()
            .FadeTo(1f, 0.3f);

        snow.SetActive(true);
        snow.transform.localScale = Vector3.one * 0.1f;
        // FinishSnowAnimation swaps the tile layer out for mainBackground once the scale-in is
        // done and a 1 s delay has passed.
        snow.GetComponent<Animator2D>()
            .StartAnimation()
            .ScaleTo(1f, 0.15f, Easing.easeIn)
            .PerformAction(FinishSnowAnimation, 1f);

        background.SetActive(true);
        foreach (Transform child in background.transform)
            child.GetComponent<GameOverSnowController>().Animate(UnityEngine.Random.Range(0.1f, 0.9f));
    }

    private void FinishSnowAnimation()
    {
        background.SetActive(false);
        mainBackground.SetActive(true);
    }

    private void AnimateScoreBlock()
    {
        // The block is activated at opacity 0 and fades in over 0.2 s; the record check runs after
        // the fade.
        bestScoreBlock.GetComponent<Animator2D>().Activate(true).SetOpacity(0);

        bestScoreBlock
            .GetComponent<Animator2D>()
            .StartAnimation()
            .FadeTo(1f, 0.2f)
            .PerformAction(AnimateNewRecord);
    }

    private void AnimateNewRecord()
    {
        // Only for a beaten record: the caption starts at three times its size, shrinks to 0.9 in
        // 0.2 s, plays the record sound and settles to 1.
        if (DataManager.Instance.recordBeaten)
        {
            imgLabelRecord.SetActive(true);
            imgLabelRecord.transform.localScale = Vector3.one * 3;

            imgLabelRecord
                .GetComponent<Animator2D>()
                .StartAnimation()
                .ScaleTo(0.9f, 0.2f)
                .PerformAction(PlayRecordSound)
                .ScaleTo(1f, 0.1f);
        }
    }

    private void PlayRecordSound()
    {
        SoundController.instance.PlayAudioClip(recordBeatenSound, 1f, 1f, false);
    }

    private void PlayPlayerSmashSound()
    {
        SoundController.instance.PlayAudioClip(playerSmashSound, 1f, 1f, false);
    }

    /// <summary>
    /// Last step of the intro. It shows the bars, drops the share button from y = 300 to -354, and
    /// slides every parked button to its resting position in 0.2 s; hidden buttons move too, which
    /// is not visible. Icons start pulsing after 0.2 s, and then the ads are processed.
    /// </summary>
    private void ShowUI()
    {
        GameStateController.instance.PlayPopupSound();
        GameStateController.instance.ShowTopBar(TopBarElements.Home, true);
        GameStateController.instance.ShowBottomBar(BottomBarElements.GameOver, true);

        btnShare
            .GetComponent<Animator2D>()
            .StopAllAnimations()
            .SetPosition(new Vector2(-140, 300))
            .Activate(true)
            .StartAnimation()
            .MoveTo(new Vector2(-140, -354), 0.3f);

        btnVideo.GetComponent<Animator2D>().StartAnimation().MoveTo(btnVideoPosition, 0.2f);

        btnRateUs.GetComponent<Animator2D>().StartAnimation().MoveTo(btnVideoPosition, 0.2f);

        btnGift.GetComponent<Animator2D>().StartAnimation().MoveTo(btnGiftPosition, 0.2f);

        btnPrize.GetComponent<Animator2D>().StartAnimation().MoveTo(btnPrizePosition, 0.2f);

        btnTryBuyBackground
            .GetComponent<Animator2D>()
            .StartAnimation()
            .MoveTo(btnTryBuyBackgroundPosition, 0.2f);

        btnTryBuyDescription
            .GetComponent<Animator2D>()
            .StartAnimation()
            .MoveTo(btnTryBuyDescriptionPosition, 0.2f);

        GetComponent<Animator2D>().StartAnimation().PerformAction(AnimateIcons, 0.2f).PerformAction(ProcessVideoGiftAndInterstitial);
    }

    private void AnimateIconVideo()
    {
        // Pulse loop: wait 1 s, grow to 1.2 in 0.1 s, shrink back in 0.2 s, repeat. Rate-us pulses
        // here as well because it shares the video slot.
        iconBtnVideo
            .GetComponent<Animator2D>()
            .StartAnimation()
            .Delay(1f)
            .ScaleTo(1.2f, 0.1f)
            .ScaleTo(1f, 0.2f)
            .CycleAnimation();

        iconBtnRateUs
            .GetComponent<Animator2D>()
            .StartAnimation()
            .Delay(1f)
            .ScaleTo(1.2f, 0.1f)
            .ScaleTo(1f, 0.2f)
            .CycleAnimation();
    }

    private void AnimateIconGift()
    {
        iconBtnGift
            .GetComponent<Animator2D>()
            .StartAnimation()
            .Delay(1f)
            .ScaleTo(1.2f, 0.1f)
            .ScaleTo(1f, 0.2f)
            .CycleAnimation();
    }

    private void AnimateIconPrize()
    {
        iconBtnPrize
            .GetComponent<Animator2D>()
            .StartAnimation()
            .Delay(1f)
            .ScaleTo(1.2f, 0.1f)
            .ScaleTo(1f, 0.2f)
            .CycleAnimation();
    }

    private void AnimateIcons()
    {
        // Starts the three icon pulses 0.2 s apart; skipped in screenshot mode.
        if (!DataManager.SCREENSHOTS)
            GetComponent<Animator2D>()
                .StartAnimation()
                .PerformAction(AnimateIconVideo, 0.2f)
                .PerformAction(AnimateIconGift, 0.2f)
                .PerformAction(AnimateIconPrize, 0.2f);

        if (btnTryBuyBackground.activeSelf)
        {
            // UPDATE IMAGES WITH NEW OFFER BALL
            int offerBallIndex = DataManager.Instance.offerBallIndex;

            BallsInfo ballsInfo = BallsInfo.instance;

            // Assigning the sprite list is what starts the frame animation in Update. BallSprite
            // supplies the image shown until the first frame change. The ball then bobs between 50
            // and 70 units up, taking 1 s each way.
            activeBallSprites = ballsInfo.balls[offerBallIndex].sprites;
            ballObject.GetComponent<Image>().sprite = ballsInfo.BallSprite(offerBallIndex);

            ballObject.GetComponent<Animator2D>()
                .StopAllAnimations()
                .SetPosition(Vector2.up * 50)
                .Activate(true);

            ballObject.GetComponent<Animator2D>()
                .StartAnimation()
                .MoveTo(Vector2.up * 70, 1f, Easing.easeInOut)
                .MoveTo(Vector2.up * 50, 1f, Easing.easeInOut)
                .CycleAnimation();
        }
    }

    /// <summary>
    /// Two stages, each done once per animated Show. If a video gift can be shown, it is opened and
    /// the ad stage is skipped for this call; adsProcessed stays false, so a later call can still
    /// run that stage. Otherwise videoGiftCounter is incremented.
    /// </summary>
    private void ProcessVideoGiftAndInterstitial()
    {
        bool forceBannerShow = false;

        if (!videoGiftProcessed)
        {
            videoGiftProcessed = true;

            if (DataManager.Instance.videoGiftCanBeShown)
            {
                forceBannerShow = true;
                GameStateController.instance.BtnGiftVideoPressed();
            }
            else
            {
                DataManager.Instance.videoGiftCounter++;
            }
        }

        if (!adsProcessed && !forceBannerShow)
        {
            adsProcessed = true;

            // With banners and popups available, a corner ad starts first. If the alert place does
            // not start, the game-over ad is tried, unless a rewarded video was already viewed, in
            // which case it is not attempted at all. A banner follows whenever that ad is skipped
            // or fails to start.
            if (DataManager.Instance.bannerAndPopupAdsAvailable)
                AdsManager.Instance.StartAdAtPlace("p_corner_game_over");

            if (
                !AdsManager.Instance.StartAdAtPlace("p_alert")
                && DataManager.Instance.bannerAndPopupAdsAvailable
            )
            {
                if (
                    DataManager.Instance.rewardedVideoViewed
                    || !AdsManager.Instance.StartAdAtPlace("p_game_over")
                )
                {
                    AdsManager.Instance.StartAdAtPlace("p_banner");
                }
            }
        }
    }

    private void ShowVideoCoinsBang()
    {
        // Uses the button's current anchored position, which is the resting position because this
        // runs at the end of the slide-in.
        GameStateController.instance.GenerateBang(
            false,
            btnVideo.GetComponent<RectTransform>().anchoredPosition
        );
    }

    public void UnlockOfferBall()
    {
        // Clearing menuElements makes any later refresh hide the button blocks.
        menuElements = GameOverElements.None;

        GameStateController.instance.ResetGameOverElements();

        DataManager.Instance.activeBallIndex = DataManager.Instance.offerBallIndex;

        // The try/buy block exits to the right. If a description is showing, a bang plays at its
        // position and it exits to the left.
        btnTryBuyBackground
            .GetComponent<Animator2D>()
            .StartAnimation()
            .MoveTo(new Vector2(600, btnTryBuyBackgroundPosition.y), 0.2f);

        if (btnTryBuyDescription.activeSelf)
        {
            GameStateController.instance.GenerateBang(
                false,
                btnTryBuyDescription.GetComponent<RectTransform>().anchoredPosition
            );

            btnTryBuyDescription
                .GetComponent<Animator2D>()
                .StartAnimation()
                .MoveTo(new Vector2(-600, btnTryBuyDescriptionPosition.y), 0.2f);
        }

        // Hides the shadow and passes the ball to MoveBallToButtonPosition, with UpdateBottomBar
        // to run when the move completes.
        ballShadow.SetActive(false);
        GameStateController.instance.MoveBallToButtonPosition(ballObject, UpdateBottomBar);
    }

    private void UpdateBottomBar()
    {
        // Reparents the ball under its shadow, which is still inactive, so the ball stops showing
        // until the next Show reactivates the shadow.
        ballObject.transform.SetParent(ballShadow.transform);
        GameStateController.instance.ShowBottomBar(BottomBarElements.GameOver, false);
    }

    public void BtnBuyPressed()
    {
        // Uses the same suffix lookup as the buy label.
        string suffix = BallsInfo.instance.balls[DataManager.Instance.offerBallIndex].iapSuffix;

        GameStateController.instance.BtnBuyBallPressed(suffix);
    }

    public void BtnRateUsPressed()
    {
        // The native review is tried only while useNative is set; if it is not tried or returns
        // false, rateUsUrl is opened. Afterwards every press opens the URL.
        if (!useNative || !HMNativeReviewRequest.RequestReview())
        {
            Application.OpenURL(DataManager.Instance.rateUsUrl);
        }

        useNative = false;
    }

    public void BtnTryPressed()
    {
        // The ad's result arrives in OnVideoAdRewardReceived under the try-for-free place id. With
        // no ad available, the try/buy block slides out to the right.
        if (AdsManager.Instance.IsRewardedAdAvailable("p_try_for_free"))
        {
            GameStateController.instance.OverlayScreenWithLoading(true, 2f);

            AdsManager.Instance.StartRewardedAd(
                "p_try_for_free",
                OnVideoAdRewardReceived
            );
        }
        else
        {
            btnTryBuyBackground
                .GetComponent<Animator2D>()
                .StartAnimation()
                .MoveTo(new Vector2(600, btnTryBuyBackgroundPosition.y), 0.2f);
        }
    }

    public void BtnVideoPressed()
    {
        // Ignored once the reward is earned. Otherwise it starts a rewarded ad behind a 2 s
        // loading overlay, or slides the button out to the right if none is available. The
        // callback grants coins only when the reported place id is p_watch_video.
        if (!videoAdRewardEarned)
        {
            if (AdsManager.Instance.IsRewardedAdAvailable(null))
            {
                GameStateController.instance.OverlayScreenWithLoading(true, 2f);

                AdsManager.Instance.StartRewardedAd(OnVideoAdRewardReceived);
            }
            else
            {
                btnVideo
                    .GetComponent<Animator2D>()
                    .StartAnimation()
                    .MoveTo(new Vector2(600, btnVideoPosition.y), 0.2f);
            }
        }
    }
}
