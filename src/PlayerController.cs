/*
 * Drives the player ball. Reset puts it at a start height in the Dead state, and Reanimate sets
 * Idle. The first ChangeDirection call while in Wait starts the run at playSpeed and places the
 * record line and the previous run's broken ball. Each Update climbs and moves sideways, animates
 * sprites, checks the side limits and lays trail pieces from a reused pool. Trigger contacts,
 * sorted by layer, collect coins and shields or end the run, and a shield turns a fatal hit into a
 * bounce. Reset caches GameplayController.instance, so it must run before Update or
 * ChangeDirection.
 */
using UnityEngine;
using ELBELIA;

public class PlayerController : MonoBehaviour 
{
    /// <summary>
    /// Assigned in Awake; ObjectController reads the player position through it.
    /// </summary>
    public static PlayerController instance = null;

    [SerializeField] float startSpeed;
    [SerializeField] float playSpeed;
    [SerializeField] GameObject trailPrefab;
    [SerializeField] Transform gameObjectsTransform;
    [SerializeField] Transform trailsCachedTransform;
    [SerializeField] GameObject ball;
    [SerializeField] GameObject shield;
    [SerializeField] GameObject shadow;
    [SerializeField] GameObject penguin;
    [SerializeField] Sprite[] shieldSprites;
    [SerializeField] Sprite brokenBear;
    [SerializeField] GameObject waterSplash;
    [SerializeField] GameObject particles;
    [SerializeField] AudioClip shieldOnSound;
    [SerializeField] AudioClip shieldOffSound;
    [SerializeField] AudioClip bumpSound;
    [SerializeField] AudioClip breakSound;
    [SerializeField] AudioClip waterSound;
    [SerializeField] AudioClip directionSound;

    [HideInInspector] public PlayerState state;
    /// <summary>
    /// Logical position that Update advances and then copies to the transform; the bounce and death
    /// code rewrite both together.
    /// </summary>
    public Vector3 position = Vector3.zero;
    /// <summary>
    /// Remaining shield time in seconds of active play; any value above zero means the shield is
    /// up.
    /// </summary>
    [HideInInspector] public float shieldValue;
    public int ballIndex;
    /// <summary>
    /// Lets SaveBrokenPosition record the bear sprite instead of the skin's broken sprite.
    /// </summary>
    private bool killedByBear;

    private SpriteRenderer ballRenderer;
    private SpriteRenderer shieldRenderer;
    /// <summary>
    /// Transform position at the start of the current Update, used to step back on a bounce or
    /// death.
    /// </summary>
    private Vector3 lastPosition = Vector3.zero;
    /// <summary>
    /// Where the next trail piece goes; it follows position in steps of 0.02 up.
    /// </summary>
    private Vector3 lastTrailPosition = Vector3.zero;

    private bool vibrationOn;
    private int trailSortingOrder;

    private int frameIndex;
    /// <summary>
    /// The float counters accumulate fractional frames at frameRate per second, and the int
    /// counters hold the sprite currently shown.
    /// </summary>
    private float frameIndexFloat;
    private int frameShieldIndex;
    private float frameShieldIndexFloat;
    private int frameRate = 33;

    private float speed;
    /// <summary>
    /// While positive, ChangeDirection does not flip direction; SaveByShield sets it and Update
    /// counts it down.
    /// </summary>
    private float tapDelay;

    /// <summary>
    /// 0 before the first tap, then +1 or -1.
    /// </summary>
    private int xDirection;

    private BallsInfo.BallInfo ballInfo;

    private int coinsIncrement = 1;
    
    private GameplayController gameplayController;

    /// <summary>
    /// scoreOffset in world units, on the same score * playSpeed * 2 scale that SaveBrokenPosition
    /// uses. For example, scoreOffset 10 with playSpeed 1.5 gives 30.
    /// </summary>
    private float prevSavedOffset;

    private GameObject trail;
    /// <summary>
    /// Ring buffer of trail pieces; once all 400 are out, the oldest one is moved forward again.
    /// </summary>
    private GameObject[] trailsCached = new GameObject[400];
    private int trailCachedIndex = 0;

    void Awake()
    {
        instance = this;

        ballRenderer = ball.GetComponent<SpriteRenderer>();
        shieldRenderer = shield.GetComponent<SpriteRenderer>();

        // Creates every trail object once, so Update only reparents and moves them.
        for (int i = 0; i < trailsCached.Length; i++)
        {
            trailsCached[i] = Instantiate(trailPrefab, trailsCachedTransform);
        }
    }

    void Start()
    {
    }

    /// <summary>
    /// Uses the offered ball while offerBallCounter is positive, otherwise the active ball. It must
    /// run before Reset, which reads ballInfo.sprites.
    /// </summary>
    public void ResetSkin()
    {
        if (DataManager.Instance.offerBallCounter > 0)
        {
            ballIndex = DataManager.Instance.offerBallIndex;
        }
        else
        {
            ballIndex = BallsInfo.instance.ActiveBallIndex();
        }

        ballInfo = BallsInfo.instance.BallInfoWithIndex(ballIndex);
        Log.Red("ballIndex: " + ballIndex);
    }

    public void Reset(float offsetY, float scoreOffset)
    {
        prevSavedOffset = scoreOffset * playSpeed * 2f;

        gameplayController = GameplayController.instance;

        // Dead makes Update and OnTriggerEnter2D do nothing until Reanimate.
        state = PlayerState.Dead;
        
        coinsIncrement = DataManager.Instance.coinsMultiplier;

        vibrationOn = !DataManager.Instance.vibroDisable;

        speed = startSpeed;
        tapDelay = 0f;
        
        xDirection = 0;
        
        frameIndex = 0;
        frameIndexFloat = 0f;
        
        frameShieldIndex = 0;
        frameShieldIndexFloat = 0f;
        
        shieldValue = 0f;
        
        trailSortingOrder = 0;

        transform.position = position = new Vector3(0f, offsetY, 0f);

        // The trail starts 0.2 below the ball.
        lastTrailPosition = new Vector3(0f, offsetY - 0.2f, 0f);

        ballRenderer.flipX = false;
        
        ball.SetActive(true);
        shadow.SetActive(true);
        
        shield.SetActive(shieldValue > 0f);
        
        penguin.SetActive(true);
        penguin.GetComponent<Animator>().SetTrigger("reset");
        
        particles.GetComponent<ParticleSystem>().Stop();
        particles.SetActive(false);

        // Moves every trail piece back under the cache parent, which clears the last run's trail
        // from gameObjectsTransform.
        for (int i = 0; i < trailsCached.Length; i++)
        {
            trailsCached[i].transform.parent = trailsCachedTransform;
        }

        ballRenderer.sprite = ballInfo.sprites[frameIndex];
        shieldRenderer.sprite = ballInfo.sprites[frameShieldIndex];
    }

    public void Reanimate()
    {
        state = PlayerState.Idle;
    }

    public void ChangeDirection()
    {
        // The first tap after Wait also starts the run.
        if (state == PlayerState.Wait)
        {
            state = PlayerState.Active;

            gameplayController.ActivateGame();
            
            speed = playSpeed;

            int brokenIndex = DataManager.Instance.brokenSkinIndex;
            Vector3 brokenPosition = DataManager.Instance.brokenPosition;
            // Makes the saved position relative to this run's zero point. The broken ball is shown
            // only if it lies at least 15 units ahead. For example, saved y 40 minus offset 30
            // gives 10, so none is added.
            brokenPosition.y -= prevSavedOffset;
            if (brokenIndex >= 0 && brokenPosition.y >= 15f)
            {
                brokenPosition.y += position.y;
                // An index at or past balls.Length marks a bear death, because SaveBrokenPosition
                // stores balls.Length in that case.
                Sprite brokenSprite = brokenIndex >= BallsInfo.instance.balls.Length ? brokenBear :  BallsInfo.instance.balls[DataManager.Instance.brokenSkinIndex].broken;
                gameplayController.AddBrokenBall(brokenPosition, brokenSprite);
            }

            // The line sits where the ball reaches the record plus one, counted from the run's
            // zero point. For example, record 9 at speed 1.5 puts it 1.5*10*2 = 30 above
            // position.y - prevSavedOffset. A record of 0 draws no line.
            int recordLineScore = DataManager.Instance.scoreRecord + 1;
            if (recordLineScore > 1)
            {
                Vector3 recordLinePosition = new Vector3(0f, position.y - prevSavedOffset + speed * recordLineScore * 2f, 0f);
                gameplayController.AddRecordLine(recordLinePosition);
            }
        }

        if (tapDelay <= 0f)
        {
            SoundController.instance.PlayAudioClip(directionSound);

            // Both 0 and -1 become 1, so the first tap always turns right.
            xDirection = xDirection > 0 ? -1 : 1;

            // Snaps x toward zero onto a 0.04 grid, e.g. 1.237*25 = 30.925, which becomes 30 and
            // then 1.2. The trail shares that grid, so its 0.04 sideways steps line up with the
            // ball.
            position.x = 0.04f * (int)(position.x * 25f);
            lastTrailPosition.x = 0.04f * (int)(position.x * 25f);
            // Moves the newest trail piece to the snapped turning point.
            trail.transform.position = lastTrailPosition;

            if (vibrationOn && TapticManager.IsSupport())
            {
                TapticManager.Impact(TapticImpact.Light);
            }
        }
    }

    public void TurnPenguin()
    {
        penguin.GetComponent<Animator>().SetTrigger("turn");
    }

    /// <summary>
    /// Wraps each float index by subtracting the sprite count and assigns a sprite only when the
    /// whole index changes. For example, with 8 sprites, 7.9 + 0.02*33 = 8.56 wraps to 0.56, which
    /// shows frame 0. The shield animates only while it is up.
    /// </summary>
    private void UpdateBallFrame(float dTime)
    {
        frameIndexFloat += dTime * frameRate;
        float count = ballInfo.sprites.Length;
        while (frameIndexFloat >= count)
        {
            frameIndexFloat -= count;
        }
        int index = (int)frameIndexFloat;
        if (index != frameIndex)
        {
            frameIndex = index;
            ballRenderer.sprite = ballInfo.sprites[frameIndex];
        }

        if (shieldValue > 0f)
        {
            frameShieldIndexFloat += dTime * frameRate;
            count = shieldSprites.Length;
            while (frameShieldIndexFloat >= count)
            {
                frameShieldIndexFloat -= count;
            }
            index = (int)frameShieldIndexFloat;
            if (index != frameShieldIndex)
            {
                frameShieldIndex = index;
                shieldRenderer.sprite = shieldSprites[frameShieldIndex];
            }
        }
    }

    void Update()
    {
        if (state == PlayerState.Dead)
            return;

        // Caps the step at 0.1 seconds, so one long frame moves the ball at most 0.1*speed up.
        float dTime = Time.deltaTime > 0.1f ? 0.1f : Time.deltaTime;

        // The shield drains only during active play, not while idle or waiting.
        if (state == PlayerState.Active && shieldValue > 0f)
        {
            DecreaseShieldValueBy(dTime);
        }
	    
        if (tapDelay > 0f)
        {
            tapDelay -= dTime;
        }

        UpdateBallFrame(dTime);

        lastPosition = transform.position;
        // x moves twice as fast as y, which gives a 2:1 diagonal; before the first tap xDirection
        // is 0 and the ball goes straight up.
        position.x += 2 * xDirection * dTime * speed;
        position.y += dTime * speed;
        // Past 2.7 on either side and still moving outward, the ball bounces or dies unless
        // GameplayController reports it inside a big pool.
        if (position.x > 2.7f && xDirection > 0 || position.x < -2.7f && xDirection < 0)
        {
            if (!gameplayController.PlayerInsideBigPool(position))
            {
                if (shieldValue > 0f)
                {
                    SaveByShield();
                }
                else
                {
                    KillPlayer();
                }
            }
        }

        transform.position = position;
        // Higher balls draw behind lower ones; y 3.5 gives order -350.
        ballRenderer.sortingOrder = (int)(-position.y * 100f);

        if (shieldValue > 0f)
        {
            shieldRenderer.sortingOrder = ballRenderer.sortingOrder + 1;
        }
	    
        // Number of 0.02 steps needed to keep the trail 0.05 behind the ball. For example, a gap
        // of 1.0 gives (1.0-0.05)/0.02 = 47.5, which truncates to 47.
        int count = (int)((position.y - lastTrailPosition.y - 0.05f) / 0.02f);
        if (count > 0)
        {
            for (; count > 0; count--)
            {
                trail = trailsCached[trailCachedIndex++];
                if (trailCachedIndex >= trailsCached.Length)
                {
                    trailCachedIndex = 0;
                }
                trail.transform.parent = gameObjectsTransform;
                trail.transform.position = lastTrailPosition;
                trail.GetComponent<SpriteRenderer>().sortingOrder = trailSortingOrder;
                trailSortingOrder += 1;
                // Newer pieces get higher orders and draw over older ones; the counter restarts at
                // 0 if it overflows.
                if (trailSortingOrder < 0)
                {
                    trailSortingOrder = 0;
                }
                lastTrailPosition.y += 0.02f;
                // 0.04 sideways per 0.02 up matches the ball's 2:1 slope.
                lastTrailPosition.x += xDirection * 0.04f;
            }
        }

        gameplayController.UpdateCameraOffset();
    }

    /// <summary>
    /// Enabling refills to shieldMax and restarts the shield animation at frame 0. In both cases it
    /// stops any blinking and restores full opacity.
    /// </summary>
    private void EnableShield(bool enable)
    {
        if (enable)
        {
            frameShieldIndex = 0;
            shieldRenderer.sprite = shieldSprites[frameShieldIndex];
            shieldValue = DataManager.Instance.shieldMax;
        }
        shield.GetComponent<Animator2D>().StopAllAnimations();
        shieldRenderer.color = Color.white;
        shield.SetActive(enable);
    }

    private void DecreaseShieldValueBy(float value)
    {
        float fadeValue = 2f;
        // Blinking starts once, when the value crosses down through 2 seconds. A drain from 2.05
        // by 0.1 triggers it, and so does a hit dropping it from 5 to 1.5.
        if (shieldValue > fadeValue && shieldValue - value <= fadeValue)
        {
            shield.GetComponent<Animator2D>()
                .StartAnimation(false)
                .FadeTo(0f, 0.2f, Easing.easeInOut)
                .FadeTo(1f, 0.2f, Easing.easeInOut)
                .CycleAnimation();
        }

        shieldValue -= value;

        if (shieldValue <= 0f)
        {
            SoundController.instance.PlayAudioClip(shieldOffSound);
            EnableShield(false);
        }
    }

    private void SaveByShield()
    {
        SoundController.instance.PlayAudioClip(bumpSound);

        // Keeps the current y but restores last frame's x, so the ball still climbs while its
        // sideways step is undone. It then reverses direction and pays shieldDecrement, which may
        // end the shield.
        lastPosition.y = transform.position.y;
        transform.position = position = lastPosition;
        tapDelay = 0.1f;
        xDirection = xDirection > 0 ? -1 : 1;
        DecreaseShieldValueBy(DataManager.Instance.shieldDecrement);

        if (vibrationOn)
        {
            if (TapticManager.IsSupport())
            {
                TapticManager.Notification(TapticNotification.Error);
            }
            else
            {
                TapticManager.OldVibrate();
            }
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        if (state == PlayerState.Dead)
            return;

        // Layer numbers must match the project's layers: 4 water, 9 trees, 10 bears, 11 coins, 12
        // shields.
        switch (other.gameObject.layer)
        {
            case 4: // water
            {
                KillPlayer(2);
                break;
            }
            case 9: // trees
            {
                if (shieldValue > 0f)
                {
                    SaveByShield();
                }
                else
                {
                    KillPlayer();
                }
                break;
            }
            case 10: // bears
            {
                if (shieldValue > 0f)
                {
                    SaveByShield();
                }
                else
                {
                    // The ball moves to the bear's parent position before KillPlayer, so the
                    // broken-bear sprite appears where the bear stood, and the bear object is
                    // removed.
                    lastPosition = other.transform.parent.position;
                    transform.position = lastPosition;
                    Destroy(other.transform.parent.gameObject);
                    KillPlayer(1);
                }
                break;
            }
            case 11: // coin
            {
                Destroy(other.gameObject);
                DataManager.Instance.ChangeCoinsValueBy(coinsIncrement, true);

                if (vibrationOn && TapticManager.IsSupport())
                {
                    TapticManager.Impact(TapticImpact.Medium);
                }
                break;
            }
            case 12: // shield
            {
                SoundController.instance.PlayAudioClip(shieldOnSound);

                Destroy(other.gameObject);
                EnableShield(true);

                if (vibrationOn && TapticManager.IsSupport())
                {
                    TapticManager.Impact(TapticImpact.Heavy);
                }
                break;
            }
        }
    }

    private void KillPlayer(int deathType = 0) // 0 - other, 1 - bears, 2 - water
    {
        // State becomes Dead first, so triggers and Update stop before ProcessPlayerDeath runs.
        state = PlayerState.Dead;
        killedByBear = deathType == 1;

        EnableShield(false);

        shadow.SetActive(false);
        penguin.SetActive(false);

        switch (deathType)
        {
            case 0: // other
            {
                SoundController.instance.PlayAudioClip(breakSound);

                ballRenderer.sprite = ballInfo.broken;
                // Faces the broken sprite the way the ball was travelling.
                ballRenderer.flipX = xDirection < 0;

                ShowParticles();

                break;
            }
            case 1: // bears
            {
                SoundController.instance.PlayAudioClip(breakSound);

                ballRenderer.sprite = brokenBear;
                ballRenderer.flipX = xDirection < 0;
                ShowParticles();

                break;
            }
            case 2: // water
            {
                SoundController.instance.PlayAudioClip(waterSound);

                ball.SetActive(false);

                GameObject water = Instantiate(waterSplash);
                water.transform.parent = gameObjectsTransform;
                // The splash appears 0.2 ahead of the shadow in the travel direction and 0.1 up.
                water.transform.position = shadow.transform.position + new Vector3(xDirection * 0.2f, 0.1f, 0f);

                break;
            }
        }

        // Restores the x from the start of the frame and keeps the current y; after a bear death
        // both are the bear's position.
        lastPosition.y = transform.position.y;
        transform.position = position = lastPosition;
        
        gameplayController.ProcessPlayerDeath();

        if (vibrationOn)
        {
            if (TapticManager.IsSupport())
            {
                TapticManager.Notification(TapticNotification.Error);
            }
            else
            {
                TapticManager.OldVibrate();
            }
        }
    }

    /// <summary>
    /// Stores where this run ended for the next run's ChangeDirection: y in score-based units, e.g.
    /// score 20 at playSpeed 1.5 gives 60, and x clamped to ±2.4. It also stores the facing and the
    /// skin index, which is balls.Length after a bear death.
    /// </summary>
    public void SaveBrokenPosition(float score)
    {
        Vector3 brokenPosition = new Vector3(position.x, score * playSpeed * 2f, position.z);
        if (brokenPosition.x < -2.4f)
        {
            brokenPosition.x = -2.4f;
        }
        else if (brokenPosition.x > 2.4f)
        {
            brokenPosition.x = 2.4f;
        }

        DataManager.Instance.brokenSkinIndex = killedByBear ? BallsInfo.instance.balls.Length : ballIndex;
        DataManager.Instance.brokenPosition = brokenPosition;
        DataManager.Instance.brokenFlipped = xDirection < 0;
    }

    private void ShowParticles()
    {
        particles.SetActive(true);
        particles.GetComponent<ParticleSystem>().Play();
    }
}
