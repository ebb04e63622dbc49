/*
 * Runs a language picker inside a settings menu, plus toggle buttons for sound, music, vibration
 * and notifications. Start builds a horizontal strip of flag items, spaced 132 units apart, inside
 * a ScrollRect. Drag callbacks from the ScrollController and per-frame position checks in Update
 * feed ProcessDragging. ProcessDragging picks the flag nearest world x = 0 and hands it to
 * ActivateFlagWithIndex. That method writes the choice to DataManager.languageIndex and lifts the
 * chosen flag's background out of the strip. When a throw slows down, the strip snaps so the
 * active flag is centred. Toggle sprites use index 0 for the on state and 1 for the off state.
 */
using UnityEngine;
using UnityEngine.UI;
using ELBELIA;

public class SettingsMenuController : MonoBehaviour {

    [SerializeField]
    private ScrollRect scrollRect;

    [SerializeField]
    private ScrollController scrollController;

    [SerializeField]
    private RectTransform canvasTransform;

    [SerializeField]
    private RectTransform scrollContent;

    [SerializeField]
    private GameObject flagPrefab;

    [SerializeField]
    private Sprite[] soundSprites;

    [SerializeField]
    private Sprite[] musicSprites;

    [SerializeField]
    private Sprite[] vibroSprites;

    [SerializeField]
    private Sprite[] notifSprites;

    [SerializeField]
    private Image btnSoundImage;

    [SerializeField]
    private Image btnMusicImage;

    [SerializeField]
    private Image btnVibroImage;

    [SerializeField]
    private Image btnNotifImage;

    [SerializeField]
    private Sprite[] flagsSprites;

    [SerializeField]
    private AudioClip changeBallSound;


    private GameObject[] flags;
    private int activeFlagIndex;
    /// <summary>
    /// Half the canvas width, so flag 0 sits at the strip's horizontal centre when the content
    /// offset is zero.
    /// </summary>
    private float firstFlagOffsetX;
    /// <summary>
    /// Starts at 1 rather than 0 so the first Update that sees an offset of 0 still counts as a
    /// change and runs ProcessDragging.
    /// </summary>
    private float prevOffsetX = 1;
    private bool dragging;

    /// <summary>
    /// Counts down after each flag-change sound; a new change while it is above zero makes the
    /// sound quieter and lower instead of restarting it.
    /// </summary>
    private float soundTimer;
    private float soundGain;
    private float soundPitch;

    /// <summary>
    /// Vertical position of the scroll view, reused so a lifted flag background lines up with the
    /// strip after being reparented.
    /// </summary>
    private float scrollPositionY;


    private void Start ()
    {
        scrollPositionY = scrollRect.gameObject.GetComponent<RectTransform>().anchoredPosition.y;

        // The ScrollController reports both drag movement and drag start/stop, so the flag choice
        // follows the finger.
        scrollController.OnDragged = this.ProcessDragging;
        scrollController.OnDraggingStateChanged = ProcessDraggingState;

        var flagsCount = flagsSprites.Length;
        // The content is one canvas width plus one slot per flag; for example, a 750-wide canvas
        // with 5 flags gives 750 + 660 = 1410.
        scrollContent.sizeDelta = Vector2.right * (canvasTransform.sizeDelta.x + 132 * flagsCount);
        flags = new GameObject[flagsCount];
        firstFlagOffsetX = canvasTransform.sizeDelta.x * 0.5f;

        for (int i = 0; i < flagsCount; i++)
        {
            var flag = Instantiate(flagPrefab, scrollContent);
            var flagInfo = flag.GetComponent<BallShopInfo>();
            // Flag i sits at half-width + 132 * i, so shifting the content left by 132 * i centres
            // flag i.
            flagInfo.rTransform.anchoredPosition = new Vector2(firstFlagOffsetX + 132 * i, 0);
            flagInfo.rTransform.localScale = Vector3.one;
            flagInfo.ballImage.sprite = flagsSprites[i];
            flags[i] = flag;
        } // for

        this.UpdateContent();
    } // Start

    private void OnEnable()
    {
        Log.Red("SettingsMenuController OnEnable");
        // OnEnable runs before Start on the first activation, when flags is still null; Start
        // calls UpdateContent itself in that case.
        if (flags != null) {
            this.UpdateContent();
        }

        // Subscribed only while enabled, so a hidden menu does not react to notification changes.
        DataManager.OnNotificationChanged += NotificationChanged;
    }

    private void OnDisable()
    {
        DataManager.OnNotificationChanged -= NotificationChanged;
    }

    public void Show()
    {
        gameObject.SetActive(true);

        // Each button sprite is refreshed from DataManager on every Show, because the values may
        // have changed elsewhere.
        int spriteIndex = DataManager.Instance.soundDisable ? 1 : 0;
        btnSoundImage.sprite = soundSprites[spriteIndex];

        spriteIndex = DataManager.Instance.musicDisable ? 1 : 0;
        btnMusicImage.sprite = musicSprites[spriteIndex];

        spriteIndex = DataManager.Instance.vibroDisable ? 1 : 0;
        btnVibroImage.sprite = vibroSprites[spriteIndex];

        // Unlike the other three flags, notificationsOn means enabled, so the index mapping is
        // reversed.
        spriteIndex = DataManager.Instance.notificationsOn ? 0 : 1;
        btnNotifImage.sprite = notifSprites[spriteIndex];

        GetComponent<BaseMenuController>().Show();
    } // Show

    void NotificationChanged(bool value)
    {
        int spriteIndex = value ? 0 : 1;
        btnNotifImage.sprite = notifSprites[spriteIndex];
    }

    private void UpdateContent()
    {
        activeFlagIndex = DataManager.Instance.languageIndex;
        ActivateFlagWithIndex(activeFlagIndex);
        // Jumps the content straight to the saved language without animating.
        scrollContent.anchoredPosition = Vector2.left * (activeFlagIndex * 132);
    } // UpdateContent

    private void Update()
    {
        // Caps the frame step at 0.1 s so a long stall cannot clear the sound timer in a single
        // frame.
        var dt = ((Time.deltaTime > 0.1f) ? 0.1f : Time.deltaTime);

        if (soundTimer > 0)
        {
            soundTimer -= dt;
        } // if

        if (dragging)
        {
            return;
        } // if

        if (scrollRect.velocity.x != 0)
        {
            // Once a throw slows below 200 units/s, inertia is cut off and the strip animates over
            // 0.1 s to the offset that centres the active flag.
            if (Mathf.Abs(scrollRect.velocity.x) < 200)
            {
                scrollRect.velocity = Vector2.zero;
                scrollContent.GetComponent<Animator2D>().StartAnimation().MoveTo(Vector2.left * (activeFlagIndex * 132), 0.1f);
            } // if
        } // if

        // Covers motion that does not come from a drag, such as inertia or the snap animation, so
        // the active flag keeps tracking the centre.
        if (scrollContent.anchoredPosition.x != prevOffsetX)
        {
            prevOffsetX = scrollContent.anchoredPosition.x;
            ProcessDragging();
        } // if
    } // Update

    public void ProcessDraggingState(bool value)
    {
        Log.Green("SettingsMenuController DraggingChanged: " + value);
        dragging = value;

        if (value)
        {
            // Stops any running snap animation so it does not fight the user's drag.
            scrollContent.GetComponent<Animator2D>().StopAllAnimations();
        } // if
    } // ProcessDraggingState

    private void ProcessDragging ()
    {
        // Upper bound for the nearest distance; any flag closer than 10000 units to world x = 0
        // replaces it.
        float centerDistance = 10000;
        var activeIndex = -1;
        for (int i = 0; i < flags.Length; i++)
        {
            var x = Mathf.Abs(flags[i].transform.position.x);
            if (x < centerDistance)
            {
                centerDistance = x;
                activeIndex = i;
            } // if
        } // for

        // A sound plays only when the nearest flag actually changes, not on every movement.
        if (activeIndex != activeFlagIndex)
        {
            ActivateFlagWithIndex(activeIndex);
            PlayBallSound();
        } // if
    } // ProcessDragging

    private void PlayBallSound()
    {
        // Fast successive changes fade the sound: gain and pitch go 1/1, then 0.9/0.98, then
        // 0.81/0.9604. A gap longer than 0.1 s resets both to 1.
        if (soundTimer > 0)
        {
            soundGain *= .9f;
            soundPitch *= .98f;
        }
        else
        {
            soundGain = 1;
            soundPitch = 1;
        } // else

        soundTimer = 0.1f;
        SoundController.instance.PlayAudioClip(changeBallSound, soundGain, soundPitch);
    } // PlayBallSound

    private void ActivateFlagWithIndex(int newIndex)
    {
        // When called from Start or UpdateContent the index is usually unchanged, so this branch
        // is skipped. Otherwise the old flag gets its shadow back and its background is returned
        // to it at half scale.
        if (activeFlagIndex != newIndex)
        {
            // activeFlagIndex must still hold a valid index of flags here, since it is read before
            // being overwritten.
            var flag = flags[activeFlagIndex].GetComponent<BallShopInfo>();
            flag.ballShadow.SetActive(true);
            flag.ballBackground.GetComponent<Animator2D>().StopAllAnimations();
            flag.ballBackground.SetParent(flag.rTransform);
            flag.ballBackground.anchoredPosition = Vector2.zero;
            flag.ballBackground.GetComponent<Animator2D>().StartAnimation().ScaleTo(0.5f, 0.1f);
        } // if

        activeFlagIndex = newIndex;

        // Every activation, including a drag passing over a flag, saves the language choice
        // immediately.
        DataManager.Instance.languageIndex = activeFlagIndex;

        var activeFlag = flags[activeFlagIndex].GetComponent<BallShopInfo>();
        activeFlag.ballShadow.SetActive(false);
        // Reparenting to the menu takes the background out of the scrolling content, so it stays
        // put while the strip moves under it.
        activeFlag.ballBackground.SetParent(transform);
        activeFlag.ballBackground.anchoredPosition = Vector2.up * scrollPositionY;
        activeFlag.ballBackground.GetComponent<Animator2D>().StopAllAnimations();
        activeFlag.ballBackground.GetComponent<Animator2D>().StartAnimation().ScaleTo(1, 0.1f);

    } // ActivateFlagWithIndex

    public void BtnSettingsSoundPressed()
    {
        DataManager.Instance.soundDisable = !DataManager.Instance.soundDisable;
        int spriteIndex = DataManager.Instance.soundDisable ? 1 : 0;
        btnSoundImage.sprite = soundSprites[spriteIndex];
    } // BtnSettingsSoundPressed

    public void BtnSettingsMusicPressed()
    {
        DataManager.Instance.musicDisable = !DataManager.Instance.musicDisable;
        int spriteIndex = DataManager.Instance.musicDisable ? 1 : 0;
        btnMusicImage.sprite = musicSprites[spriteIndex];
    } // BtnSettingsMusicPressed

    public void BtnSettingsVibroPressed()
    {
        DataManager.Instance.vibroDisable = !DataManager.Instance.vibroDisable;
        int spriteIndex = DataManager.Instance.vibroDisable ? 1 : 0;
        btnVibroImage.sprite = vibroSprites[spriteIndex];

        // Turning vibration back on gives an immediate buzz, using haptics where TapticManager
        // reports support and the older vibrate call otherwise.
        if (DataManager.Instance.vibroDisable == false)
        {
            if (TapticManager.IsSupport())
            {
                TapticManager.Notification(TapticNotification.Error);
            }
            else
            {
                TapticManager.OldVibrate();
            } // else
        } // if
    } // BtnSettingsVibroPressed

    public void BtnSettingsNotifPressed()
    {
        DataManager.Instance.notificationsOn = !DataManager.Instance.notificationsOn;
        int spriteIndex = DataManager.Instance.notificationsOn ? 0 : 1;
        btnNotifImage.sprite = notifSprites[spriteIndex];

        // Only switching notifications on registers for them; switching off only updates the
        // stored flag and sprite.
        if (DataManager.Instance.notificationsOn)
        {
            DataManager.Instance.RegisterForNotifications();
        } // if
    }
} // SettingsMenuController
