/*
 * Runs the player character in a tower-climbing game. Update reads ground contact and input, and
 * FixedUpdate moves the rigidbody one block at a time, climbs stairs, flies the rocket and
 * advances a rising calamity timer. The private _currentAction value is the state both loops
 * share: handleInput sets it only while the player is grounded and idle, and landing, step
 * completion and climb completion put it back to None. Triggers and collisions go through Hit,
 * which spends lives, puts the player back on a floor or calls Die. Score comes from floor index
 * and block index, scaled by the score booster.
 */
using UnityEngine;
using UnityEngine.EventSystems;

public class PlayerControl : MonoBehaviour
{
    /// <summary>
    /// Largest height difference a sideways step will snap over; see the petY check in FixedUpdate.
    /// </summary>
    const float JumpOnFloorHeight = 0.8f;
    
    const int DefaultLives = 1;

    /// <summary>
    /// Floor the player currently belongs to. Bounds, target x, score and stairs checks all read
    /// it, so it must be set before the first Update runs.
    /// </summary>
    Floor _floor;

    /// <summary>
    /// Read only in Hit: while this is set, a hit on the last life does not decrement lives, so Hit
    /// cannot kill the player.
    /// </summary>
    public bool isImmortal;

    /// <summary>
    /// Grows by 0.38 per second in FixedUpdate unless falling, so it reaches the 4.5 limit after
    /// about 11.8 seconds on one floor; reaching a new floor resets it.
    /// </summary>
    public float calamityOffset;

    #region public variables
    public float moveSpeed = 20f;
    public float climbSpeed = 12f;
    public float rocketSpeed = 20f;
    /// <summary>
    /// Read from player data at each access; ActivateRocket uses it as the delay before
    /// DeactivateRocket.
    /// </summary>
    public float rocketTime { get { return Engine.inst.playerDataManager.rocketBooster.boosterValue; } }
    public float jumpImpulse = 11f;

    private int _currentSkinIndex;
    public int currentSkinIndex { get { return _currentSkinIndex; } }
    public Tower tower;

    public SkinInfo[] skinsInfo;

    public GameObject currentSkin;

    /// <summary>
    /// With 39 and 20, the theme rotates on first reaching floors 39, 59, 79 and so on; see
    /// OnMoveToNextFloor.
    /// </summary>
    public int minRotateThemeFloorIndex = 39;
    public int rotateThemeDeltaFloors = 20;

    public bool calamityEnabled = true;
    public bool tutorialEnabled;

    /// <summary>
    /// Start adds the purchased extra lives to this value.
    /// </summary>
    public int lives = DefaultLives;
    #endregion

    #region internal variables
    private int _coins;
    public int coins { get { return _coins; } }

    /// <summary>
    /// Highest unboosted score position reached. UpdateScore only adds points above it, so stepping
    /// back and forth never pays twice.
    /// </summary>
    private int _nakedScore;
    private int _score;
    public int score { get { return _score; } }

    bool _dead;
    public bool IsDead { get { return _dead; } }

    /// <summary>
    /// Highest floor index reached, so a theme rotation fires at most once per floor.
    /// </summary>
    int _lastFloorIndex;
    /// <summary>
    /// Block index on the current floor, kept in 0..blocksCount-1. The target x is LeftPos + index
    /// * blockSize.
    /// </summary>
    int _currentIndex;
    public int currentBlockIndex { get { return _currentIndex; } }

    public Collider middleCollider;
    public Collider bottomCollider;
    public GameObject shadow;
    public GameObject shieldObject;

    public Floor currentFloor { get { return _floor; } }

    CoinsPowerup _coinsPowerup;
    Shield _shield;
    public Shield shield { get { return _shield; } }
    float _currentMoveSpeed;
    Transform _pivot;
    public Transform pivot { get { return _pivot; } }
    Rigidbody _body;
    PlayerTweenAnimator _tweenAnimator;
    /// <summary>
    /// 1 or -1 for sideways facing, 0 for facing the camera; setFacingDirection maps it to a pivot
    /// angle.
    /// </summary>
    int _facingDirection = 1;

    #endregion

    #region audio
    [SerializeField] private AudioSource stepSound;
    [SerializeField] private AudioSource pickCoinPowerupSound, pickLifePowerupSound, pickPowerupSound;
    [SerializeField] private AudioSource deathFlatSound, deathBreakSound, deathFallsSound;
    [SerializeField] private AudioSource rocketSound, rocketEndSound;
    [SerializeField] private AudioSource jumpSound;
    [SerializeField] private AudioSource climbSound;
    [SerializeField] private AudioSource hitSound;
    [SerializeField] private AudioSource appearingSound;
    #endregion

    public GameObject cameraToShake;
    public UIController uiController;
    public GameObject puff;
    public GameObject onFire;
    public GameObject rocketThruster;

    Invincibility _invincibility;
    public Invincibility invincibility { get { return _invincibility; } }

    Speeder _speeder;
    public Speeder speeder { get { return _speeder; } }

    HitController _hitController;

    ScoreBoosterPowerup _scoreBooster;
    public ScoreBoosterPowerup scoreBooster { get { return _scoreBooster; } }

    TutorialController _tutorialController;
    public TutorialController tutorialController { get { return _tutorialController; } }

    #region state vars
    bool _onGround;
    /// <summary>
    /// Buffered gesture. Update fills it only while it is None, so a gesture made in mid-air waits
    /// until handleInput consumes it on the ground.
    /// </summary>
    MoveDirection _moveDirection = MoveDirection.None;
    PlayerAction _currentAction = PlayerAction.None;
    /// <summary>
    /// Lets OnCollisionEnter treat the frames right after a jump landing like a jump.
    /// </summary>
    PlayerAction _lastAction = PlayerAction.None;
    public bool _onStairs;

    public bool IsRocketActive { get { return PlayerAction.Rocket == _currentAction; }}
    public bool IsFalling { get { return PlayerAction.Falling == _currentAction; }}

    /// <summary>
    /// Player height above the floor at Start; FixedUpdate uses it as the resting height relative
    /// to the current floor.
    /// </summary>
    float defaultGroundY;
    #endregion

    /// <summary>
    /// Tags TreasureChestCaught chooses from at random; each must match a branch in powerupCaught.
    /// </summary>
    string[] _treasureChestPowerups = new string[] { "ShieldPowerup","BootsPowerup","RocketPowerup", "ScoreBoostPowerup"};

    #region main callbacks
    void Awake()
    {
        _body = GetComponent<Rigidbody>();
        // Transform.Find returns null for a missing child, so the Pivot/MoveContainer/Container
        // hierarchy must exist or the following lines fail.
        _pivot = transform.Find("Pivot").Find("MoveContainer").Find("Container");
        _shield = shieldObject.GetComponent<Shield>();
        _coinsPowerup = GetComponent<CoinsPowerup>();
        _invincibility = GetComponent<Invincibility>();
        _speeder = GetComponent<Speeder>();
        _hitController = GetComponent<HitController>();
        _scoreBooster = GetComponent<ScoreBoosterPowerup>();
        _tweenAnimator = GetComponent<PlayerTweenAnimator>();
        _tutorialController = GameObject.Find("Tutorial").GetComponent<TutorialController>();
        TTTUtils.SetLayerRecursively(_pivot.gameObject, LayerMask.NameToLayer("TopCamera"));
        // The model stays hidden while the appearing sound plays, until TeleportCharacter shows it
        // 0.45 seconds later.
        _pivot.gameObject.SetActive(false);
        appearingSound.Play();
        // Invoke takes the method by name, so renaming TeleportCharacter breaks this call
        // silently.
        Invoke("TeleportCharacter", 0.45f);

        
        // Tutorial state must be loaded before TutorialHasBeenShown is asked.
        _tutorialController.Deserialize();
        tutorialEnabled = !_tutorialController.TutorialHasBeenShown();
    }

    void Start()
    {
        UpdateUI();
        // Recorded before any movement, so it is the spawn height that FixedUpdate treats as
        // standing height.
        defaultGroundY = transform.position.y;
        // Lives change after the first UpdateUI, which is why UpdateUI runs again below.
        lives += Engine.inst.playerDataManager.currentAdditionalLives;

        foreach (SkinInfo si in skinsInfo)
        {
            // A skin counts as bought when it is free or its bought_skin_ flag in PlayerPrefs is
            // non-zero.
            si.bought = si.cost == 0 || 0 != PlayerPrefs.GetInt("bought_skin_" + si.name);
        }
        string current_skin_name = PlayerPrefs.GetString("current_skin");
        int current_skin_index = GetSkinIndexByName(current_skin_name);
        // When the stored skin name matches no skin, a random cheapest skin is chosen and granted
        // instead.
        if (current_skin_index < 0)
            current_skin_index = GetSkinIndexWithMinCost();
        SetSkin(current_skin_index);
        
        UpdateUI();

        // Per its own comment, this call is what makes the skin renderer usable after activation,
        // not a gameplay effect.
        _invincibility.ActivateStealthInvisibility(); // hard way to make renderer part of model correctly avaliable after activating
    }

    void TeleportCharacter()
    {
        _pivot.gameObject.SetActive(true);

        // tapToGoShown is static, so the tap hint is scheduled only while it is still false.
        if (!TutorialController.tapToGoShown)
            Invoke("ShowTappingTutorial", 1f);
    }

    void ShowTappingTutorial()
    {
        _tutorialController.ShowTappingIfNecessary();
    }

    /// <summary>
    /// Linear search in array order; the first matching name wins, and -1 means no match.
    /// </summary>
    int GetSkinIndexByName(string skin_name)
    {
        int index = -1;
        int counter = 0;
        foreach (SkinInfo si in skinsInfo)
        {
            if(si.name == skin_name)
            {
                index = counter;
                break;
            }
            counter++;
        }
        return index;
    }

    /// <summary>
    /// First pass finds the lowest cost and how many skins share it; the second pass picks the
    /// randIndex-th of those. Costs [100, 0, 0, 50] give minCost 0 and count 2, so randIndex is 0
    /// or 1 and the result is index 1 or 2. The array must hold at least one skin.
    /// </summary>
    int GetSkinIndexWithMinCost()
    {
        int minCost = skinsInfo[0].cost;
        int afterLoopIndex = 0;

        /*find min*/
        foreach (SkinInfo si in skinsInfo)
        {
            if (si.cost < minCost)
            {
                minCost = si.cost;
                // A new lower cost restarts the count at 1, counting this skin.
                afterLoopIndex = 1;
            }
            else if(si.cost == minCost)
            {
                afterLoopIndex++;
            }
        }

        int result = 0;

        int tempCounter = 0;
        int indexCounter = 0;

        // The integer Random.Range excludes its upper bound, so randIndex is within 0..count-1.
        int randIndex = UnityEngine.Random.Range(0, afterLoopIndex);

        /*get index by random item with min cost*/
        foreach (SkinInfo si in skinsInfo)
        {
            if(si.cost == minCost)
            {
                if(randIndex == indexCounter)
                {
                    result = tempCounter;

                    si.bought = true;
                    // The chosen free skin is persisted as bought, so the next Start finds it
                    // through its saved flag.
                    PlayerPrefs.SetInt("bought_skin_" + si.name, 1);//buy free skin...

                    break;
                }
                indexCounter++;
            }
            tempCounter++;
        }

        return result;
    }

    public void SetSkin(int id)
    {
        // An out-of-range id falls back to skin 0 instead of throwing.
        if (id < 0 || id >= skinsInfo.Length)
            id = 0;

        _currentSkinIndex = id;
        SkinInfo si = skinsInfo[id];
        GameObject prefab = si.prefab;
        // The new skin is built before the old one is released, so currentSkin always refers to a
        // live object when the invincibility renderer is updated.
        GameObject skin = ObjectPool.Create(prefab);
        skin.transform.SetParent(_pivot);
        // The prefab's own transform values are applied as local values under the pivot.
        skin.transform.localPosition = prefab.transform.position;
        skin.transform.localRotation = prefab.transform.rotation;
        skin.transform.localScale = prefab.transform.localScale;
        ObjectPool.Destroy(currentSkin);
        currentSkin = skin;
        // Keeps invincibility flashing pointed at the new model's renderer.
        _invincibility.UpdateRenderer(currentSkin.GetComponent<Renderer>());

        PlayerPrefs.SetString("current_skin", si.name);
    }

    public void SetCurrentFloor(Floor floor)
    {
        _floor = floor;
    }

    void Update()
    {
        if (IsDead)
        {
            // After death the body keeps falling. Once it drops more than 2 units below the bottom
            // of the orthographic view, for example 7 units below the camera when orthographicSize
            // is 5, the rigidbody is removed.
            var autoCam = Camera.main.GetComponentInParent<UnityStandardAssets.Cameras.AutoCam>();
            if (null != _body)
                if (transform.position.y - autoCam.transform.position.y <= -Camera.main.orthographicSize - 2)
                {
                    Destroy(_body);
                }

            return;
        }
        if (IsRocketActive)
        {
            // Rocket flight is handled entirely in FixedUpdate.
            return;
        }

        // Time.timeScale 0 means paused, so no input or landing is handled.
        if (Time.timeScale == 0)
            return;
        
        if (_currentAction == PlayerAction.Falling)
        {
            // A fall counts as finished once the body is 2 units below the floor: it costs a hit
            // and colliders come back. If that hit killed, the colliders are destroyed instead.
            if (_floor.transform.position.y - _body.position.y >= 2f)
            {
                Hit();
                StopFalling();

                if (_dead)
                {
                    DestroyColliders();
                    return;
                }
            }
        }
        // Leaving the floor's horizontal span starts a fall; see IsOutOfFloorBounds.
        if (IsOutOfFloorBounds())
        {
            StartFalling();
            return;
        }

        if (_moveDirection == MoveDirection.None)
        {
            _moveDirection = GetMoveDirection();
        }

        Vector3 currentColliderPos = bottomCollider.transform.position;
        // Ground probe from the bottom sphere's center down to 0.1 below its surface, against the
        // Ground layer only and ignoring triggers. The cast requires bottomCollider to be a
        // SphereCollider.
        Vector3 moveDir =
            bottomCollider.transform.position +
            new Vector3(0, -1f * ((SphereCollider)bottomCollider).radius - 0.1f, 0f);
        _onGround = Physics.Linecast(currentColliderPos,
                                        moveDir, 1 << LayerMask.NameToLayer("Ground"), QueryTriggerInteraction.Ignore);

        if (_onGround)
        {
            if (!shadow.activeSelf)
            {
                shadow.SetActive(true);
            }

            // Landing from a jump clears the action and the bounce velocity before the landing
            // tween and step sound.
            if (_currentAction == PlayerAction.Jump)
            {
                _lastAction = _currentAction;
                _currentAction = PlayerAction.None;
                _body.velocity = Vector3.zero;

                _tweenAnimator.TweenLanding();

                stepSound.Play();
            }

            // Input is acted on only while grounded and idle, so moves never overlap.
            if (_currentAction == PlayerAction.None)
            {
                handleInput();
            }
        }
        else if (shadow.activeSelf)
        {
            shadow.SetActive(false);
        }
    }

    /// <summary>
    /// LeftPos and RightPos are block centers, so the span is widened by half a block. LeftPos 0,
    /// RightPos 10 and blockSize 2 allow x from -1 to 11.
    /// </summary>
    bool IsOutOfFloorBounds()
    {
        var pos = transform.position;
        float left = _floor.LeftPos - _floor.blockSize / 2.0f;
        float right = _floor.RightPos + _floor.blockSize / 2.0f;

        return pos.x < left || pos.x > right;
    }

    void FixedUpdate()
    {
        #region move block
        if (IsDead)
        {
            return;
        }

        // The kinematic body rises rocketSpeed units per second, for example 0.4 per step at 20
        // and a 0.02 fixed step. UpdateFloorByY moves _floor past every floor passed.
        if (IsRocketActive)
        {
            var pos = _body.position;
            pos.y += rocketSpeed * Time.fixedDeltaTime;
            UpdateFloorByY(pos.y);
            _body.MovePosition(pos);

            return;
        }

        if (_currentAction != PlayerAction.Falling && calamityEnabled)
            calamityOffset += 0.38f * Time.fixedDeltaTime;
        // When the limit is reached with more than one life, Hit costs a life and the timer
        // restarts. On the last life the bottom floors collapse and the run ends.
        if (calamityOffset >= 4.5f)
        {
            if (lives > 1)
            {
                Hit();
                calamityOffset = 0;
                UpdateUI();
            }
            else
            {
                tower.FallBottomFloorsAndCurrent();
                FallDown();
                return;
            }
        }

        //move player downward if he left the floor from side and safely returned
        if (_currentAction != PlayerAction.Climb)
        {
            // While not climbing, being half a unit or more below the floor's y means the player
            // has dropped off it.
            if (_floor.transform.position.y - _body.position.y >= 0.5f)
            {
                StartFalling();
                return;
            }
        }

        // Climbing moves a kinematic body (set in handleInput) straight up. On reaching the next
        // floor's y it snaps there, joins that floor, turns physics back on and refreshes facing
        // and stairs state.
        if (_currentAction == PlayerAction.Climb)
        {
            Vector3 pos = _body.position;

            pos.y += climbSpeed * _speeder.currentQ * Time.fixedDeltaTime;
            float floorY = _floor.next.transform.position.y;
            if (pos.y >= floorY)
            {
                _lastAction = _currentAction;
                _currentAction = PlayerAction.None;

                pos.y = floorY;
                MoveOnNextFloor();
                calamityOffset = 0;
                _body.isKinematic = false;
                updateFacingDirection();
                UpdateOnStairsByCurrentIndex();
            }
            else
            {
                setFacingDirection(0); // стоим лицом к нам
            }
            _body.MovePosition(pos);
            _body.velocity = Vector3.zero;
        }
        else if (_currentAction == PlayerAction.MoveRight || _currentAction == PlayerAction.MoveLeft)
        {
            // _currentIndex was already stepped in handleInput, so the target is the new block's
            // center.
            var moveSign = _currentAction == PlayerAction.MoveRight ? 1 : -1;

            Vector3 pos = _body.position;

            pos.x += _currentMoveSpeed * _speeder.currentQ * Time.fixedDeltaTime * moveSign;
            float target = _floor.LeftPos + _currentIndex * _floor.blockSize;

            setFacingDirection(moveSign);

            Vector3 floorPos = _floor.transform.position;
            Vector3 playerPos = transform.position;
            // petY is the height above the floor. Below standing height but within 0.8 of it, the
            // player is lifted to standing height. Any deeper, the move action is dropped,
            // although this step's x change still applies.
            var petY = playerPos.y - floorPos.y;
            if (petY < defaultGroundY)
            {
                if (Mathf.Abs(petY) < JumpOnFloorHeight)
                {
                    pos.y = floorPos.y + defaultGroundY;
                }
                else
                {
                    _lastAction = _currentAction;
                    _currentAction = PlayerAction.None;
                }
            }

            // Overshooting the target clamps to it, so one step lands exactly on a block center
            // whatever the speed.
            if ((moveSign > 0 && pos.x >= target) || (moveSign < 0 && pos.x <= target))
            {
                pos.x = target;
                _lastAction = _currentAction;
                _currentAction = PlayerAction.None;

                if (_hitController.hitActive)
                {
                    // Turning the puff off and on again restarts it, so it replays on every
                    // completed hit step.
                    puff.SetActive(false);
                    puff.SetActive(true);
                }
                //turn off facing after stairs
                if (_onStairs)
                    setFacingDirection(0);
                
                // Completing a step starts the timer of a TimeBlock under the player and may raise
                // the score.
                NotifyCurrentFloorBlock();
                UpdateScore();
            }
            _body.MovePosition(pos);
            _body.velocity = Vector3.zero;
        }
        #endregion
    }

    /// <summary>
    /// Advances floors while y is within 0.4 of the next floor. With y 10.7 and next floors at 11
    /// and 14, it advances once (10.7 &gt;= 10.6) and stops (10.7 &lt; 13.6). Each floor passed
    /// needs a non-null next.
    /// </summary>
    void UpdateFloorByY(float y)
    {
        float nextFloorY = _floor.next.transform.position.y; 
        while (y >= nextFloorY - 0.4f)
        {
            MoveOnNextFloor();
            nextFloorY = _floor.next.transform.position.y;
        }
    }

    /// <summary>
    /// Finds the block under the player by index and starts its TimeBlock if it has one. With the
    /// flag set, lifeTime first drops by twice fallingDelay, for example from 3 to 2 with a delay
    /// of 0.5.
    /// </summary>
    void NotifyCurrentFloorBlock(bool tripleTimeBlockLifetime = false)
    {
        GameObject currentFloorBlock = GetFloorBlockByIndex(_currentIndex);
        if (currentFloorBlock)
        {
            TimeBlock timeBlock = currentFloorBlock.GetComponent<TimeBlock>();
            if (timeBlock)
            {
                if (tripleTimeBlockLifetime)
                {
                    timeBlock.lifeTime -= (timeBlock.fallingDelay * 2);
                }
                timeBlock.Activate();
            }
        }
    }
    #endregion

    #region drive actions
    /// <summary>
    /// Reacts to press events only. handleInput uses the result just to play the JumpReady pose;
    /// the real action is chosen on release in GetMoveDirection.
    /// </summary>
    PlayerAction GetKeyDownJumpDirection()
    {
        PlayerAction action = PlayerAction.None;
        if (Input.GetButtonDown("Horizontal") && Input.GetAxis("Horizontal") != 0)
        {
            action = Input.GetAxis("Horizontal") < 0 ? PlayerAction.MoveLeft : PlayerAction.MoveRight;
            
            // Holding Fire2 while pressing a horizontal key arms the hit controller.
            if (Input.GetButton("Fire2"))
                _hitController.Activate();
        }
        else if (Input.GetButtonDown("Jump"))
        {
            action = PlayerAction.Jump;
        }
        else if ((Input.touchCount > 0 && Input.GetTouch(0).phase == TouchPhase.Began) || Input.GetMouseButtonDown(0))
        {
            if (!EventSystem.current.IsPointerOverGameObject())
            {
                if (_onStairs)
                {
                    action = PlayerAction.Jump;
                }
                else
                {
                    // On odd floors a tap means left and on even floors right;
                    // GetPlayerActionByMoveDirection uses the same parity for Forward.
                    action = _floor.index % 2 != 0 ? PlayerAction.MoveLeft : PlayerAction.MoveRight;
                }
            }
        }

        return action;
    }

    /// <summary>
    /// Swipes are checked first, and sideways swipes arm the hit controller. Without a swipe,
    /// release events decide: horizontal key, Jump key, then a touch or mouse release, which means
    /// Forward.
    /// </summary>
    MoveDirection GetMoveDirection()
    {
        MoveDirection direction = MoveDirection.None;

        switch (SwipeManager.SwipeDirection)
        {
            case Swipe.Up:
                direction = MoveDirection.Up;
                break;
            case Swipe.Left:
                direction = MoveDirection.Left;
                _hitController.Activate();
                break;
            case Swipe.Right:
                direction = MoveDirection.Right;
                _hitController.Activate();
                break;
        }

        if (direction == MoveDirection.None)
        {
            bool touching = false;
            // Detects a touch that ended this frame.
            foreach (var t in Input.touches)
            {
                if (t.phase == TouchPhase.Ended)
                {
                    touching = true;
                    break;
                }
            }


            if (Input.GetButtonUp("Horizontal") && Input.GetAxis("Horizontal") != 0)
            {
                direction = Input.GetAxis("Horizontal") < 0 ? MoveDirection.Left : MoveDirection.Right;
            }
            else if (Input.GetButtonUp("Jump"))
            {
                direction = MoveDirection.Up;
            }
            else if ((Input.touchCount > 0 && touching) ||
                     Input.GetMouseButtonUp(0) && !EventSystem.current.IsPointerOverGameObject())
            {
                direction = MoveDirection.Forward;
            }
        }

        return direction;
    }

    /// <summary>
    /// Turns a buffered direction into an action. On stairs, Up and Forward climb. Elsewhere
    /// Forward becomes left or right by floor parity, and a step is refused at an end block unless
    /// the player is still short of that end position.
    /// </summary>
    PlayerAction GetPlayerActionByMoveDirection(MoveDirection move_direction)
    {
        var action = PlayerAction.None;

        if (move_direction != MoveDirection.None)
        {
            if (_onStairs && (move_direction == MoveDirection.Up || move_direction == MoveDirection.Forward))
            {
                action = PlayerAction.Climb;
                climbSound.Play();
            }
            else
            {
                if (move_direction == MoveDirection.Forward)
                {
                    move_direction = _floor.index % 2 != 0 ? MoveDirection.Left : MoveDirection.Right;
                }

                var pos = transform.position;

                if (move_direction == MoveDirection.Right)
                {
                    // The position test allows a step from the last block while x is still left of
                    // RightPos; handleInput then clamps the index back into range.
                    if (_currentIndex < _floor.blocksCount - 1 || pos.x < _floor.RightPos)
                    {
                        action = PlayerAction.MoveRight;
                    }
                    else
                    {
                        //Animation: unable to jump
                        _tweenAnimator.TweenToNormal();
                    }
                }
                else if (move_direction == MoveDirection.Left)
                {
                    if (_currentIndex > 0 || pos.x > _floor.LeftPos)
                    {
                        action = PlayerAction.MoveLeft;
                    }
                    else
                    {
                        //Animation: unable to jump
                        _tweenAnimator.TweenToNormal();
                    }
                }
                else if (move_direction == MoveDirection.Up)
                {
                    action = PlayerAction.Jump;
                }
            }
        }

        return action;
    }


    void handleInput()
    {
        //////////////
        //go to jump//
        //////////////
        _currentAction = GetPlayerActionByMoveDirection(_moveDirection);
        // The buffer is consumed even when no action results, so a refused gesture is dropped, not
        // retried.
        _moveDirection = MoveDirection.None;

        if (_currentAction == PlayerAction.Climb)
        {
            // A kinematic body keeps gravity from fighting the MovePosition climb in FixedUpdate.
            _body.isKinematic = true;

            _tweenAnimator.TweenToNormal();
        }
        else if (_currentAction == PlayerAction.Jump)
        {
            jumpSound.Play();
            // Jump height scales with the speeder's jump factor.
            _body.AddForce(new Vector3(0, jumpImpulse * _speeder.currentJumpQ, 0), ForceMode.Impulse);

            _tweenAnimator.TweenToNormal();
        }
        else if (_currentAction != PlayerAction.None)
        {
            _tweenAnimator.TweenToNormal();

            var direction = _currentAction == PlayerAction.MoveRight ? 1 : -1;
            _currentIndex += direction;

            // Keeps the stepped index within the floor's blocks.
            CheckCurrentIndexOutOfBounds();

            _currentMoveSpeed = moveSpeed;
            float deltaY = 0.5f;
            if (_hitController.hitActive)
            {
                deltaY = 0.7f;
                hitSound.Play();
            }
            else
            {
                stepSound.Play();
            }

            // Time to cross one block; the hop goes up deltaY for half of it and back down for the
            // other half. blockSize 2, moveSpeed 20 and factor 1 give 0.1 s, that is 0.05 up and
            // 0.05 down.
            float moveTime = (_floor.blockSize / (_currentMoveSpeed * _speeder.currentQ));

            LeanTween.moveLocalY(gameObject, _body.position.y + deltaY, moveTime / 2.0f).setLoopPingPong(1)
                .setOnComplete(_tweenAnimator.TweenLanding);
        }
        else
        {
            PlayerAction action = GetKeyDownJumpDirection();

            if (action != PlayerAction.None)
            {
                // The ready pose is skipped when the press points into the wall at either end
                // block.
                if ((_currentIndex != 0 || action != PlayerAction.MoveLeft) && (_currentIndex != _floor.blocksCount - 1 || action != PlayerAction.MoveRight))
                    _tweenAnimator.JumpReady();
            }
        }
    }
    
    /// <summary>
    /// During flight the body is kinematic and both colliders are off, so nothing can hit the
    /// player. DeactivateRocket runs after rocketTime.
    /// </summary>
    void ActivateRocket()
    {
        _currentAction = PlayerAction.Rocket;
        shadow.SetActive(false);
        rocketThruster.SetActive(true);
        rocketSound.Play();
        _body.isKinematic = true;
        middleCollider.enabled = false;
        bottomCollider.enabled = false;

        LeanTween.delayedCall(rocketTime, DeactivateRocket);
    }

    void DeactivateRocket()
    {
        // Returns early unless the rocket is active, so the delayed call and DeactivatePowerups do
        // nothing when no rocket is flying.
        if (_currentAction != PlayerAction.Rocket)
            return;

        _lastAction = _currentAction;
        _currentAction = PlayerAction.None;

        middleCollider.enabled = true;
        bottomCollider.enabled = true;
        shadow.SetActive(true);
        rocketThruster.SetActive(false);
        rocketSound.Stop();
        rocketEndSound.Play();
        _body.isKinematic = false;

        // Colliders are re-enabled first, then the player is snapped onto any floor it overlaps
        // before floors are caught up by height.
        CheckBeingStuckInFloor();

        calamityOffset = 0;
        UpdateFloorByY(transform.position.y);
        updateFacingDirection();
        UpdateOnStairsByCurrentIndex();
        _invincibility.ActivateStealthInvisibility();

        EffectFactory.CreateRocketAftershockEffect(transform.position);

        // The block landed on after a rocket starts with a shorter timer; see
        // NotifyCurrentFloorBlock.
        NotifyCurrentFloorBlock(true);
    }

    void UpdateOnStairsByCurrentIndex()
    {
        // && binds before ||: the player is on stairs when at the last block with stairs on the
        // right, or at block 0 with stairs on the left.
        _onStairs = _currentIndex == _floor.blocksCount - 1 && _floor.StairsAtTheRight() 
            || _currentIndex == 0 && !_floor.StairsAtTheRight();
    }

    /// <summary>
    /// Walks floors from the top down and moves onto the first floor whose y lies between the
    /// bottom of the sphere collider and the middle collider's y plus its box height.
    /// </summary>
    void CheckBeingStuckInFloor()
    {
        var topLineY = middleCollider.transform.position.y + (middleCollider as BoxCollider).size.y;
        var bottomLineY = bottomCollider.transform.position.y - (bottomCollider as SphereCollider).radius;

        for (var checkedFloor = tower.topFloor; checkedFloor; checkedFloor = checkedFloor.previous)
        {
            if (checkedFloor.transform.position.y >= bottomLineY)
            {
                if (checkedFloor.transform.position.y < topLineY)
                {
                    MoveToFloor(checkedFloor);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// Snaps to the current block index on the given floor and clears motion. _lastAction keeps its
    /// older value when the action was already None.
    /// </summary>
    void MoveToFloor(Floor floor)
    {
        if (_currentAction != PlayerAction.None)
            _lastAction = _currentAction;
        _currentAction = PlayerAction.None;
        _body.velocity = Vector3.zero;
        var pos = _body.position;
        // Assumes _currentIndex is valid on the new floor; indexes are not re-clamped here.
        pos.x = floor.LeftPos + _currentIndex * floor.blockSize;
        pos.y = floor.transform.position.y;
        _floor = floor;

        transform.position = pos;
        updateFacingDirection();

        UpdateScore();
        OnMoveToNextFloor();
    }

    void OnMoveToNextFloor()
    {
        // Only a floor higher than any reached before can rotate the theme. For floor 59: 59 >= 39
        // and (59 - 39) % 20 == 0, so it rotates; floor 45 gives 6 % 20, so it does not.
        if (_floor.index > _lastFloorIndex)
        {
            _lastFloorIndex = _floor.index;
            if (_floor.index >= minRotateThemeFloorIndex && (_floor.index - minRotateThemeFloorIndex) % rotateThemeDeltaFloors == 0)
            {
                tower.RotateTheme();
            }
        }
    }

    /// <summary>
    /// Returns to a chosen block on the same floor, reusing MoveToFloor's snapping and score
    /// update.
    /// </summary>
    void ReturnToNearFloor(int blockIndex)
    {
        _currentIndex = blockIndex;
        MoveToFloor(_floor);
    }

    /// <summary>
    /// Matches on FloorBlock.index, not child order; null means no block exists there, that is a
    /// gap.
    /// </summary>
    GameObject GetFloorBlockByIndex(int index)
    {
        FloorBlock[] blocks = _floor.GetComponentsInChildren<FloorBlock>();
        foreach (var b in blocks)
        {
            if (index == b.index)
            {
                return b.gameObject;
            }
        }
        return null;
    }
    #endregion

    /// <summary>
    /// At a stairs end block the player faces the camera; elsewhere the player faces toward the
    /// stairs side.
    /// </summary>
    void updateFacingDirection()
    {
        var facingDirection = _facingDirection;
        //when player is at the stairs he should be faced to us if we don't move him
        if (_onStairs ||
            (_currentIndex == _floor.blocksCount - 1 && _floor.StairsAtTheRight()) || (_currentIndex == 0 && !_floor.StairsAtTheRight()))
        {
            facingDirection = 0;
        }
        else
        {
            facingDirection = currentFloor.StairsAtTheRight() ? 1 : -1;
        }

        setFacingDirection(facingDirection);
    }

    void setFacingDirection(int facingDirection)
    {
        if (_facingDirection != facingDirection)
        {
            _facingDirection = facingDirection;
            var angles = _pivot.localEulerAngles;
            // 0 maps to 90 degrees, 1 to 180 and -1 to 0. The angles are read as local but written
            // as world angles.
            angles.y = _facingDirection == 0 ? 90 : (_facingDirection == 1 ? 180 : 0);
            _pivot.eulerAngles = angles;
        }
    }

    #region game controller
    public void AddCoin()
    {
        _coins++;
        // With double coins each pickup counts twice.
        if (Engine.inst.playerDataManager.hasDoubleCoins)
            _coins++;
        uiController.UpdateCoins(_coins);
    }

    public void UpdateUI()
    {
        uiController.UpdateCoins(_coins);
        uiController.UpdateScore(_score, _scoreBooster.currentScoreStep);
        uiController.UpdateHighscore(Engine.inst.playerDataManager.highscore);
        uiController.UpdateLives(lives);
    }

    /// <summary>
    /// The skin is moved off the player before the player object is disabled, so the explosion
    /// stays visible. The null check makes a second call do nothing.
    /// </summary>
    void ExplodeSelf()
    {
        if (currentSkin != null)
        {
            currentSkin.transform.SetParent(gameObject.transform.parent);

            TTTUtils.DestroyAndTryToExplode(currentSkin);

            currentSkin = null;
            deathBreakSound.Play();

            gameObject.SetActive(false);
        }
    }
    #endregion

    void OnTriggerEnter(Collider other)
    {
        // Triggers are ignored while falling.
        if (IsFalling)
        {
            return;
        }

        if (other.CompareTag("Stairs") && !_onStairs)
        {
            _onStairs = true;
        } else
        if (other.CompareTag("Obstacle") && !_dead && !_shield.isActiveAndEnabled)
        {
            obstacleHit(other.gameObject, Vector3.zero);
        }
        else if (other.CompareTag("Oil"))
        {
            // An active shield absorbs oil; otherwise a fatal hit sets the player on fire and ends
            // with a fall.
            if (_shield.isActiveAndEnabled)
            {
                _shield.OilHit();
            }
            else
            {
                Hit();
                if (_dead)
                {
                    onFire.SetActive(true);
                    FallDown();
                }
            }

            UpdateUI();
        }
        else if (other.CompareTag("Spikes"))
        {
            // Spikes follow the same pattern, but a fatal hit explodes the model.
            if (_shield.isActiveAndEnabled)
            {
                _shield.SpikesHit();
            }
            else
            {
                Hit();
                if (_dead)
                {
                    ExplodeSelf();
                }
            }

            UpdateUI();
        }
        else if (other.CompareTag("Coin"))
        {
            AddCoin();
            pickCoinPowerupSound.Play();
            EffectFactory.CreateSmallSparkEffect(other.transform.position);
            ObjectPool.Destroy(other.gameObject);
        }
        else if (other.CompareTag("PowerUp"))
        {
            powerupCaught(other.gameObject);

            ObjectPool.Destroy(other.gameObject);
            UpdateUI();
        }
    }

    /// <summary>
    /// Tags are tested in order and only the first match applies; every match plays a sound and a
    /// spark.
    /// </summary>
    void powerupCaught(GameObject pu)
    {
        AudioSource puSound = pickPowerupSound;
        if (MultiTagsHelperMethods.HasTag(pu, "LifePowerup"))
        {
            puSound = pickLifePowerupSound;
            lives++;
        }
        else if (MultiTagsHelperMethods.HasTag(pu, "ShieldPowerup"))
        {
            _shield.Activate();
            _tutorialController.ShowNonBlockingTutorialShieldIfNecessary();
        }
        else if (MultiTagsHelperMethods.HasTag(pu, "BootsPowerup"))
        {
            _speeder.Activate();
        }
        else if (MultiTagsHelperMethods.HasTag(pu, "RocketPowerup"))
        {
            ActivateRocket();
        }
        else if (MultiTagsHelperMethods.HasTag(pu, "CoinsPowerup"))
        {
            _coinsPowerup.Activate();
        }
        else if (MultiTagsHelperMethods.HasTag(pu, "ScoreBoostPowerup"))
        {
            int scoreMult = 2;

            // The preset 2 is always replaced, either by the pickup's own multiplier or by a
            // random one.
            RandomScoreBoost rc = pu.GetComponent<RandomScoreBoost>();
            if (rc)
                scoreMult = rc.scoreMultiplier;
            else
                scoreMult = RandomScoreBoost.GenerateRandomMultiplier();
            
            _scoreBooster.Activate(scoreMult);
            UpdateUI();
        }
        puSound.Play();
        EffectFactory.CreateSparkEffect(pu.transform.position);
    }

    /// <summary>
    /// A survived hit destroys the obstacle; a fatal one plays the death animation for that
    /// obstacle.
    /// </summary>
    void obstacleHit(GameObject obstacle, Vector3 contactPoint)
    {
        Hit();
        if (_dead)
        {
            handleDanimation(obstacle, contactPoint);
        }
        else
        {
            DestroyObstacle(obstacle);
        }

        UpdateUI();
    }

    void DestroyObstacle(GameObject obstacle)
    {
        var fallingObject = obstacle.GetComponent<FallingObject>();
        if (fallingObject != null)
            fallingObject.Explode();
        else
            TTTUtils.DestroyAndTryToExplode(obstacle);
    }

    /// <summary>
    /// The body and colliders are removed at once, so no later physics moves the corpse. Barrels
    /// and chasers crush the player flat onto the block under them; anything else explodes the
    /// model.
    /// </summary>
    void handleDanimation(GameObject obstacle, Vector3 contactPoint)
    {
        Destroy(_body);
        DestroyColliders();
        _body = null;
        if (obstacle.HasTag("FallingBarrel") || obstacle.HasTag("RollingBarrel") || obstacle.HasTag("Chaser"))
        {
            if (obstacle.HasTag("RollingBarrel") && _tutorialController.ShowSwipeUpIfNecessary())
            {
                // makes slower game over time cos user needs to watch tutorial
                tower.gameOverDelay *= 2;
            }


            if (obstacle.HasTag("OnFire"))
            {
                onFire.SetActive(true);
            }
            deathFlatSound.Play();
            var fallingObject = obstacle.GetComponent<FallingObject>();
            if (fallingObject != null)
                fallingObject.dontBreakFalling = true;

            TTTUtils.SetChildrenLayerRecursively(gameObject, LayerMask.NameToLayer("Ground"));

            var currentFloorBlock = GetFloorBlockByIndex(_currentIndex);
            var isGoodPos = true;
            if (currentFloorBlock)
            {
                LeanTween.cancel(gameObject);
                // Parenting to the block makes the flattened body follow the block. More than 1
                // unit of vertical offset from it explodes the model instead of flattening it.
                transform.SetParent(currentFloorBlock.transform);

                if (Mathf.Abs(transform.localPosition.y) > 1)
                {
                    isGoodPos = false;
                }
            }
            else
            {
                Debug.Log("null floor block");
            }

            if (isGoodPos)
            {
                transform.localPosition = Vector3.zero;
                _pivot.localPosition = Vector3.up * 0.1f;
                _tweenAnimator.TweenFlatDead();
            }
            else
            {
                ExplodeSelf();
            }
        }
        else
        {
            if (obstacle.CompareTag("Enemy"))
            {
                // Direction is 1 when the enemy is to the right of the player, otherwise -1.
                int direction = obstacle.transform.position.x > transform.position.x ? 1 : -1;
                if(_tutorialController.ShowSwipeSidewayIfNecessary(direction))
                {
                    tower.gameOverDelay *= 2;
                }
            }

            ExplodeSelf();
        }
    }

    void OnTriggerExit(Collider other)
    {
        if (other.tag == "Stairs")
        {
            if (_onStairs)
            {
                _onStairs = false;
            }
        }
    }

    void OnCollisionEnter(Collision coll)
    {
        // Ignores collisions after death, when _body has been removed, and while falling.
        if (!coll.gameObject.activeSelf || null == _body || IsFalling)
            return;

        var obstacle = coll.gameObject.GetComponent<Obstacle>();
        if (obstacle)
        {
            // An obstacle breaks when it is swipe-destroyable during a hit, when it is
            // jump-destroyable and the player is jumping, just landed from a jump or airborne
            // without moving or climbing, or when a shield is active.
            if (obstacle.destroyableAtSwipe && _hitController.hitActive ||
                obstacle.destroyableAtJump &&
                (_currentAction == PlayerAction.Jump ||
                _currentAction == PlayerAction.None &&
                 _lastAction == PlayerAction.Jump ||
                 !_onGround &&
                 _currentAction != PlayerAction.MoveLeft &&
                 _currentAction != PlayerAction.MoveRight &&
                 _currentAction != PlayerAction.Climb) ||
                _shield.isActiveAndEnabled)
            {
                DestroyObstacle(coll.gameObject);
            }
            else
            {
                bool middle = false;
                bool bottom = false;

                // Only the first contact that is on the middle or bottom collider is counted.
                foreach (var contact in coll.contacts)
                {
                    if (contact.thisCollider == middleCollider)
                    {
                        middle = true;
                        break;
                    }

                    if (contact.thisCollider == bottomCollider)
                    {
                        bottom = true;
                        break;
                    }
                }

                bool bottomResult = bottom && obstacle.killPlayerOnBottomCollide;
                bool middleResult = middle && obstacle.killPlayerOnMiddleCollide;
                // An active hit against an obstacle not destroyable by swipe counts as fatal
                // contact; contact that is harmless by the obstacle's flags just breaks it.
                if (bottomResult || middleResult || _hitController.hitActive)
                {
                    // Uses the first contact point, or zero when there are none.
                    var collisionPos = Vector3.zero;
                    foreach (ContactPoint c in coll.contacts)
                    {
                        collisionPos = c.point;
                        break;
                    }
                    obstacleHit(coll.gameObject, collisionPos);
                } else
                {
                    DestroyObstacle(coll.gameObject);
                }
            }
        }
        else
        {
            if (coll.gameObject.CompareTag("TreasureChest"))
            {
                TreasureChestCaught(coll.gameObject);
                ObjectPool.Destroy(coll.gameObject);
            }
        }
    }

    /// <summary>
    /// A random powerup tag is added only for the duration of powerupCaught so its tag checks pick
    /// that effect, then removed. The integer Random.Range excludes its maximum, so each of the
    /// four entries can be chosen.
    /// </summary>
    public void TreasureChestCaught(GameObject tc)
    {
        string treasureChestPowerup = _treasureChestPowerups[UnityEngine.Random.Range(0, _treasureChestPowerups.Length)];
        tc.AddTag(treasureChestPowerup);
        powerupCaught(tc);
        tc.RemoveTag(treasureChestPowerup);
    }

    void Hit()
    {
        if (_dead)
        {
            return;
        }

        // While invincible, a hit costs nothing and only puts the player back on the floor.
        if (_invincibility.isInvincible)
        {
            RestoreAfterHit();
            return;
        }

        // With 2 lives, the player drops to 1, becomes invincible and is repositioned. With 1 life
        // and isImmortal false, lives hit 0 and the player dies.
        if (lives > 1 || !isImmortal)
            lives--;

        if (lives <= 0)
        {
            Die();
        }
        else
        {
            _invincibility.Activate();
            RestoreAfterHit();
        }
    }

    void RestoreAfterHit()
    {
        // Overwritten by the out parameter of IsThereGapAhead before any use.
        int gapIndex = -1;
        // Climbing is never interrupted by repositioning.
        if (_currentAction != PlayerAction.Climb)
        {
            CheckCurrentIndexOutOfBounds();
            if (IsThereGapAhead(out gapIndex) || IsOutOfFloorBounds() || _floor.transform.position.y - _body.position.y >= 1f)
            {
                // The player is put back after a gap, off the floor's edges or 1 unit or more
                // below it. Without a gap the index stays the current one.
                ReturnToNearFloor(gapIndex);
            }
        }
    }

    void CheckCurrentIndexOutOfBounds()
    {
        if (_currentIndex < 0)
        {
            _currentIndex = 0;
        }

        if (_currentIndex >= _floor.blocksCount)
        {
            _currentIndex = _floor.blocksCount - 1;
        }
    }

    /// <summary>
    /// Scans from the current block toward the stairs end, excluding the end block itself. The
    /// first missing block or activated TimeBlock makes gapIndex the block just past it. With
    /// stairs on the right, index 1 and block 3 missing, the scan covers blocks 1 to 3 and gapIndex
    /// is 4.
    /// </summary>
    bool IsThereGapAhead(out int gapIndex)
    {
        int dirSign = currentFloor.StairsAtTheRight() ? 1 : -1;
        int lastTowerBlockIndex = currentFloor.StairsAtTheRight() ? currentFloor.blocksCount - 1 : 0;
        int i = _currentIndex;
        bool gapIsFound = false;
        gapIndex = _currentIndex;
        while (i != lastTowerBlockIndex)
        {
            var currentFloorBlock = GetFloorBlockByIndex(i);
            if (!currentFloorBlock)
            {
                gapIndex = i + dirSign;
                gapIsFound = true;
                break;
            }
            var timeBlock = currentFloorBlock.GetComponent<TimeBlock>();
            if (timeBlock && timeBlock.activated)
            {
                gapIndex = i + dirSign;
                gapIsFound = true;
                break;
            }

            i += dirSign;
        }

        return gapIsFound;
    }

    public void FallDown()
    {
        DestroyColliders();
        // The fall sound plays even when the player was already dead.
        if (!IsDead)
            Die();
        deathFallsSound.Play();
    }

    /// <summary>
    /// Colliders are only deactivated, not destroyed, so the player drops through the floor until
    /// Update's 2-unit check calls StopFalling.
    /// </summary>
    void StartFalling()
    {
        _currentAction = PlayerAction.Falling;
        EnableColliders(false);
    }

    void StopFalling()
    {
        _currentAction = PlayerAction.None;
        EnableColliders(true);
    }

    void Die()
    {
        // Die runs once; the guard makes repeated calls from falls and hits do nothing.
        if (_dead)
            return;

        calamityOffset = 0;

        _dead = true;
        shadow.SetActive(false);

        // The screenshot is taken at the moment of death, before powerups and tweens are cleared.
        Engine.inst.gameController.MakeScreenShot();

        DeactivatePowerups();
    }

    public void DeactivatePowerups()
    {
        _speeder.Deactivate();
        _shield.Deactivate();
        _invincibility.Deactivate();
        DeactivateRocket();
        _tweenAnimator.StopAllTweens();
        _scoreBooster.Deactivate();
        _tutorialController.Deactivate();
    }

    void DestroyColliders()
    {
        // Destroys the collider objects once; the null check makes later calls return.
        if (null == bottomCollider) // destroyed already
            return;
        Destroy(bottomCollider.gameObject);
        Destroy(middleCollider.gameObject);
        bottomCollider = middleCollider = null;
    }

    void EnableColliders(bool flag)
    {
        bottomCollider.gameObject.SetActive(flag);
        middleCollider.gameObject.SetActive(flag);
    }

    #region floor
    /// <summary>
    /// Requires the current floor to have a next floor. Reaching it resets the calamity timer.
    /// </summary>
    public void MoveOnNextFloor()
    {
        _floor = _floor.next;
        calamityOffset = 0;

        UpdateScore();
        OnMoveToNextFloor();
    }

    /// <summary>
    /// stepPosition counts blocks from the end opposite the stairs: with stairs on the right it is
    /// index + 1, otherwise blocksCount - index. Floor 2 with stairs on the right and index 3 gives
    /// 12 + 4 - 1 = 15. From a previous 13 with a score step of 2, that adds 4 points.
    /// </summary>
    void UpdateScore()
    {
        int stepPosition = 0;
        if (_floor.StairsAtTheRight())
        {
            stepPosition = _currentIndex + 1;
        }
        else
        {
            stepPosition = _floor.blocksCount - _currentIndex;
        }

        int floorScore = _floor.index * 6 + stepPosition - 1; // "- 1" because at y less than 1 we still see green floor
        if (floorScore > _nakedScore)
        {
            int additionalScore = (floorScore - _nakedScore) * _scoreBooster.currentScoreStep;

            _score += additionalScore;

            _nakedScore = floorScore;
        }

        UpdateUI();
    }
    #endregion

    /// <summary>
    /// Buffered gestures; Forward is turned into Left or Right by floor parity.
    /// </summary>
    private enum MoveDirection
    {
        None,
        Forward,
        Left,
        Right,
        Up
    }

    /// <summary>
    /// The player's single current state, shared by Update, FixedUpdate and the collision handlers.
    /// </summary>
    private enum PlayerAction
    {
        None,
        MoveLeft,
        MoveRight,
        Jump,
        Climb,
        Rocket,
        Falling
    }
}
