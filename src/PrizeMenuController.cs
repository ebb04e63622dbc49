/*
 * Runs a three-thimble prize mini game. A round is paid with coins or started by a finished
 * rewarded video, which drops the thimbles over three prizes and swaps neighbours 24 times. The
 * player then opens one to win coins or unlock a ball. Play again raises the thimbles back to
 * their starting row. Progress is kept in gameState, which moves from ReadyToPlay to Shuffling,
 * ReadyToOpen, Opened, and back to ReadyToPlay. Animator2D action callbacks chain these steps
 * together. Show() rebuilds the screen from whatever state it finds. Each prize belongs to a
 * thimble object, not to a slot, so it follows that thimble through the shuffle.
 */
using UnityEngine;
using UnityEngine.UI;
using ELBELIA;

public class PrizeMenuController : MonoBehaviour
{
    [SerializeField]
    private GameObject 
        imageThimble1,
        imageThimble2,
        imageThimble3
    ;
    [SerializeField]
    private GameObject 
        prize1, 
        prize2, 
        prize3
    ;
    [SerializeField]
    private GameObject 
        imageTap1, 
        imageTap2, 
        imageTap3
    ;
    [SerializeField]
    private GameObject
        prize1NumberSmall, 
        prize1NumberBig, 
        prize2ImagePrize,
        prize2ImageBall,
        prize2ImageLabel,
        prize3NumberSmall,
        prize3NumberBig
    ;
    [SerializeField]
    private GameObject
        lblCoinsToGo,
        btnPlay,
        btnVideo,
        btnAgain,
        lblBtnPlay
    ;
    [SerializeField]
    private AudioClip
        shuffleSound
    ;

    public enum PrizeGameState
    {
        ReadyToPlay, 
        Shuffling, 
        ReadyToOpen, 
        Opened
    }
    private PrizeGameState gameState = PrizeGameState.ReadyToPlay;
    private int shufflesCount;
    private int miniGameCost;

    /// <summary>
    /// Filled by StartShuffling; thimbles[k] is the thimble in slot k from the left (x = -200, 0,
    /// 200), kept in step by the swap at the end of ShuffleThimbles.
    /// </summary>
    private GameObject[] thimbles = new GameObject[3];
    
    private int frameRate = 33; // Animation rate (Frames per second)
    /// <summary>
    /// Last frame drawn, so the Image sprite is only reassigned when the whole-frame index changes.
    /// </summary>
    private int spriteIndex;
    private float spriteIndexFloat;
    /// <summary>
    /// Frames of the won ball; non-null turns on the per-frame loop in Update, and ResetPositions
    /// sets it back to null.
    /// </summary>
    private Sprite[] activeBallSprites;
    
    /// <summary>
    /// The cost and tier prizes are read again on each show, with prize values scaled by
    /// coinsMultiplier.
    /// </summary>
    public void Show()
    {
        miniGameCost = RSettings.GetInt("MiniGameCost");
        lblBtnPlay.GetComponent<LabelController>().parameters = new object[] { miniGameCost };
        gameObject.SetActive(true);
        int tier1Coins = RSettings.GetInt("MiniGameTier1") * DataManager.Instance.coinsMultiplier;
        prize1NumberSmall.GetComponent<NumberController>().value = tier1Coins;
        prize1NumberBig.GetComponent<NumberController>().value = tier1Coins;
        int tier2Coins = RSettings.GetInt("MiniGameTier2") * DataManager.Instance.coinsMultiplier;
        prize3NumberSmall.GetComponent<NumberController>().value = tier2Coins;
        prize3NumberBig.GetComponent<NumberController>().value = tier2Coins;

        imageThimble1.GetComponent<Animator2D>().StopAllAnimations();
        imageThimble2.GetComponent<Animator2D>().StopAllAnimations();
        imageThimble3.GetComponent<Animator2D>().StopAllAnimations();
        imageTap1.GetComponent<Animator2D>().StopAllAnimations().SetScale(1).SetOpacity(1);
        imageTap2.GetComponent<Animator2D>().StopAllAnimations().SetScale(1).SetOpacity(1);
        imageTap3.GetComponent<Animator2D>().StopAllAnimations().SetScale(1).SetOpacity(1);
        GetComponent<Animator2D>().StopAllAnimations();
        // A round cut off mid-shuffle or before opening resumes as ReadyToOpen; Opened and
        // ReadyToPlay fall through to a full reset in the else branch.
        if (gameState == PrizeGameState.Shuffling || gameState == PrizeGameState.ReadyToOpen)
        {
            if (gameState != PrizeGameState.ReadyToOpen)
            {
                gameState = PrizeGameState.ReadyToOpen;
                // Deals the three slot offsets out at random with no repeats. The chosen entry is
                // overwritten by the last unused one. Example: sp=0 puts thimble 1 at -200 and
                // spaces becomes {1,0,1}. Then sp=1 puts thimble 2 at 0, and thimble 3 takes
                // spaces[0] = 1, so x = 200.
                int[] spaces = { -1, 0, 1 };
                int sp = Random.Range(0,3);
                imageThimble1.GetComponent<Animator2D>().SetPosition(new Vector2(200 * spaces[sp], -184));
                spaces[sp] = spaces[2];
                sp = Random.Range(0,2);
                imageThimble2.GetComponent<Animator2D>().SetPosition(new Vector2(200 * spaces[sp], -184));
                spaces[sp] = spaces[1];
                sp = 0;
                imageThimble3.GetComponent<Animator2D>().SetPosition(new Vector2(200 * spaces[sp], -184));
                // Prizes are placed under whichever thimble owns them, at that thimble's new x.
                prize1.GetComponent<Animator2D>().SetPosition(new Vector2(imageThimble1.GetComponent<RectTransform>().anchoredPosition.x, -160)).Activate(true);
                prize2.GetComponent<Animator2D>().SetPosition(new Vector2(imageThimble2.GetComponent<RectTransform>().anchoredPosition.x, -160)).Activate(true);
                prize3.GetComponent<Animator2D>().SetPosition(new Vector2(imageThimble3.GetComponent<RectTransform>().anchoredPosition.x, -160)).Activate(true);
            }
            imageTap1.GetComponent<Animator2D>().Activate(true);
            imageTap2.GetComponent<Animator2D>().Activate(true);
            imageTap3.GetComponent<Animator2D>().Activate(true);
        }
        else
        {
            // Starting layout: thimbles raised at y=70 above prizes in fixed slots, win labels
            // hidden, small prize previews shown.
            gameState = PrizeGameState.ReadyToPlay;
            imageThimble1.GetComponent<Animator2D>().StopAllAnimations().SetPosition(new Vector2(-200, 70));
            imageThimble2.GetComponent<Animator2D>().StopAllAnimations().SetPosition(new Vector2(0, 70));
            imageThimble3.GetComponent<Animator2D>().StopAllAnimations().SetPosition(new Vector2(200, 70));
            prize1.GetComponent<Animator2D>().SetPosition(new Vector2(-200, -160)).Activate(true);
            prize2.GetComponent<Animator2D>().SetPosition(new Vector2(0, -160)).Activate(true);
            prize3.GetComponent<Animator2D>().SetPosition(new Vector2(200, -160)).Activate(true);
            prize1NumberSmall.SetActive(true);
            prize3NumberSmall.SetActive(true);
            prize2ImagePrize.SetActive(true);
            btnAgain.SetActive(false);
            UpdatePlayButtons();
            imageTap1.GetComponent<Animator2D>().Activate(false);
            imageTap2.GetComponent<Animator2D>().Activate(false);
            imageTap3.GetComponent<Animator2D>().Activate(false);
            prize1NumberBig.GetComponent<Animator2D>().StopAllAnimations().SetScale(1).Activate(false);
            prize3NumberBig.GetComponent<Animator2D>().StopAllAnimations().SetScale(1).Activate(false);
            prize2ImageBall.GetComponent<Animator2D>().StopAllAnimations().SetPosition(Vector2.up * 72).Activate(false);
            prize2ImageLabel.GetComponent<Animator2D>().StopAllAnimations().SetScale(1).Activate(false);
        }
        GetComponent<BaseMenuController>().Show(true, 0.2f);
    }

    /// <summary>
    /// Coin count and ad availability can change while the app is away, so the buttons are
    /// refreshed on return, but only between rounds.
    /// </summary>
    void OnApplicationFocus(bool hasFocus)
    {
        if (hasFocus && gameState == PrizeGameState.ReadyToPlay)
            UpdatePlayButtons();
    }

    void OnEnable()
    {
        if (gameState == PrizeGameState.ReadyToPlay)
            UpdatePlayButtons();
    }

    void OnDisable()
    {
    }
    
    /// <summary>
    /// The round starts only for a watched-to-the-end ad on this placement, and no coins are
    /// charged.
    /// </summary>
    void OnVideoAdRewardReceived(string placeId, bool finished)
    {
        // * placeId : The ID of the ad spot.
        // * finished : boolean value you can check to award the player.
        if (finished && placeId.Equals("p_watch_video"))
        {
            StartMiniGame();
            AdsManager.Instance.TrackEvent(AnalyticsKeys.prize_game_played + AnalyticsKeys._video);
            AdsManager.Instance.TrackEvent(AnalyticsKeys.watched_video + AnalyticsKeys._prize);
        }
    }

    void Update()
    {
        if (activeBallSprites != null)
        {
            // The step is capped at 0.1 s, so a long frame stall advances the ball by at most
            // about 3 frames.
            float delta = Time.deltaTime > 0.1f ? 0.1f : Time.deltaTime;
            UpdateBallFrame(delta);
        }
    }
    void UpdateBallFrame(float delta)
    {
        // Frames advance at frameRate per second and wrap around the sprite count. Example: 10
        // sprites, index 9.5 plus 0.1 s × 33 gives 12.8, which wraps to 2.8, so frame 2 is shown.
        spriteIndexFloat += delta * frameRate;
        float max = activeBallSprites.Length;
        while (spriteIndexFloat >= max)
        {
            spriteIndexFloat -= max;
        }
        int p = (int)spriteIndexFloat;
        if (p != spriteIndex)
        {
            spriteIndex = p;
            prize2ImageBall.GetComponent<Image>().sprite = activeBallSprites[spriteIndex];
        }
    }

    void StartShuffling()
    {
        // Counted down before each swap, so 24 gives exactly 24 swaps; the 25th call ends the
        // shuffle.
        shufflesCount = 24;
        prize1.SetActive(false);
        prize2.SetActive(false);
        prize3.SetActive(false);
        thimbles[0] = imageThimble1;
        thimbles[1] = imageThimble2;
        thimbles[2] = imageThimble3;
        SoundController.instance.PlayAudioClip(shuffleSound);
        ShuffleThimbles();
    }

    /// <summary>
    /// Snaps every thimble to its exact slot at y=-184, which clears any drift left by the relative
    /// moves. It then lines the prizes up under their owners and fades in the tap hints.
    /// </summary>
    void EndShuffling()
    {
        gameState = PrizeGameState.ReadyToOpen;
        thimbles[0].GetComponent<Animator2D>().StopAllAnimations().SetPosition(new Vector2(-200, -184));
        thimbles[1].GetComponent<Animator2D>().StopAllAnimations().SetPosition(new Vector2(0, -184));
        thimbles[2].GetComponent<Animator2D>().StopAllAnimations().SetPosition(new Vector2(200, -184));
        prize1.GetComponent<Animator2D>().SetPosition(new Vector2(imageThimble1.GetComponent<RectTransform>().anchoredPosition.x, -160)).Activate(true);
        prize2.GetComponent<Animator2D>().SetPosition(new Vector2(imageThimble2.GetComponent<RectTransform>().anchoredPosition.x, -160)).Activate(true);
        prize3.GetComponent<Animator2D>().SetPosition(new Vector2(imageThimble3.GetComponent<RectTransform>().anchoredPosition.x, -160)).Activate(true);
        imageTap1.GetComponent<Animator2D>().SetOpacity(0).Activate(true).StartAnimation().FadeTo(1, 0.2f);
        imageTap2.GetComponent<Animator2D>().SetOpacity(0).Activate(true).StartAnimation().FadeTo(1, 0.2f);
        imageTap3.GetComponent<Animator2D>().SetOpacity(0).Activate(true).StartAnimation().FadeTo(1, 0.2f);
    }

    void ShuffleThimbles()
    {
        shufflesCount--;
        if (shufflesCount < 0)
        {
            EndShuffling();
            return;
        }
        
        // Only neighbours swap: i1 is slot 0 or 1, and i2 is the slot to its right.
        int i1 = Random.Range(0,2);
        int i2 = i1 + 1;
        // sign picks which thimble dips toward the viewer. With sign > 0, thimbles[i1] first moves
        // 50 down; otherwise thimbles[i2] does. The dipping one is raised to last sibling so it
        // draws in front.
        int sign = Random.Range(0,2) == 0 ? 1 : -1;
        
        thimbles[sign > 0 ? i1 : i2].transform.SetAsLastSibling();
        
        // Each thimble travels 200 sideways in two 0.04 s legs, so one swap takes 0.08 s. Only the
        // i2 chain calls back to start the next swap.
        thimbles[i1].GetComponent<Animator2D>().StartAnimation()
            .MoveBy(new Vector2(100, -50 * sign), 0.04f)
            .MoveBy(new Vector2(100,  50 * sign), 0.04f);

        thimbles[i2].GetComponent<Animator2D>().StartAnimation()
            .MoveBy(new Vector2(-100,  50 * sign), 0.04f)
            .MoveBy(new Vector2(-100, -50 * sign), 0.04f)
            .PerformAction(ShuffleThimbles, 0);

        // The swap in the array mirrors the swap on screen, so the array still lists thimbles by
        // slot.
        GameObject temp = thimbles[i1];
        thimbles[i1] = thimbles[i2];
        thimbles[i2] = temp;
    }

    /// <summary>
    /// Runs 0.5 s after BtnAgainPressed. Thimbles rise from -184 into the starting row at fixed
    /// slots. The ball animation stops, and the play buttons return once the 0.2 s rise ends.
    /// </summary>
    void ResetPositions()
    {
        gameState = PrizeGameState.ReadyToPlay;
        activeBallSprites = null;
        prize2ImageBall.GetComponent<Animator2D>().StopAllAnimations().SetPosition(Vector2.up * 72).Activate(false);
        prize1NumberSmall.SetActive(true);
        prize2ImagePrize.SetActive(true);
        prize3NumberSmall.SetActive(true);
        imageThimble1.GetComponent<Animator2D>().StopAllAnimations().SetPosition(new Vector2(-200, -184)).StartAnimation().MoveTo(new Vector2(-200, 70), 0.2f, Easing.easeIn);
        imageThimble2.GetComponent<Animator2D>().StopAllAnimations().SetPosition(new Vector2(0, -184)).StartAnimation().MoveTo(new Vector2(0, 70), 0.2f, Easing.easeIn);
        imageThimble3.GetComponent<Animator2D>().StopAllAnimations().SetPosition(new Vector2(200, -184)).StartAnimation().MoveTo(new Vector2(200, 70), 0.2f, Easing.easeIn);
        prize1.GetComponent<Animator2D>().SetPosition(new Vector2(imageThimble1.GetComponent<RectTransform>().anchoredPosition.x, -160)).Activate(true);
        prize2.GetComponent<Animator2D>().SetPosition(new Vector2(imageThimble2.GetComponent<RectTransform>().anchoredPosition.x, -160)).Activate(true);
        prize3.GetComponent<Animator2D>().SetPosition(new Vector2(imageThimble3.GetComponent<RectTransform>().anchoredPosition.x, -160)).Activate(true);
        GetComponent<Animator2D>().StartAnimation().PerformAction(UpdatePlayButtons, 0.2f);
    }

    /// <summary>
    /// The play button is always shown and moves 100 left to make room when the video button is
    /// visible. The coins-to-go label appears only when no video is available and coins fall short.
    /// Example: cost 50 with 30 coins shows 20.
    /// </summary>
    void UpdatePlayButtons()
    {
        bool videoReady = AdsManager.Instance.IsRewardedAdAvailable();
        btnPlay.SetActive(true);
        btnVideo.SetActive(videoReady);
        var r = btnPlay.GetComponent<RectTransform>();
        r.anchoredPosition = new Vector2(btnVideo.activeSelf ? -100f : 0f, r.anchoredPosition.y);
        lblCoinsToGo.SetActive(!videoReady && DataManager.Instance.coinsCount < miniGameCost);
        if (lblCoinsToGo.activeSelf)
            lblCoinsToGo.GetComponent<LabelController>().parameters = new object[] { miniGameCost - DataManager.Instance.coinsCount };
    }

    void ShowBtnAgain()
    {
        btnAgain.SetActive(true);
    }
    
    /// <summary>
    /// The sprite frames are taken before the unlock check, so a ball already owned still animates
    /// as the prize. A newly unlocked ball also becomes the active ball and is logged.
    /// </summary>
    void ActivateBall()
    {
        BallsInfo info = BallsInfo.instance;
        int index = info.AnyBallIndexForPrize();
        activeBallSprites = info.balls[index].sprites;
        if (!info.BallUnlocked(index))
        {
            info.UnlockBall(index);
            DataManager.Instance.activeBallIndex = index;
            string ballName = BallsInfo.instance.balls[index].iapSuffix;
            AdsManager.Instance.TrackEvent(AnalyticsKeys.unlock_ball + ballName + AnalyticsKeys._prize);
        }
        prize2ImageBall.GetComponent<Image>().sprite = info.BallSprite(index);
        prize2ImageBall.GetComponent<Animator2D>().StopAllAnimations().SetPosition(Vector2.up * 72).Activate(true);
        // The ball floats between 62 and 82 around its rest height of 72, one second each way,
        // looping until stopped.
        prize2ImageBall.GetComponent<Animator2D>().StartAnimation()
            .MoveTo(Vector2.up * 82, 1, Easing.easeInOut)
            .MoveTo(Vector2.up * 62, 1, Easing.easeInOut)
            .CycleAnimation();
    }
    
    /// <summary>
    /// Each thimble drops 254, from y=70 to y=-184, with slightly different delays. The thimble
    /// with the longest delay starts the shuffle 0.05 s after landing.
    /// </summary>
    void StartMiniGame()
    {
        btnPlay.SetActive(false);
        btnVideo.SetActive(false);
        gameState = PrizeGameState.Shuffling;
        imageThimble1.GetComponent<Animator2D>().StartAnimation().Delay(0.03f).MoveBy(Vector2.down * 254, 0.2f, Easing.easeIn);
        imageThimble2.GetComponent<Animator2D>().StartAnimation().Delay(0.01f).MoveBy(Vector2.down * 254, 0.2f, Easing.easeIn);
        imageThimble3.GetComponent<Animator2D>().StartAnimation().Delay(0.05f).MoveBy(Vector2.down * 254, 0.2f, Easing.easeIn).PerformAction(StartShuffling, 0.05f);
    }
    
    public void BtnPlayPressed()
    {
        // The cost is read again from RSettings here. If ChangeCoinsValueBy returns false, no
        // round starts and the shop opens.
        if (DataManager.Instance.ChangeCoinsValueBy(-RSettings.GetInt("MiniGameCost")))
        {
            StartMiniGame();
            AdsManager.Instance.TrackEvent(AnalyticsKeys.prize_game_played + AnalyticsKeys._coins);
        }
        else
            GameStateController.instance.BtnShopPressed();
    }
    
    /// <summary>
    /// The three thimbles sink back to y=-184 and any visible win label shrinks away.
    /// ResetPositions follows after 0.5 s.
    /// </summary>
    public void BtnAgainPressed()
    {
        btnAgain.SetActive(false);
        RectTransform r1 = imageThimble1.GetComponent<RectTransform>();
        RectTransform r2 = imageThimble2.GetComponent<RectTransform>();
        RectTransform r3 = imageThimble3.GetComponent<RectTransform>();
        imageThimble1.GetComponent<Animator2D>().StartAnimation().MoveTo(new Vector2(r1.anchoredPosition.x, -184), 0.2f, Easing.easeIn);
        imageThimble2.GetComponent<Animator2D>().StartAnimation().MoveTo(new Vector2(r2.anchoredPosition.x, -184), 0.2f, Easing.easeIn);
        imageThimble3.GetComponent<Animator2D>().StartAnimation().MoveTo(new Vector2(r3.anchoredPosition.x, -184), 0.2f, Easing.easeIn);
        if (prize1NumberBig.activeSelf)
            prize1NumberBig.GetComponent<Animator2D>().StartAnimation().ScaleTo(0.2f, 0.2f).Deactivate();
        if (prize2ImageLabel.activeSelf)
            prize2ImageLabel.GetComponent<Animator2D>().StartAnimation().ScaleTo(0.2f, 0.2f).Deactivate();
        if (prize3NumberBig.activeSelf)
            prize3NumberBig.GetComponent<Animator2D>().StartAnimation().ScaleTo(0.2f, 0.2f).Deactivate();
        GetComponent<Animator2D>().StartAnimation().PerformAction(ResetPositions, 0.5f);
    }

    /// <summary>
    /// index is the thimble object (0 = coin tier 1, 1 = ball, 2 = coin tier 2), not the slot it
    /// sits in. Checking ReadyToOpen ignores any tap outside that state.
    /// </summary>
    public void OpenThimble(int index)
    {
        
        if (gameState == PrizeGameState.ReadyToOpen)
        {
            // The state is set before the prize is granted, so a second tap in the same round is
            // ignored.
            gameState = PrizeGameState.Opened;
            switch (index)
            {
                case 0:
                    DataManager.Instance.ChangeCoinsValueBy(RSettings.GetInt("MiniGameTier1") * DataManager.Instance.coinsMultiplier);
                    prize1NumberSmall.SetActive(false);
                    prize1NumberBig.GetComponent<Animator2D>().SetScale(0.2f).Activate(true).StartAnimation().ScaleTo(1, 0.2f);
                    GameStateController.instance.GenerateBang(false, new Vector2(imageThimble1.GetComponent<RectTransform>().anchoredPosition.x, -90));
                    break;
                case 2:
                    DataManager.Instance.ChangeCoinsValueBy(RSettings.GetInt("MiniGameTier2") * DataManager.Instance.coinsMultiplier);
                    prize3NumberSmall.SetActive(false);
                    prize3NumberBig.GetComponent<Animator2D>().SetScale(0.2f).Activate(true).StartAnimation().ScaleTo(1, 0.2f);
                    GameStateController.instance.GenerateBang(false, new Vector2(imageThimble3.GetComponent<RectTransform>().anchoredPosition.x, -90));
                    break;
                case 1:
                    prize2ImagePrize.SetActive(false);
                    prize2ImageLabel.GetComponent<Animator2D>().SetScale(0.2f).Activate(true).StartAnimation().ScaleTo(1, 0.2f);
                    ActivateBall();
                    GameStateController.instance.GenerateBang(true, new Vector2(imageThimble2.GetComponent<RectTransform>().anchoredPosition.x, -90));
                    break;
            }
            // The chosen thimble lifts 254 at once, back to y=70. The other two wait 1 s and lift
            // 220, so they stay 34 lower.
            imageThimble1.GetComponent<Animator2D>().StartAnimation().Delay(index == 0 ? 0.01f : 1).MoveBy(Vector2.up * (index == 0 ? 254 : 220), 0.2f, Easing.easeIn);
            imageThimble2.GetComponent<Animator2D>().StartAnimation().Delay(index == 1 ? 0.01f : 1).MoveBy(Vector2.up * (index == 1 ? 254 : 220), 0.2f, Easing.easeIn);
            imageThimble3.GetComponent<Animator2D>().StartAnimation().Delay(index == 2 ? 0.01f : 1).MoveBy(Vector2.up * (index == 2 ? 254 : 220), 0.2f, Easing.easeIn);
            imageTap1.GetComponent<Animator2D>().StartAnimation().FadeTo(0, 0.2f).Deactivate();
            imageTap2.GetComponent<Animator2D>().StartAnimation().FadeTo(0, 0.2f).Deactivate();
            imageTap3.GetComponent<Animator2D>().StartAnimation().FadeTo(0, 0.2f).Deactivate();
            // Play again appears 1.3 s later, after the other thimbles have risen.
            GetComponent<Animator2D>().StartAnimation().PerformAction(ShowBtnAgain, 1.3f);
        }
    }

    public void BtnVideoPressed()
    {
        // The ad is checked again on press. If none is ready, refreshing the buttons hides the
        // video button.
        if (AdsManager.Instance.IsRewardedAdAvailable())
        {
            GameStateController.instance.OverlayScreenWithLoading(true, 2f);
            AdsManager.Instance.StartRewardedAd(OnVideoAdRewardReceived);
        }
        else
        {
            UpdatePlayButtons();
        }
    }
}
