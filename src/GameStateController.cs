/*
 * Drives the screen flow around a list used as a stack of menu GameObjects, whose last entry is
 * the menu on top. Handlers that switch screens go through OverlayScreenWithAction, which fades a
 * full-screen overlay in, makes the change while covered, then fades it out. Closing pops the
 * stack and re-shows the entry beneath, or starts a new game when none is left. Game over picks
 * its extra element by weighted chance from remote settings. Update counts down an optional
 * timeout that hides the loading overlay.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using SmartLocalization;

using ELBELIA;

public class GameStateController : MonoBehaviour
{
    public static GameStateController instance;
    
    [SerializeField]
    private GameObject topBar;
    [SerializeField]
    private GameObject bottomBar;
    
    [SerializeField]
    private GameObject background;
    [SerializeField]
    private GameObject overlay;
    [SerializeField]
    private GameObject overlayLoading;
    [SerializeField]
    private GameObject mainMenu;
    [SerializeField]
    private GameObject tutorial;
    [SerializeField]
    private GameObject gameOver;
    [SerializeField]
    private GameObject ballsShop;
    [SerializeField]
    private GameObject coinsShop;
    [SerializeField]
    private GameObject prizeMenu;
    [SerializeField]
    private GameObject giftMenu;
    [SerializeField]
    private GameObject giftVideoMenu;
    [SerializeField]
    private GameObject settingsMenu;
    [SerializeField]
    private GameObject continueMenu;
    [SerializeField]
    private GameObject aboutMenu;

    [SerializeField]
    private GameObject particleCoinPrefab;
    [SerializeField]
    private GameObject particleSnowPrefab;

    [SerializeField]
    private AudioClip mainThemeMusic;
    [SerializeField]
    private AudioClip popupSound;
    [SerializeField]
    private AudioClip coinsSound;
    [SerializeField]
    private AudioClip prizeSound;

    /// <summary>
    /// Seconds left before Update hides the loading overlay by itself; 0 means no automatic hide.
    /// </summary>
    private float _overlayTimeout = 0f;
    
    /// <summary>
    /// Order of open menus, last entry on top. ShowGameplay and ResumeGameplay clear it,
    /// ShowMainMenu and ShowGameOver reset it to one entry, and most Show methods read its last
    /// index, so they expect it to be non-empty.
    /// </summary>
    private List<GameObject> activeMenuesStack = new List<GameObject>();
    /// <summary>
    /// Element chosen by ShowGameOver. It is kept so CloseTopMenu can re-show the same game over
    /// and so ProcessIapPurchased can tell whether a buy-ball offer is showing.
    /// </summary>
    private GameOverElements gameOverElements = GameOverElements.Video;
    /// <summary>
    /// Dim target is black at 60% opacity; the next color is white at zero alpha, the start of the
    /// spinner fade and of the transition overlay.
    /// </summary>
    private Color overlayLoadingColor = new Color(0, 0, 0, 0.6f);
    private Color colorWhiteTransparent = new Color(1, 1, 1, 0f);

    void Awake()
    {
        instance = this;
    }

    // Use this for initialization
    void Start ()
    {
        background.SetActive(true);
        overlay.SetActive(false);
        overlayLoading.SetActive(false);
        // The main menu is the only entry at launch, so closing it empties the stack and falls
        // through to ShowGameplay.
        mainMenu.SetActive(true); activeMenuesStack.Add(mainMenu);
        gameOver.SetActive(false);
        ballsShop.SetActive(false);
        coinsShop.SetActive(false);
        prizeMenu.SetActive(false);
        giftMenu.SetActive(false);
        giftVideoMenu.SetActive(false);
        settingsMenu.SetActive(false);
        aboutMenu.SetActive(false);
        continueMenu.SetActive(false);

        topBar.GetComponent<TopBarController>().Hide(false);
        bottomBar.GetComponent<BottomBarController>().Hide(false);

        tutorial.GetComponent<TutorialController>().Hide(false);

        // Bar layouts are set once per menu as flags combined with |. ShowMainMenu and
        // CloseTopMenu set the main menu's bars directly instead.
        ballsShop.GetComponent<BaseMenuController>().topBarElements = TopBarElements.Text | TopBarElements.Leaders;
        coinsShop.GetComponent<BaseMenuController>().topBarElements = TopBarElements.Coins;
        prizeMenu.GetComponent<BaseMenuController>().topBarElements = TopBarElements.Text | TopBarElements.Leaders;
        giftMenu.GetComponent<BaseMenuController>().topBarElements = TopBarElements.Text | TopBarElements.Leaders;
        giftVideoMenu.GetComponent<BaseMenuController>().topBarElements = TopBarElements.None;
        settingsMenu.GetComponent<BaseMenuController>().topBarElements = TopBarElements.RemoveAds;
        aboutMenu.GetComponent<BaseMenuController>().topBarElements = TopBarElements.Text | TopBarElements.Leaders;
        
        ballsShop.GetComponent<BaseMenuController>().bottomBarElements = BottomBarElements.PopupMenu;
        coinsShop.GetComponent<BaseMenuController>().bottomBarElements = BottomBarElements.PopupMenu;
        prizeMenu.GetComponent<BaseMenuController>().bottomBarElements = BottomBarElements.PopupMenu;
        giftMenu.GetComponent<BaseMenuController>().bottomBarElements = BottomBarElements.PopupMenu;
        giftVideoMenu.GetComponent<BaseMenuController>().bottomBarElements = BottomBarElements.Continue;
        settingsMenu.GetComponent<BaseMenuController>().bottomBarElements = BottomBarElements.Settings;
        aboutMenu.GetComponent<BaseMenuController>().bottomBarElements = BottomBarElements.PopupMenu;

        GameplayController.instance.HideContent();

        MusicController.instance.FadeAudioClipIn(mainThemeMusic, 1f, 0f);
    }
    
    // Update is called once per frame
    void Update ()
    {
        // Example: OverlayScreenWithLoading(true, 5) stores 5 and each frame subtracts deltaTime.
        // The frame that reaches 0 or below hides the overlay, and the hide resets the field to 0,
        // so it fires once.
        if (_overlayTimeout > 0)
        {
            _overlayTimeout -= Time.deltaTime;

            if (_overlayTimeout <= 0)
            {
                OverlayScreenWithLoading(false);
            }
        }
    }

    /// <summary>
    /// Plays the prize sound for snow or the coin sound otherwise, then spawns 20 half-scale
    /// particles under this object at the given anchored position. Each gets a force with x from
    /// -10 to 10 and y from 0 to 30, plus a 1 s liveTime. Coins also get an animationOffset from 0
    /// to 1.
    /// </summary>
    public void GenerateBang (bool snow, Vector2 position)
    {
        SoundController.instance.PlayAudioClip(snow ? prizeSound : coinsSound, 1f, 1f, false);
        for (int i = 0; i < 20; i++)
        {
            GameObject particle = Instantiate(snow ? particleSnowPrefab : particleCoinPrefab, transform);

            RectTransform particleRT = particle.GetComponent<RectTransform>();
            particleRT.localScale = Vector3.one * 0.5f;
            particleRT.anchoredPosition = position;

            if (snow)
            {
                var particleController = particle.GetComponent<ParticleSnowController>();
                particleController.initForce = new Vector2(UnityEngine.Random.Range(-10f, 10f), UnityEngine.Random.Range (0f, 30f));
                particleController.liveTime = 1f;
            }
            else
            {
                var particleController = particle.GetComponent<ParticleCoinController>();
                particleController.initForce = new Vector2(UnityEngine.Random.Range(-10f, 10f), UnityEngine.Random.Range(0f, 30f));
                particleController.liveTime = 1f;
                particleController.animationOffset = UnityEngine.Random.Range(0f, 1f);
            }
        }
    }

    #region Public elements manager

    public void ShowTopBar(TopBarElements elements, bool animated = true)
    {
        topBar.GetComponent<TopBarController>().Show(elements, animated);
    }

    public void HideTopBar(bool animated = true)
    {
        topBar.GetComponent<TopBarController>().Hide(animated);
    }

    public void ShowBottomBar(BottomBarElements elements, bool animated = true)
    {
        bottomBar.GetComponent<BottomBarController>().Show(elements, animated);
    }

    public void HideBottomBar(bool animated = true)
    {
        bottomBar.GetComponent<BottomBarController>().Hide(animated);
    }

    public void ShowTutorial(bool tapOnly)
    {
        tutorial.GetComponent<TutorialController>().Show(true, tapOnly);
    }

    public void HideTutorial()
    {
        tutorial.GetComponent<TutorialController>().Hide(true);
    }

    #endregion

    #region Action methods

    /// <summary>
    /// OverlayScreenWithAction takes an Action, and a method whose only parameter is optional
    /// cannot convert to it. This overload is therefore the one BtnPlayPressed passes, and it
    /// starts the game animated.
    /// </summary>
    void ShowGameplay ()
    {
        ShowGameplay(true);
    }
    /// <summary>
    /// Hides the backdrop, menus and bars at once and empties the stack before starting a fresh
    /// game. CloseTopMenu passes false when its last menu closes.
    /// </summary>
    void ShowGameplay (bool animate = true)
    {
        background.SetActive(false);
        mainMenu.SetActive(false);
        gameOver.GetComponent<GameOverController>().Hide(false);
        topBar.GetComponent<TopBarController>().Hide(false);
        bottomBar.GetComponent<BottomBarController>().Hide(false);

        activeMenuesStack.Clear();

        GameplayController.instance.StartNewGame(animate);
    }
    
    /// <summary>
    /// Runs behind the overlay from SaveGameAndContinue; it resumes the current game rather than
    /// starting a new one.
    /// </summary>
    void ResumeGameplay()
    {
        continueMenu.SetActive(false);

        activeMenuesStack.Clear();

        bottomBar.GetComponent<BottomBarController>().Hide(false);

        GameplayController.instance.ResumeGame();
    }

    /// <summary>
    /// With None, the buy-ball branch of ProcessIapPurchased no longer matches, and CloseTopMenu
    /// re-shows game over with None until the next ShowGameOver chooses again.
    /// </summary>
    public void ResetGameOverElements()
    {
        gameOverElements = GameOverElements.None;
    }

    public void ShowGameOver()
    {
        continueMenu.SetActive(false);
        // Game over replaces the whole stack, so a plain close from it ends in
        // ShowGameplay(false), a new game.
        activeMenuesStack.Clear();
        activeMenuesStack.Add(gameOver);

        
        // Check if we had offer from the last purchase
        if (DataManager.Instance.offerBallCounter > 0)
        {
            // A pending offer forces this element and reuses the offerBallIndex stored earlier.
            // BtnPlayPressed lowers the counter once per play.
            gameOverElements = GameOverElements.BuyBall;
        }
        else if (DataManager.Instance.timeToNextFreeGift <= 0)
        {
            gameOverElements = GameOverElements.Video;
        }
        else
        {
            // A ballIndex of 0 or below zeroes the buy, try and rate weights. Try also needs the
            // "p_try_for_free" rewarded ad to be available.
            int ballIndex = BallsInfo.instance.AnyBallIndexForTry ();
            int cMax = 0;

            int cVideo = RSettings.GetInt("GameOverVideoChance");
            cMax += cVideo;

            int cBall = ballIndex > 0 ? RSettings.GetInt("GameOverBuyChance") : 0;
            cMax += cBall;
            cBall += cVideo;

            int cTry = ballIndex > 0 && AdsManager.Instance.IsRewardedAdAvailable("p_try_for_free") ? RSettings.GetInt("GameOverTryChance") : 0;
            cMax += cTry;
            cTry += cBall;

            int cRate = ballIndex > 0 ? RSettings.GetInt("GameOverRateUsChance") : 0;
            cMax += cRate;
            cRate += cTry;

            // Each weight is added to cMax and then made a cumulative bound. Example: weights 50,
            // 20, 20, 10 give bounds 50, 70, 90, 100, and c runs from 0 to 99, so c = 65 picks
            // BuyBall and c = 95 picks RateUs. If all weights are 0, Range(0, 0) returns 0, no
            // bound exceeds it, and the final else picks Video.
            int c = UnityEngine.Random.Range(0, cMax);

            if (c < cVideo)
            {
                gameOverElements = GameOverElements.Video;
            }
            else if (c < cBall)
            {
                // The offered index is stored so BtnBuyBallPressed and ProcessIapPurchased compare
                // purchases against this same ball.
                DataManager.Instance.offerBallIndex = ballIndex;
                gameOverElements = GameOverElements.BuyBall;
            }
            else if (c < cTry)
            {
                DataManager.Instance.offerBallIndex = ballIndex;
                gameOverElements = GameOverElements.TryBall;
            }
            else if (c < cRate)
            {
                gameOverElements = GameOverElements.RateUs;
            }
            else
            {
                gameOverElements = GameOverElements.Video;
            }
        }
        gameOver.GetComponent<GameOverController>().Show(gameOverElements, true);
    }

    public void ShowContinueMenu()
    {
        // Pushes over the current top without deactivating it, unlike the Show…Screen methods.
        activeMenuesStack.Add(continueMenu);
        continueMenu.GetComponent<ContinueController>().Show(true);
    }

    /// <summary>
    /// Resets the stack to the main menu alone, deactivates every other menu and shows the
    /// main-menu bar layout without animation.
    /// </summary>
    void ShowMainMenu()
    {
        GameplayController.instance.HideContent();

        activeMenuesStack.Clear(); 
        
        mainMenu.SetActive(true); activeMenuesStack.Add(mainMenu);
        mainMenu.GetComponent<MainMenuController>().ShowAds(false);
        background.SetActive(false);
        gameOver.SetActive(false);
        ballsShop.SetActive(false);
        coinsShop.SetActive(false);
        prizeMenu.SetActive(false);
        giftMenu.SetActive(false);
        giftVideoMenu.SetActive(false);
        settingsMenu.SetActive(false);
        aboutMenu.SetActive(false);
        continueMenu.SetActive(false);

        topBar.GetComponent<TopBarController>().Show(TopBarElements.Text | TopBarElements.Leaders, false);
        bottomBar.GetComponent<BottomBarController>().Show(BottomBarElements.MainMenu, false);
    }

    /// <summary>
    /// Pops and deactivates the top menu, then restores the new top without animation. Example:
    /// with [gameOver, coinsShop], closing the shop re-shows game over with the stored elements,
    /// while with only [mainMenu] the stack empties and a game starts. An empty stack on entry does
    /// nothing.
    /// </summary>
    void CloseTopMenu()
    {
        int count = activeMenuesStack.Count - 1;
        if (count < 0)
            return;

        activeMenuesStack[count].SetActive(false);
        activeMenuesStack.RemoveAt(count);

        count -= 1;

        if (count < 0)
        {
            ShowGameplay(false);
        }
        else if (activeMenuesStack[count] == mainMenu)
        {
            mainMenu.SetActive(true);
            background.SetActive(false);
            topBar.GetComponent<TopBarController>().Show(TopBarElements.Text | TopBarElements.Leaders, false);
            bottomBar.GetComponent<BottomBarController>().Show(BottomBarElements.MainMenu, false);
        }
        else if (activeMenuesStack[count] == gameOver)
        {
            gameOver.GetComponent<GameOverController>().Show(gameOverElements, false);
        }
        else if (activeMenuesStack[count] == continueMenu)
        {
            background.SetActive(false);
            continueMenu.GetComponent<ContinueController>().Show(false);
        }
        else
        {
            // Any other menu is shown through its BaseMenuController. The coins shop is shown
            // again first, and the balls shop is refreshed with the active ball.
            if (activeMenuesStack[count] == coinsShop)
            {
                coinsShop.GetComponent<CoinsShopController>().Show(false);
            }

            if (activeMenuesStack[count] == ballsShop)
            {
                ballsShop.GetComponent<BallsShopController>().UpdateContentWithActiveBall(DataManager.Instance.activeBallIndex);
            }

            activeMenuesStack[count].GetComponent<BaseMenuController>().Show(false, 0.2f);
        }
    }

    public void PlayPopupSound()
    {
        SoundController.instance.PlayAudioClip(popupSound, 1f, 1f, false);
    }

    /// <summary>
    /// Every Show…Screen method deactivates the current top, pushes its menu and shows it, and
    /// expects at least one stack entry.
    /// </summary>
    void ShowAboutScreen()
    {
        activeMenuesStack[activeMenuesStack.Count - 1].SetActive(false);
        activeMenuesStack.Add(aboutMenu);
        aboutMenu.GetComponent<AboutMenuController>().Show(true);
    }

    void ShowBallsShop()
    {
        // Unlike the others, this one accepts the empty stack of gameplay, and it also hides
        // gameplay content and the tutorial.
        if (activeMenuesStack.Count > 0)
            activeMenuesStack[activeMenuesStack.Count - 1].SetActive(false);

        GameplayController.instance.HideContent();

        tutorial.GetComponent<TutorialController>().Hide(false);

        activeMenuesStack.Add(ballsShop);
        ballsShop.GetComponent<BallsShopController>().Show();
    }

    void ShowCoinsShop()
    {
        activeMenuesStack[activeMenuesStack.Count - 1].SetActive(false);
        activeMenuesStack.Add(coinsShop);
        coinsShop.GetComponent<CoinsShopController>().Show(true);
    }

    void ShowPrizeScreen()
    {
        activeMenuesStack[activeMenuesStack.Count - 1].SetActive(false);
        activeMenuesStack.Add(prizeMenu);
        prizeMenu.GetComponent<PrizeMenuController>().Show();
    }
    
    void ShowGiftScreen()
    {
        activeMenuesStack[activeMenuesStack.Count - 1].SetActive(false);
        activeMenuesStack.Add(giftMenu);
        giftMenu.GetComponent<GiftMenuController>().Show();
    }
    
    void ShowGiftVideoScreen()
    {
        activeMenuesStack[activeMenuesStack.Count - 1].SetActive(false);
        activeMenuesStack.Add(giftVideoMenu);
        giftVideoMenu.GetComponent<GiftMenuController>().Show();
    }

    void ShowSettingsScreen()
    {
        activeMenuesStack[activeMenuesStack.Count - 1].SetActive(false);
        activeMenuesStack.Add(settingsMenu);
        settingsMenu.GetComponent<SettingsMenuController>().Show();
    }

    /// <summary>
    /// True means the continue menu closes itself through its controller, and the caller skips the
    /// normal transition. With the gift menu on top and freeGiftsOpened equal to the remote
    /// FreeGiftNotificateAfter value, it registers for notifications but still returns false, so
    /// the close goes on.
    /// </summary>
    bool OverrideClose ()
    {
        if (activeMenuesStack[activeMenuesStack.Count - 1] == continueMenu)
        {
            continueMenu.GetComponent<ContinueController>().Close();
            return true;
        }
        else if (activeMenuesStack[activeMenuesStack.Count - 1] == giftMenu && RSettings.GetInt("FreeGiftNotificateAfter") == DataManager.Instance.freeGiftsOpened)
        {
            DataManager.Instance.RegisterForNotifications();
        }

        return false;
    }


    /// <summary>
    /// Fades a dimming overlay and a spinner in or out over 0.3 s. A positive timeout makes Update
    /// hide them after that many seconds, while 0 keeps them until a call with show false.
    /// </summary>
    public void OverlayScreenWithLoading (bool show, float timeout = 0f)
    {
        if (show)
        {
            // Showing again restarts both fades from transparent and replaces any remaining
            // timeout.
            _overlayTimeout = timeout;
            overlay.GetComponent<Animator2D>().StopAllAnimations().Activate(true).SetColor(Color.clear).StartAnimation(false).FadeTo(overlayLoadingColor, 0.3f, Easing.linear);
            overlayLoading.GetComponent<Animator2D>().StopAllAnimations().Activate(true).SetColor(colorWhiteTransparent).StartAnimation(false).FadeTo(Color.white, 0.3f, Easing.linear);
        }
        else
        {
            _overlayTimeout = 0f;

            // The overlay and the spinner only fade out if they are showing; an inactive
            // Animator2D would keep the steps for the next OverlayScreenWithAction.
            if (overlay.activeSelf)
            {
                overlay.GetComponent<Animator2D>().StopAllAnimations().StartAnimation(false).FadeTo(Color.clear, 0.3f, Easing.linear).Deactivate(0f);
            }

            if (overlayLoading.activeSelf)
            {
                overlayLoading.GetComponent<Animator2D>().StopAllAnimations().StartAnimation(false).FadeTo(colorWhiteTransparent, 0.3f, Easing.linear).Deactivate(0f);
            }
        }
    }

    /// <summary>
    /// Cancels pending ads and hides the spinner at once. The overlay then fades from transparent
    /// white to opaque in 0.3 s, runs the action while fully covered, fades out over 0.3 s and
    /// deactivates.
    /// </summary>
    void OverlayScreenWithAction (Action action)
    {
        AdsManager.Instance.CancelAllAds();

        overlayLoading.SetActive(false);
        
        overlay.GetComponent<Animator2D>().Activate(true).SetColor(colorWhiteTransparent)
                                          .StartAnimation(false).FadeTo(1, 0.3f, Easing.linear)
                                          .PerformAction(action, 0f).FadeTo(0f, 0.3f, Easing.linear).Deactivate(0f);
    }

    #endregion

    #region Publict actions

    public void SaveGameAndContinue()
    {
        GameplayController.instance.PrewarmParticles();

        OverlayScreenWithAction(ResumeGameplay);
    }

    public void MoveBallToButtonPosition(GameObject ball, Action callback)
    {
        // The ball is moved under the bottom bar first, whose controller supplies the target
        // btnBallPosition.
        ball.transform.SetParent(bottomBar.transform);

        Vector2 btnMenuPosition = bottomBar.GetComponent <BottomBarController>().btnBallPosition;

        // Lifts the ball 40 units in 0.2 s and moves it to the button in 0.6 s, then runs the
        // callback and deactivates it.
        ball.GetComponent<Animator2D>().StopAllAnimations().StartAnimation(false)
             .MoveBy(Vector2.up * 40f, 0.2f, Easing.easeInOut)
             .MoveTo(btnMenuPosition, 0.6f, Easing.easeInOut)
             .PerformAction(callback, 0).Deactivate(0f);

        // A second chain scales it to 2x and back over 0.4 + 0.4 s, the same 0.8 s as the lift and
        // move together.
        ball.GetComponent<Animator2D>().StartAnimation(false)
            .ScaleTo(2f, 0.4f, Easing.easeInOut)
            .ScaleTo(1f, 0.4f, Easing.easeInOut);
    }

    #endregion

    #region Button Handlers

    public void BtnClosePressed()
    {
        if (!OverrideClose())
            OverlayScreenWithAction(CloseTopMenu);
    }

    public void BtnPlayPressed()
    {
        DataManager.Instance.rewardedVideoViewed = false;

        if (DataManager.Instance.offerBallCounter > 0)
        {
            // Example: with offerBallCounter at 2, this play leaves 1 and the next ShowGameOver
            // forces BuyBall. At 1 it drops to 0, and the weighted draw runs instead.
            DataManager.Instance.offerBallCounter--;
        }

        GameplayController.instance.PrewarmParticles();

        OverlayScreenWithAction(ShowGameplay);    
    }

    public void BtnHomePressed()
    {
        if (!OverrideClose())
            OverlayScreenWithAction(ShowMainMenu); 
    }

    public void BtnInfoPressed()
    {
        OverlayScreenWithAction(ShowAboutScreen);
    }

    public void BtnBallsPressed()
    {
        OverlayScreenWithAction(ShowBallsShop);
    }

    public void BtnShopPressed()
    {
        // With an empty stack nothing happens. If the continue menu is on top its timer is
        // switched off, and the transition is skipped when the coins shop is already on top.
        if (activeMenuesStack.Count > 0)
        {
            if (activeMenuesStack[activeMenuesStack.Count - 1] == continueMenu)
            {
                continueMenu.GetComponent<ContinueController>().timerActive = false;
            }

            if (activeMenuesStack[activeMenuesStack.Count - 1] != coinsShop)
            {
                OverlayScreenWithAction(ShowCoinsShop);
            }
        }
    }

    public void BtnSettingsPressed()
    {
        if (activeMenuesStack[activeMenuesStack.Count - 1] != settingsMenu)
        {
            OverlayScreenWithAction(ShowSettingsScreen);
        }
    }

    public void BtnPrizePressed()
    {
        OverlayScreenWithAction(ShowPrizeScreen);
    }

    public void BtnGiftPressed()
    {
        OverlayScreenWithAction(ShowGiftScreen);
    }

    public void BtnGiftVideoPressed()
    {
        OverlayScreenWithAction(ShowGiftVideoScreen);
    }

    public void BtnCoins1Pressed()
    {
        // Product ids p0, p1 and p2 match coins shop entries 0, 1 and 2 in ProcessIapPurchased.
        DataManager.Instance.BuyProduct("p0");
    }

    public void BtnCoins2Pressed()
    {
        DataManager.Instance.BuyProduct("p1");
    }

    public void BtnCoins3Pressed()
    {
        DataManager.Instance.BuyProduct("p2");
    }
    
    public void BtnBuyBallPressed(string suffix)
    {
        // When a game-over offer is pending and the suffix is that offered ball, offerCoins is set
        // from the remote OfferCoins value before buying.
        if (DataManager.Instance.offerBallCounter > 0)
        {
            string offerBallIAP = BallsInfo.instance.balls[DataManager.Instance.offerBallIndex].iapSuffix;

            if (offerBallIAP == suffix)
            {
                DataManager.Instance.offerCoins = RSettings.GetInt("OfferCoins");
            }
        }

        Log.Magenta("BtnBuyBallPressed: " + suffix);
        DataManager.Instance.BuyProduct(suffix);
    }

    public void BtnRemoveAdsPressed()
    {
        DataManager.Instance.BuyProduct("ra");
    }

    public void BtnRestorePurchasesPressed()
    {
        DataManager.Instance.RestorePurchases();
    }

    public void BtnSharePressed()
    {
        // The localization key is chosen from the "shareMessage_d" prefix by score, and the score
        // is then formatted into the looked-up template.
        string message = DataManager.Instance.LocalizationKeyWithPrefixForNumber("shareMessage_d", DataManager.Instance.scoreValue);
        string messageTemplate = LanguageManager.Instance.GetTextValue(message);

        DataManager.Instance.OpenSharingDialog(String.Format(messageTemplate, DataManager.Instance.scoreValue));
    }

    public void BtnLeadersPressed()
    {
        DataManager.Instance.ShowLeaderboardView();
    }

    #endregion

    #region Other action

    /// <summary>
    /// Receives the id of a completed purchase and refreshes the screen now on top. "ra" and p0 to
    /// p2 update the coins shop, "ra" with index -1, and "ra" also hides the top bar's remove-ads
    /// button. Any other id is treated as a ball and refreshes the balls shop when it is on top.
    /// </summary>
    public void ProcessIapPurchased(string iapSuffix)
    {
        bool isCoinsShopIsOpened = activeMenuesStack[activeMenuesStack.Count - 1] == coinsShop;
        bool isBallsShopIsOpened = activeMenuesStack[activeMenuesStack.Count - 1] == ballsShop;
        bool isGameOverOpened = activeMenuesStack[activeMenuesStack.Count - 1] == gameOver;

        switch(iapSuffix)
        {
            case "ra":
                if (isCoinsShopIsOpened)
                    coinsShop.GetComponent<CoinsShopController>().UpdateContentAfterPurchase(-1);
                topBar.GetComponent<TopBarController>().HideBtnRemoveAds(true);
                break;
            case "p0":
                if (isCoinsShopIsOpened)
                    coinsShop.GetComponent<CoinsShopController>().UpdateContentAfterPurchase(0);
                break;
            case "p1":
                if (isCoinsShopIsOpened)
                    coinsShop.GetComponent<CoinsShopController>().UpdateContentAfterPurchase(1);
                break;
            case "p2":
                if (isCoinsShopIsOpened)
                    coinsShop.GetComponent<CoinsShopController>().UpdateContentAfterPurchase(2);
                break;
            default:
                if (isBallsShopIsOpened)
                    ballsShop.GetComponent<BallsShopController>().UpdateContentAfterPurchase(iapSuffix);

                // Only a purchase of the exact ball offered by a game over still on the stack
                // counts here. With game over on top, the ball is unlocked there and the purchase
                // tracked. Otherwise the element becomes None, so a later CloseTopMenu shows game
                // over without the offer. The counter is cleared in both cases.
                if (gameOverElements == GameOverElements.BuyBall 
                    && activeMenuesStack.Contains(gameOver)
                    && BallsInfo.instance.balls[DataManager.Instance.offerBallIndex].iapSuffix == iapSuffix)
                {
                    if (isGameOverOpened)
                    {
                        gameOver.GetComponent<GameOverController>().UnlockOfferBall();
                        AdsManager.Instance.TrackEvent(AnalyticsKeys.purchased_from_gameover, null, AnalyticsNetwork.ForAnalytics);
                    }
                    else if (BallsInfo.instance.balls[DataManager.Instance.offerBallIndex].iapSuffix == iapSuffix)
                    {
                        gameOverElements = GameOverElements.None;
                    }

                    DataManager.Instance.offerBallCounter = 0;
                }
                break;
        }
    }

    #endregion
}
