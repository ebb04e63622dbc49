/*
 * Runs an endless run: it builds a forest strip row by row and spawns coins, crystals, trees,
 * hills, bears and pools above the player. It also keeps the score and record and drives the
 * start, continue and game-over flow. StartNewGame and ResumeGame both go through StartGame, which
 * clears gameObjectsTransform, lays rows from y -9 to 9 and revives the player after an optional
 * shake. Each Update ticks cooldowns while the player is Active, spawns one object every
 * objectsCooldown seconds 12 units above the player, and keeps the next row, tilesOffsetY, at
 * least 12 units ahead. poolObject and poolObjectHeight describe the latest pool, which changes
 * where objects and textures go.
 */
using System.Collections.Generic;
using ELBELIA;
using UnityEngine;
using EventSystem = UnityEngine.EventSystems.EventSystem;
using PointerEventData = UnityEngine.EventSystems.PointerEventData;
using RaycastResult = UnityEngine.EventSystems.RaycastResult;

public class GameplayController : MonoBehaviour
{
    /// <summary>
    /// Assigned in Awake; BearController and other classes reach this controller through it.
    /// </summary>
    public static GameplayController instance;

    /// <summary>
    /// Gap in seconds between spawned objects. It starts at this value and shrinks toward
    /// MIN_OBJECTS_COOLDOWN.
    /// </summary>
    private const float INIT_OBJECTS_COOLDOWN = 1;
    private const float MIN_OBJECTS_COOLDOWN = 0.3f;
    
    [SerializeField]
    private Camera mainCamera;
    
    [SerializeField]
    private Transform cameraContent;
    
    [SerializeField]
    private float maxCameraOffsetY;
    
    [SerializeField]
    private Transform cameraTransform;
    
    [SerializeField]
    private GameObject player;
    
    [SerializeField]
    private Transform gameObjectsTransform;
    
    [SerializeField]
    private GameObject particles;
    
    [SerializeField]
    private GameObject lblRecordPrefab;
    
    [SerializeField]
    private GameObject bearPrefab;
    
    [SerializeField]
    private GameObject bearStepsPrefab;

    [SerializeField]
    private GameObject forest_t_l;
    
    [SerializeField]
    private GameObject forest_t_c;
    
    [SerializeField]
    private GameObject forest_t_r;
    
    [SerializeField]
    private GameObject forest_m_l_0;
    
    [SerializeField]
    private GameObject forest_m_l_1;
    
    [SerializeField]
    private GameObject forest_m_c_0;
    
    [SerializeField]
    private GameObject forest_m_c_1;
    
    [SerializeField]
    private GameObject forest_m_r_0;
    
    [SerializeField]
    private GameObject forest_m_r_1;
    
    [SerializeField]
    private GameObject forest_b_l;
    
    [SerializeField]
    private GameObject forest_b_c;
    
    [SerializeField]
    private GameObject forest_b_r;
    
    [SerializeField]
    private GameObject[] textures;
    
    [SerializeField]
    private GameObject[] textures_pool;
    
    [SerializeField]
    private GameObject coin;
    
    [SerializeField]
    private GameObject shield;
    
    [SerializeField]
    private GameObject brokenPrefab;
    
    [SerializeField]
    private GameObject recordLinePrefab;
    
    [SerializeField]
    private GameObject pool_sm;
    
    [SerializeField]
    private GameObject[] pools_big_1;
    
    [SerializeField]
    private GameObject[] pools_big_2;
    
    [SerializeField]
    private GameObject[] trees;

    [SerializeField]
    private GameObject[] hills;

    [SerializeField]
    private AudioClip bearAppear;
    
    [SerializeField]
    private AudioClip earthquakeSound;
    
    [SerializeField]
    private AudioClip recordBeatenSound;

    private PlayerController playerController;
    private GameObject poolObject;
    /// <summary>
    /// Vertical extent of the latest pool, read from its ObjectController. PointInsidePool treats y
    /// from the pool's position up to position plus this value as inside.
    /// </summary>
    private float poolObjectHeight;
    private GameObject brokenBall;
    private GameObject lblRecord;

    private float scoreFloat = 0;

    /// <summary>
    /// Continues used in this run, compared against the "SavesCount" setting in ProcessPlayerDeath.
    /// </summary>
    private int savesCount = 0;

    /// <summary>
    /// Last tree and hill indexes, kept so the same index is not rolled twice in a row.
    /// </summary>
    private int prevTreeIndex = -1;
    private int prevHillIndex = -1;
    /// <summary>
    /// Counts down with each coin, crystal and single tree or hill, and is reset to 2 by multi-part
    /// trees and hills. A bear spawns only at zero or below, so at least two single objects must
    /// follow a multi-part one.
    /// </summary>
    private int prevMultiObjects;
    
    private float poolCooldown;
    private float specialHillCooldown;
    private float crystalCooldown;
    /// <summary>
    /// The running countdown; crystalCooldown holds the interval it is reloaded with, and that
    /// interval grows after each crystal.
    /// </summary>
    private float crystalCooldownValue;
    private float bearCooldownValue;
    
    private float addObjectTimer;
    private float objectsCooldown;

    /// <summary>
    /// poolBig marks the latest pool as big. poolWideTransit allows trees and hills inside it;
    /// small pools always set it true.
    /// </summary>
    private bool poolBig;
    private bool poolWideTransit;

    private bool gameWasSaved = false;

    /// <summary>
    /// Each read rolls a fresh 50/50 value, so two reads are independent.
    /// </summary>
    private bool randomTrueFalse
    {
        get { return Random.Range(0, 2) == 0; }
    }

    /// <summary>
    /// Local y of the next forest row. Each AddTilesLine call advances it by 1.28.
    /// </summary>
    private float tilesOffsetY;

    void Awake()
    {
        instance = this;
        particles.SetActive(false);
    }

    /// <summary>
    /// Clears the per-run counters and the score, then starts the level.
    /// </summary>
    public void StartNewGame(bool animate = true)
    {
        savesCount = 0;
        scoreFloat = 0;
        gameWasSaved = false;
        objectsCooldown = INIT_OBJECTS_COOLDOWN;
        bearCooldownValue = 5;
        prevMultiObjects = 2;
        
        DataManager.Instance.ResetScoreValue();
        player.SetActive(true);
        playerController = PlayerController.instance;
        playerController.ResetSkin();
        StartGame(animate);

        // This block must come after StartGame, because StartGame reassigns poolCooldown.
        if (DataManager.TEST_MODE)
        {
            poolCooldown = 3;
            objectsCooldown = MIN_OBJECTS_COOLDOWN;
        }
    }

    /// <summary>
    /// Keeps the score and savesCount. gameWasSaved hides the ad button and is passed on to the
    /// tutorial.
    /// </summary>
    public void ResumeGame()
    {
        gameWasSaved = true;
        StartGame();
    }

    private void StartGame(bool animate = true)
    {
        cameraTransform.position = Vector3.back * 10;
        
        specialHillCooldown = 0;
        crystalCooldown = crystalCooldownValue = 5;
        poolCooldown = Random.Range(15f, 20f);
        
        // Places the ball one unit below the bottom of the view and hands it the current score.
        playerController.Reset(-mainCamera.orthographicSize - 1, scoreFloat);
        // Destroy takes effect at the end of the frame, so the children stay in place while this
        // loop enumerates them.
        foreach (Transform trans in gameObjectsTransform)
        {
            Destroy(trans.gameObject);
        }
        gameObjectsTransform.gameObject.SetActive(true);
        
        // Rows are placed at -9, -7.72 and so on up to 8.92, which is 15 rows, leaving
        // tilesOffsetY at 10.2.
        tilesOffsetY = -9;
        while (tilesOffsetY < 9)
        {
            AddTilesLine();
        }

        if (animate)
        {
            SoundController.instance.PlayAudioClip(earthquakeSound);
            // Eight right–left cycles of 0.06 s each way last 0.96 s. That matches the Delay in
            // the second chain, which then recenters the content and revives the ball.
            gameObjectsTransform.gameObject.GetComponent<Animator2D>().StartAnimation(false)
                .MoveTo(Vector2.right * 0.1f, 0.06f)
                .MoveTo(Vector2.left * 0.1f, 0.06f)
                .RepeatTimes(8);
            gameObjectsTransform.gameObject.GetComponent<Animator2D>().StartAnimation(false)
                .Delay(0.96f)
                .MoveTo(Vector2.zero, 0.03f)
                .PerformAction(RunBall);
        }
        else
        {
            RunBall();
        }
    }

    public void ActivateGame()
    {
        GameStateController.instance.HideTutorial();
        if (!gameWasSaved)
        {
            GameStateController.instance.ShowTopBar(TopBarElements.AD_BUTTON);
        }
    }

    /// <summary>
    /// A negative limit allows unlimited continues. With a limit of 1, the first death offers a
    /// continue (savesCount goes from 0 to 1) and the second death ends the game.
    /// </summary>
    public void ProcessPlayerDeath()
    {
        int savesLimit = RSettings.GetInt("SavesCount");
        if (savesLimit >= 0 && savesCount >= savesLimit)
        {
            FinishGame();
        }
        else
        {
            savesCount++;
            GameStateController.instance.ShowContinueMenu();
        }
    }

    public void FinishGame()
    {
        playerController.SaveBrokenPosition(scoreFloat);
        
        DataManager.Instance.gamesPlayed++;
        if (DataManager.Instance.recordBeaten)
            DataManager.Instance.ReportScoreRecord();
        
        GameStateController.instance.ShowGameOver();
    }
    
    public void PrewarmParticles()
    {
        // The particles are placed at the bottom edge of the camera view; calling Stop and then
        // Play restarts the emission.
        particles.transform.position = Vector3.down * mainCamera.orthographicSize;
        particles.SetActive(true);
        particles.GetComponent<ParticleSystem>().Stop();
        particles.GetComponent<ParticleSystem>().Play();
    }

    public void HideContent()
    {
        player.SetActive(false);
        particles.SetActive(false);
        gameObjectsTransform.gameObject.SetActive(false);
        cameraTransform.position = Vector3.zero;
    }

    private void RunBall()
    {
        playerController.Reanimate();
    }

    public bool PlayerInsideBigPool(Vector3 position)
    {
        // Small pools never count as a big pool here.
        return poolBig ? PointInsidePool(position) : false;
    }
    
    private bool PointInsidePool(Vector3 position, float offset = 0)
    {
        // Only y is tested, from the pool's bottom up to bottom plus height, and offset widens
        // that band on both ends. x is ignored.
        return poolObject != null && (position.y + offset > poolObject.transform.position.y && position.y - offset < poolObject.transform.position.y + poolObjectHeight);
    }
    
    /// <summary>
    /// Casting with zero direction and zero distance finds colliders that overlap a point. Two
    /// points, offset to the left and right, are tested against layer mask 16.
    /// </summary>
    private bool PointInsidePoolCollider(Vector3 position, float offset)
    {
        Vector2 pos0 = new Vector2(position.x - offset, position.y);
        Vector2 pos1 = new Vector2(position.x + offset, position.y);
        RaycastHit2D hit0 = Physics2D.Raycast(pos0, Vector2.zero, 0f, 16);
        RaycastHit2D hit1 = Physics2D.Raycast(pos1, Vector2.zero, 0f, 16);
        return hit0.collider != null || hit1.collider != null;
    }
    
    bool IsTouchOverUIObject(Vector3 touchPosition)
    {
        PointerEventData eventData = new PointerEventData(EventSystem.current);
        eventData.position = new Vector2(touchPosition.x, touchPosition.y);
        List<RaycastResult> hits = new List<RaycastResult>();
        EventSystem.current.RaycastAll(eventData, hits);
        // Any UI element under the pointer counts, so taps on buttons don't steer the ball.
        return hits.Count > 0;
    }

    // Update is called once per frame
    private void Update()
    {
        // With no player or an Idle player, only a leftover record label is removed, and nothing
        // spawns.
        if (playerController == null || playerController.state == PlayerState.Idle)
        {
            if (lblRecord != null)
            {
                lblRecord.GetComponent<LblRecordController>().ForceHide();
                lblRecord = null;
            }
            return;
        }

        // The comparison relies on the PlayerState ordering: taps steer in Wait and in every state
        // after it.
        if (playerController.state >= PlayerState.Wait && Input.GetMouseButtonDown(0))
        {
            if (!IsTouchOverUIObject(Input.mousePosition))
            {
                playerController.ChangeDirection();
            }
        }

        if (playerController.state == PlayerState.Active)
        {
            float deltaTime = Time.deltaTime;
            // Score grows by 0.5 points per second of Active play.
            UpdateScore(deltaTime * 0.5f);
            
            if (poolCooldown > 0)
            {
                poolCooldown -= deltaTime;
            }

            if (specialHillCooldown > 0)
            {
                specialHillCooldown -= deltaTime;
            }

            if (crystalCooldownValue > 0)
            {
                crystalCooldownValue -= deltaTime;
            }

            if (bearCooldownValue > 0)
            {
                bearCooldownValue -= deltaTime;
            }
            
            addObjectTimer -= deltaTime;
            if (addObjectTimer <= 0)
            {
                addObjectTimer = objectsCooldown;
                AddRandomObject();
            }

            if (objectsCooldown > MIN_OBJECTS_COOLDOWN)
            {
                // The gap shrinks in proportion to its square, so c(t) ≈ 1/(1 + 0.02t). Starting
                // from 1 s, it reaches the 0.3 s floor after about 117 s of Active play.
                objectsCooldown -= deltaTime * objectsCooldown * objectsCooldown * 0.02f;
                if (objectsCooldown < MIN_OBJECTS_COOLDOWN)
                {
                    objectsCooldown = MIN_OBJECTS_COOLDOWN;
                }
            }
        }

        // This runs in every non-Idle state and adds at most one row or one pool per frame. Once
        // poolCooldown has run out and no pool exists, each row has a 1-in-20 chance to be a pool
        // instead, and one pool in three is small.
        if (tilesOffsetY - playerController.transform.localPosition.y < 12f)
        {
            if (poolCooldown <= 0 && poolObject == null && Random.Range(0, 20) == 0)
            {
                if (Random.Range(0, 3) == 0)
                {
                    AddSmallPool();
                }
                else
                {
                    AddBigPool();
                }

                // The new cooldown only counts down while the player is Active.
                poolCooldown = Random.Range(4f, 8f);
            }
            else
            {
                AddTilesLine();
            }
        }
    }

    public void UpdateCameraOffset()
    {
        Vector3 cameraPosition = cameraTransform.position;
        // The camera only moves forward with the ball, staying at least maxCameraOffsetY ahead of
        // it; the first time it catches up the game moves from Idle to Wait and shows the
        // tutorial.
        if (cameraPosition.y - playerController.position.y < maxCameraOffsetY)
        {
            if (playerController.state == PlayerState.Idle)
            {
                playerController.state = PlayerState.Wait;
                GameStateController.instance.ShowTutorial(gameWasSaved);
                playerController.TurnPenguin();
            }
            
            cameraPosition.y = playerController.position.y + maxCameraOffsetY;
            cameraTransform.position = cameraPosition;
        }
    }

    /// <summary>
    /// DataManager sees only integer increases. The record label appears only the first time the
    /// record is beaten in a run, and only if an earlier record above zero existed.
    /// </summary>
    private void UpdateScore(float delta)
    {
        scoreFloat += delta;
        int score = (int)scoreFloat;
        if (score > DataManager.Instance.scoreValue)
        {
            DataManager.Instance.UpdateScoreValueAnimated(score);
            int record = DataManager.Instance.scoreRecord;
            if (score > record)
            {
                DataManager.Instance.scoreRecord = score;
                if (!DataManager.Instance.recordBeaten)
                {
                    DataManager.Instance.recordBeaten = true;
                    if (record > 0)
                    {
                        SoundController.instance.PlayAudioClip(recordBeatenSound);
                        lblRecord = Instantiate(lblRecordPrefab);
                        // The label is parented to the camera content, so it moves with the view,
                        // 2.65 units up.
                        lblRecord.transform.parent = cameraContent.transform;
                        lblRecord.transform.localPosition = Vector3.up * 2.65f;
                    }
                }
            }
        }
    }

    private void AddRandomObject()
    {
        // x is in ±1.9, and y is 12 units above the player.
        Vector3 position = new Vector3(Random.Range(-1.9f, 1.9f), playerController.position.y + 12f, 0);

        if (brokenBall != null)
        {
            float BROKEN_BALL_OFFSET = 1;
            
            // A squared distance below 1 means the spawn point is within one unit of the broken
            // ball, so nothing spawns.
            if (Vector3.SqrMagnitude(brokenBall.transform.position - position) < BROKEN_BALL_OFFSET)
            {
                return;
            }
        }

        // Inside the pool band with a 0.1 margin, a point whose 0.6-unit sides touch the pool
        // collider gets nothing. Otherwise 80% of spawns are coins. In wide-transit pools the
        // remaining rolls 8 and 9 give a single tree or hill; in other pools they give nothing.
        if (PointInsidePool(position, 0.1f))
        {
            if (PointInsidePoolCollider(position, 0.6f))
            {
                return;
            }
            
            int randomValue = Random.Range(0, 10);
            if (randomValue < 8)
            {
                AddCoinOnPosition(position);
            }
            else if (poolWideTransit)
            {
                if (randomValue < 9)
                {
                    AddTreeOnPosition(position, true);
                }
                else if (randomValue < 10)
                {
                    AddHillOnPosition(position, true);
                }
            }
            
            return;
        }

        // There are 23 outcomes: 0 gives a crystal (or a coin while its cooldown runs), 1–7 coins,
        // 8–15 trees, 16–19 hills, and 20–22 a bear when both bear conditions hold, otherwise a
        // tree.
        int randomType = Random.Range(0, 23);
        if (randomType == 0)
        {
            if (crystalCooldownValue > 0)
            {
                AddCoinOnPosition(position);
            }
            else
            {
                AddCrystalOnPosition(position);
            }
        }
        else if (randomType < 8)
        {
            AddCoinOnPosition(position);
        }
        else if (randomType < 16)
        {
            AddTreeOnPosition(position, false);
        }
        else if (randomType < 20)
        {
            AddHillOnPosition(position, false);
        }
        else if (bearCooldownValue <= 0 && prevMultiObjects <= 0)
        {
            bearCooldownValue = 5;
            AddBear(position);
        }
        else
        {
            AddTreeOnPosition(position, false);
        }
    }

    private void AddCoinOnPosition(Vector3 position)
    {
        prevMultiObjects--;
        GameObject newCoin = Instantiate(coin);
        newCoin.transform.parent = gameObjectsTransform;
        newCoin.transform.position = position;
        SpriteRenderer spriteRenderer = newCoin.transform.GetChild(0).GetComponent<SpriteRenderer>();
        spriteRenderer.sortingOrder = (int)(-position.y * 100);
    }
    
    private void AddCrystalOnPosition(Vector3 position)
    {
        prevMultiObjects--;
        // The interval grows 20% per crystal: the first crystal sets it from 5 to 6 s, the next to
        // 7.2 s.
        crystalCooldown *= 1.2f;
        crystalCooldownValue = crystalCooldown;
        GameObject crystal = Instantiate(shield);
        crystal.transform.parent = gameObjectsTransform;
        crystal.transform.position = position;
        SpriteRenderer spriteRenderer = crystal.transform.GetChild(0).GetComponent<SpriteRenderer>();
        spriteRenderer.sortingOrder = (int)(-position.y * 100);
    }

    /// <summary>
    /// AddRandomObject keeps new objects at least one unit away from this marker.
    /// </summary>
    public void AddBrokenBall(Vector3 position, Sprite sprite)
    {
        brokenBall = Instantiate(brokenPrefab);
        brokenBall.GetComponent<SpriteRenderer>().sprite = sprite;
        brokenBall.GetComponent<SpriteRenderer>().flipX = DataManager.Instance.brokenFlipped;
        brokenBall.transform.parent = gameObjectsTransform;
        brokenBall.transform.position = position;
        brokenBall.GetComponent<SpriteRenderer>().sortingOrder = (int)(-position.y * 100);
    }

    public void AddRecordLine(Vector3 position)
    {
        // A line is added only when the position is more than 9 units above the camera.
        if (position.y > cameraTransform.position.y + 9f)
        {
            GameObject lineObject = Instantiate(recordLinePrefab);
            lineObject.transform.parent = gameObjectsTransform;
            lineObject.transform.position = position;
        }
    }

    private void AddTreeOnPosition(Vector3 position, bool singleOnly)
    {
        // Indexes 0–7 map in pairs to trees[0..3], which are single objects. Indexes 8–10 map to
        // trees[4..6], which are multi-part. singleOnly restricts the roll to 0–7.
        int randomIndex = Random.Range(0, singleOnly ? 8 : 11);
        if (prevTreeIndex == randomIndex)
        {
            // Stepping back 2 lands on the previous pair's prefab. For example, repeating 1 gives
            // -1, which wraps to 7 and selects trees[3]. Only the index is compared, so rolling 0
            // after 1 still repeats trees[0].
            randomIndex -= 2;
            if (randomIndex < 0)
            {
                randomIndex = 7;
            }
        }
        prevTreeIndex = randomIndex;
        
        if (randomIndex < 8)
        {
            prevMultiObjects--;
        }
        else
        {
            prevMultiObjects = 2;
        }

        GameObject tree = null;
        switch (randomIndex)
        {
            case 0:
            case 1:
                tree = Instantiate(trees[0]);
                break;
            
            case 2:
            case 3:
                tree = Instantiate(trees[1]);
                break;
            
            case 4:
            case 5:
                tree = Instantiate(trees[2]);
                break;
            
            case 6:
            case 7:
                tree = Instantiate(trees[3]);
                break;
            
            case 8:
                tree = Instantiate(trees[4]);
                break;
            
            case 9:
                tree = Instantiate(trees[5]);
                break;
            
            case 10:
                tree = Instantiate(trees[6]);
                break;
        }
        
        if (tree != null)
        {
            tree.transform.parent = gameObjectsTransform;
            tree.transform.position = position;
            // Every child sprite gets the same order, taken from the root's y.
            foreach (Transform tt in tree.transform)
            {
                SpriteRenderer spriteRenderer = tt.GetComponent<SpriteRenderer>();
                spriteRenderer.sortingOrder = (int)(-position.y * 100);
            }
        }
    }
    
    private void AddHillOnPosition(Vector3 position, bool singleOnly)
    {
        // A special hill needs a ballIndex above 0, not singleOnly, an expired cooldown and a
        // 1-in-5 roll. It leaves prevHillIndex and prevMultiObjects unchanged.
        if (specialHillCooldown <= 0 && playerController.ballIndex > 0 && !singleOnly && Random.Range(0, 5) == 0)
        {
            AddSpecialHillOnPosition(position);
            specialHillCooldown = 5;
            return;
        }
        // Indexes 0–5 map in threes to hills[0] and hills[1], which are single. Indexes 6 and 7
        // map to hills[2] and hills[3], which are multi-part. The wrap target stays within the
        // allowed range.
        int randomIndex = Random.Range(0, singleOnly ? 6 : 8);
        if (prevHillIndex == randomIndex)
        {
            randomIndex -= 2;
            if (randomIndex < 0)
            {
                randomIndex = singleOnly ? 5 : 7;
            }
        }
        prevHillIndex = randomIndex;
        
        if (randomIndex < 6)
        {
            prevMultiObjects--;
        }
        else
        {
            prevMultiObjects = 2;
        }
        
        GameObject hill = null;
        switch (randomIndex)
        {
            case 0:
            case 1:
            case 2:
                hill = Instantiate(hills[0]);
                break;
            
            case 3:
            case 4:
            case 5:
                hill = Instantiate(hills[1]);
                break;
            
            case 6:
                hill = Instantiate(hills[2]);
                break;
            
            case 7:
                hill = Instantiate(hills[3]);
                break;
        }
        
        if (hill != null)
        {
            hill.transform.parent = gameObjectsTransform;
            hill.transform.position = position;
            foreach (Transform tt in hill.transform)
            {
                SpriteRenderer spriteRenderer = tt.GetComponent<SpriteRenderer>();
                spriteRenderer.sortingOrder = (int)(-position.y * 100);
            }
        }
    }

    private void AddSpecialHillOnPosition(Vector3 position)
    {
        // The prefabs come from the current ball's entry. An empty array places nothing, though
        // the caller still sets the 5 s cooldown.
        GameObject[] specialhills = BallsInfo.instance.balls[playerController.ballIndex].specialHills;
        if (specialhills.Length > 0)
        {
            GameObject hill = Instantiate(specialhills[Random.Range(0, specialhills.Length)]);
            hill.transform.parent = gameObjectsTransform;
            hill.transform.position = position;
            foreach (Transform tt in hill.transform)
            {
                SpriteRenderer spriteRenderer = tt.GetComponent<SpriteRenderer>();
                spriteRenderer.sortingOrder = (int)(-position.y * 100);
            }
        }
    }

    private void AddBear(Vector3 position)
    {
        SoundController.instance.PlayAudioClip(bearAppear);
        GameObject bear = Instantiate(bearPrefab);
        bear.transform.parent = gameObjectsTransform;
        bear.transform.position = position;
    }

    /// <summary>
    /// A negative timeOffset leaves the prefab's own value in place; Start in BearStepsController
    /// reads the value later.
    /// </summary>
    public void AddBearStepsOnPosition(Vector3 sPosition, bool flipped, float timeOffset = -1)
    {
        GameObject objectSteps = Instantiate(bearStepsPrefab);
        objectSteps.transform.parent = gameObjectsTransform;
        objectSteps.transform.position = sPosition;
        objectSteps.GetComponent<SpriteRenderer>().flipX = flipped;
        if (timeOffset >= 0)
        {
            objectSteps.GetComponent<BearStepsController>().timeOffset = timeOffset;
        }
    }

    private void AddSmallPool()
    {
        poolBig = false;
        poolWideTransit = true;

        // poolType chooses which side's forest gets the top and bottom pieces and the two skipped
        // rows, and also whether the pool is mirrored.
        bool poolType = randomTrueFalse;
        
        // poolObject has to be set before AddTexture and AddTilesLine run, because both go through
        // PointInsidePool.
        poolObject = Instantiate(pool_sm);
        poolObjectHeight = poolObject.GetComponent<ObjectController>().height;
        if (!poolType)
        {
            poolObject.transform.localScale = new Vector3(-1, 1, 1);
        }
        poolObject.transform.parent = gameObjectsTransform;
        poolObject.transform.position = new Vector3(0, tilesOffsetY + 0.32f, 0);
        // Scatters one texture every 0.5 units up the pool's height, on top of the one that each
        // row adds.
        for (float i = 1; i < poolObjectHeight; i += 0.5f)
        {
            AddTexture(i);
        }

        AddTilesLine(poolType ? 2 : 1, poolType ? 1 : 2);
        AddTilesLine(poolType ? 0 : 1, poolType ? 1 : 0);
        AddTilesLine(poolType ? 0 : 1, poolType ? 1 : 0);
        AddTilesLine(poolType ? 3 : 1, poolType ? 1 : 3);
        
        // Delays the next bear in proportion to the pool's size. For example, a height of 5 adds
        // 0.3 × 7.56 ≈ 2.27 s.
        bearCooldownValue += MIN_OBJECTS_COOLDOWN * (poolObjectHeight + 2.56f);
    }

    private void AddBigPool()
    {
        poolBig = true;
        // Two pools in three are wide-transit and come from pools_big_2.
        poolWideTransit = Random.Range(0, 3) != 0;
        int randomIndex = poolWideTransit ? Random.Range(0, pools_big_2.Length) : Random.Range(0, pools_big_1.Length);
        poolObject = Instantiate(poolWideTransit ? pools_big_2[randomIndex] : pools_big_1[randomIndex]);
        poolObjectHeight = poolObject.GetComponent<ObjectController>().height;
        if (!randomTrueFalse)
        {
            poolObject.transform.localScale = new Vector3(-1, 1, 1);
        }
        poolObject.transform.parent = gameObjectsTransform;
        poolObject.transform.position = new Vector3(0, tilesOffsetY, 0);
        
        for (float i = 1; i < poolObjectHeight; i += 0.5f)
        {
            AddTexture(i);
        }
        // Top edge pieces go on both sides; the bottom edge row is placed after the jump.
        AddTilesLine(2, 2);
        // Jumps the row cursor past the pool; together with the AddTilesLine increments the gap
        // between the top and bottom edge rows equals the pool height.
        tilesOffsetY += poolObjectHeight - 1.28f;
        AddTilesLine(3, 3);
        
        bearCooldownValue += MIN_OBJECTS_COOLDOWN * (poolObjectHeight + 2.56f);
    }

    /// <summary>
    /// Destroys the broken-ball marker when no collider on layer mask 16 lies under its position.
    /// </summary>
    void UpdateBrokenBall()
    {
        if (brokenBall != null)
        {
            Vector2 pos = new Vector2(brokenBall.transform.position.x, brokenBall.transform.position.y);
            RaycastHit2D hit = Physics2D.Raycast(pos, Vector2.zero, 0f, 16);
            if (hit.collider == null)
            {
                Destroy(brokenBall);
            }
        }
    }

    private void AddTilesLine(int lIndex = 1, int rIndex = 1) //0:ignore, 1:medium, 2:top, 3:bottom
    {
        // The left side takes a centre piece at -4.48 and an edge piece at -3.2; the right side
        // mirrors this with the opposite edge prefabs.
        if (lIndex > 0)
        {
            GameObject backTexture = null;
            GameObject blackTexture = null;
            switch (lIndex)
            {
                case 1:
                    // Two separate reads of randomTrueFalse pick the centre and edge variants
                    // independently.
                    backTexture = Instantiate(randomTrueFalse ? forest_m_c_0 : forest_m_c_1);
                    blackTexture = Instantiate(randomTrueFalse ? forest_m_r_0 : forest_m_r_1);
                    break;
                
                case 2:
                    backTexture = Instantiate(forest_t_c);
                    blackTexture = Instantiate(forest_t_r);
                    break;
                
                case 3:
                    backTexture = Instantiate(forest_b_c);
                    blackTexture = Instantiate(forest_b_r);
                    break;
            }

            if (backTexture != null)
            {
                backTexture.transform.parent = gameObjectsTransform;
                backTexture.transform.localPosition = new Vector3(-4.48f, tilesOffsetY, 0);
            }
            if (blackTexture != null)
            {
                blackTexture.transform.parent = gameObjectsTransform;
                blackTexture.transform.localPosition = new Vector3(-3.2f, tilesOffsetY, 0);
            }
        }

        if (rIndex > 0)
        {
            GameObject backTexture = null;
            GameObject blackTexture = null;
            switch (rIndex)
            {
                case 1:
                    backTexture = Instantiate(randomTrueFalse ? forest_m_c_0 : forest_m_c_1);
                    blackTexture = Instantiate(randomTrueFalse ? forest_m_l_0 : forest_m_l_1);
                    break;
                
                case 2:
                    backTexture = Instantiate(forest_t_c);
                    blackTexture = Instantiate(forest_t_l);
                    break;
                
                case 3:
                    backTexture = Instantiate(forest_b_c);
                    blackTexture = Instantiate(forest_b_l);
                    break;
            }
            
            if (backTexture != null)
            {
                backTexture.transform.parent = gameObjectsTransform;
                backTexture.transform.localPosition = new Vector3(4.48f, tilesOffsetY, 0);
            }
            if (blackTexture != null)
            {
                blackTexture.transform.parent = gameObjectsTransform;
                blackTexture.transform.localPosition = new Vector3(3.2f, tilesOffsetY, 0);
            }   
        }
        
        AddTexture();
        tilesOffsetY += 1.28f;
    }

    /// <summary>
    /// Scatters one decoration near the row. Inside the pool band it spreads over ±4 in x instead
    /// of ±2, with ±0.6 jitter in y. A pool texture is used when the point or 0.3 units to either
    /// side touches the pool collider.
    /// </summary>
    private void AddTexture(float offsetY = 0)
    {
        float yy = tilesOffsetY + offsetY;
        bool insidePool = PointInsidePool(Vector3.up * yy);
        float max_x = insidePool ? 4 : 2;

        Vector3 position = new Vector3(Random.Range(-max_x, max_x), yy + Random.Range(-0.6f, 0.6f), 0);
        

        GameObject newTexture = (insidePool && PointInsidePoolCollider(position, 0.3f)) ? Instantiate(textures_pool[Random.Range(0, textures_pool.Length)]) : Instantiate(textures[Random.Range(0, textures.Length)]);
        
        newTexture.transform.parent = gameObjectsTransform;
        newTexture.transform.localPosition = position;
    }
}
