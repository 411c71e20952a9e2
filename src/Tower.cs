/*
 * Keeps the tower as a doubly linked list of Floor objects, from a bottom floor that may scroll
 * out of view up to the top floor. It holds at least minFloorsCount floors from the player's
 * current floor upward. Start links and indexes floors already in the scene, or generates them.
 * Update follows the player onto new floors, generates floors above, removes through ObjectPool
 * the floors that drop below the camera, and ends the game a delay after the player dies. It also
 * places obstacles on floors, detaches floors when the player falls, pauses through timeScale and
 * applies the current theme.
 */
using UnityEngine;

public class Tower : MonoBehaviour
{
    public PlayerControl player;
    public Transform obstaclesContainer;
    public Camera towerCamera;
    public UIController uiController;
    public GameObject spawnersGameObject;

    public Floor currentFloor;
    private Floor _bottomFloor;
    private Floor _topFloor;
    private int _topFloorIndex;
    private bool _gameEnded;
    private ThemeManager _themeManager;
    private FloorsGenerator _floorsGenerator;

    public int minFloorsCount = 4;
    public float gameOverDelay = 1.0f;

    public Floor topFloor  { get { return _topFloor; } }
    public Floor bottomFloor { get { return _bottomFloor; } }

    void Awake()
    {
        Application.targetFrameRate = Consts.FrameRate;

        // The pool is cleared in Awake, before Start builds or generates any floor.
        ObjectPool.Clear();

        _floorsGenerator = GetComponent<FloorsGenerator>();
        _themeManager = GetComponent<ThemeManager>();
        // This runs before Start, where UpdateTowerWithCurrentTheme applies the current theme.
        _themeManager.TryRotateThemes();
    }
     
    // Use this for initialization
    void Start ()
    {
        UpdateTowerWithCurrentTheme();

        // A currentFloor set in the inspector is treated as the bottom of any prebuilt chain.
        _topFloor = _bottomFloor = currentFloor;

        int floorCount = 0;

        // if floors exist
        if (_topFloor)
        {
            floorCount = 1;

            // The loop walks the next links set in the scene, filling in previous links and
            // indexes 0, 1, 2 and so on. floorCount ends as the chain length and _topFloor as its
            // last floor.
            _topFloor.index = 0;
            
            while (_topFloor.next)
            {
                _topFloor.next.previous = _topFloor;

                _topFloor = _topFloor.next;
                _topFloor.index = floorCount;

                floorCount++;
            }
        }
        else
        {
            // destroy already generated floors (only floors without children)
            foreach (Transform t in _floorsGenerator.floorsContainer.transform)
                ObjectPool.Destroy(t.gameObject);
        }

        // generate top floors
        _topFloorIndex = floorCount;
        // Tops the tower up to minFloorsCount. For example, 1 prebuilt floor with minFloorsCount 4
        // generates floors with indexes 1, 2 and 3.
        for (; floorCount < minFloorsCount; floorCount++)
            GenerateNextFloor();

        // _bottomFloor may have been set by GenerateNextFloor when the scene had no floors.
        SetCurrentFloor( _bottomFloor );
        player.SetCurrentFloor( currentFloor );
    }
    
    // Update is called once per frame
    void Update ()
    {
        // if player dead then wait for some seconds and then end game to show game over UI
        if (player.IsDead && !_gameEnded)
        {
            // The countdown uses scaled time, so it stops while paused. gameOverDelay is used up
            // here and never reset.
            gameOverDelay -= Time.deltaTime;
            if (gameOverDelay <= 0)
            {
                // Setting _gameEnded makes EndGame run only once.
                _gameEnded = true;
                uiController.EndGame();

                return;
            }
        }

        // if player on new floor then move floors to down
        if (currentFloor != player.currentFloor)
        {
            SetCurrentFloor( player.currentFloor );
          

            // generate next floor
            int floorCount = 0;
            // Counts floors from the new current floor up to the top. With minFloorsCount 4 and
            // two floors above the current one, the count is 3, so one floor is generated.
            for( Floor floor = currentFloor; floor; floor = floor.next )
                floorCount++;

             for( ; floorCount < minFloorsCount; floorCount++ )
                GenerateNextFloor();
        }

        // hide bottom floor if it is below screen
        while (bottomFloor != currentFloor)
        {
            // Tests a point offset by stairsX and floorHeight from the bottom floor's origin. Once
            // its screen y is negative, the floor is removed. The loop stops at currentFloor, so
            // the current floor is never removed.
            Vector3 centerBottom = bottomFloor.transform.position;
            centerBottom.x += bottomFloor.stairsX;
            centerBottom.y += bottomFloor.floorHeight;
            centerBottom = towerCamera.WorldToScreenPoint(centerBottom);

            if (centerBottom.y >= 0)
              break;

            // The floor is unlinked from the list before it is released, so _bottomFloor never
            // points at a released floor.
            Floor todestroy = _bottomFloor;

            _bottomFloor = _bottomFloor.next;
            _bottomFloor.previous = null;
           ObjectPool.DestroyRecursively(todestroy.gameObject);
        }
    }

    void SetCurrentFloor( Floor _bottomFloor )
    {
        currentFloor = _bottomFloor;

        // activate all moved obstacles at floor
        foreach (MovedObstacle mo in currentFloor.GetComponentsInChildren<MovedObstacle>())
        {
            if (!mo.enabled)
                mo.enabled = true;
        }
    }

    // generate floor with next index
    void GenerateNextFloor()
    {
        // _topFloorIndex follows the floors already in the scene and only grows.
        Floor newFloor = _floorsGenerator.CreateFloorWithIndex(_topFloorIndex);

        _topFloorIndex++;

        // An empty tower makes the new floor both the top and bottom of the list.
        if (!_topFloor)
        {
            _topFloor = _bottomFloor = newFloor;

            SetCurrentFloor(newFloor);  // currentFloor is not yet set when the game starts without floors
        }
        else
        {
            // Links the new floor above the old top in both directions.
            newFloor.previous = _topFloor;
            _topFloor.next = newFloor;
            _topFloor = newFloor;
        }
    }

    public void AddObstacle(Transform obstacle, int block_index)
    {
        // The obstacle's local position before reparenting becomes an offset from the block
        // position.
        Vector3 _localPosition = obstacle.localPosition;

        obstacle.parent = obstaclesContainer;
        // This overload always places the obstacle on the current top floor.
        obstacle.position = GetFloorPosition(_topFloor,  block_index) + _localPosition;
    }

    public void AddObstacle(Transform obstacle, Floor floor, int block_index)
    {
        Vector3 _localPosition = obstacle.localPosition;

        obstacle.parent = obstaclesContainer;
        obstacle.position = GetFloorPosition(floor, block_index) + _localPosition;
    }


    Vector3 GetFloorPosition(Floor floor,  int block_index)
    {
        // y = index × floorHeight and x = LeftPos + block_index × blockSize. For example, index 3,
        // floorHeight 2, LeftPos -1, blockSize 0.5 and block 4 give (1, 6). The callers add this
        // to a Vector3, with z as 0.
        return Vector2.up * floor.index * _floorsGenerator.floorHeight + Vector2.right * (floor.LeftPos + block_index * _floorsGenerator.blockSize);
    }

    // when player falls down
    public void FallBottomFloors()
    {
        Floor floor = currentFloor;

        // Walks down from the floor below currentFloor, strips pooled parts and parents each floor
        // to the player so it moves with them. The current floor stays where it is.
        while (floor.previous)
        {
            floor = floor.previous;

            DestroyFloorComponents(floor);

            floor.transform.parent = player.transform;
        }
    }

    public void FallBottomFloorsAndCurrent()
    {
        // Works like FallBottomFloors, but starts with currentFloor itself.
        for (Floor floor = currentFloor; floor; floor = floor.previous)
        {
            DestroyFloorComponents(floor);
            floor.transform.parent = player.transform;
        }
    }

    void DestroyFloorComponents(Floor floor)
    {
        // Releases through ObjectPool every child object that carries a Rigidbody, TimeBlock,
        // MovedObstacle or BoxCollider.
        foreach (Rigidbody r in floor.GetComponentsInChildren<Rigidbody>())
            ObjectPool.Destroy(r.gameObject);

        foreach (TimeBlock r in floor.GetComponentsInChildren<TimeBlock>())
            ObjectPool.Destroy(r.gameObject);

        foreach (MovedObstacle r in floor.GetComponentsInChildren<MovedObstacle>())
            ObjectPool.Destroy(r.gameObject);

        foreach (BoxCollider r in floor.GetComponentsInChildren<BoxCollider>())
            ObjectPool.Destroy(r.gameObject);
    }

    public void Pause()
    {
        // Stopping scaled time also halts the game-over countdown in Update.
        Time.timeScale = 0;
    }

    public void Resume()
    {
        Time.timeScale = 1;
    }

    public void RotateTheme()
    {
        _themeManager.RotateThemes();
        UpdateTowerWithCurrentTheme();
    }

    public void UpdateTowerWithCurrentTheme()
    {
        // Needs an object named GameBG with a SpriteRenderer in the scene.
        GameObject bg = GameObject.Find("GameBG");
        bg.GetComponent<SpriteRenderer>().sprite = _themeManager.CurrentTheme.bg;

        _floorsGenerator.UpdateFloorsWithCurrentTheme();
    }
}
