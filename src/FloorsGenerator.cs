/*
 * Builds the tower floor by floor from the current theme's pooled prefabs. CreateFloorWithIndex
 * makes the floor object, its number label, an optional top-floor label and the stairs, then
 * CreateBlocksForPlatform places the chaser, the block types, coins, powerups and an enemy. Each
 * choice mixes a percent chance from an animation curve with an IntFrequency tracker whose window
 * comes from a Balancer curve; an empty tracker raises or forces the item. _floorBlockIndex counts
 * blocks across all floors, so block-level trackers carry over between floors and results depend
 * on the order floors are built.
 */
using UnityEngine;
using TMPro;

public class FloorsGenerator : MonoBehaviour
{
	public Transform obstaclesContainer;
	public Transform floorsContainer;
	/// <summary>
	/// Vertical spacing between floor origins; copied into each Floor, replacing that class's own
	/// default.
	/// </summary>
	public float floorHeight = 7f;
	public int blocksCount = Floor.DefaultBlockCount;
	public float blockSize = 2f;
	/// <summary>
	/// Percent from 0 to 100, compared against Random.Range(0, 100) on each block eligible for an
	/// item.
	/// </summary>
	public float coinsChance = 25f;
	public float powerupChance = 2f;
    /// <summary>
    /// Each curve is evaluated at the floor index to give a percent chance for isLikely.
    /// </summary>
    public AnimationCurve timeBlockChance;
    public AnimationCurve chaserChance;
    public AnimationCurve spikesChance;
    public AnimationCurve enemyChance;

    /// <summary>
    /// Applied after the enemy roll, so the roll still consumes a random number when enemies are
    /// off.
    /// </summary>
    public bool enemiesDisabled = false;

    public ObstacleFactory powerupFactory;

	/// <summary>
	/// Running count of blocks built across every floor; the spike, time-block and powerup trackers
	/// and their windows are keyed by it, and it only ever increases.
	/// </summary>
	private int _floorBlockIndex = 0;
    /// <summary>
    /// Each tracker starts with window 1; the window is reset from a Balancer curve before every
    /// use.
    /// </summary>
    private IntFrequency enemyFrequency = new IntFrequency(1);
    private IntFrequency chaserFrequency = new IntFrequency(1);
    private IntFrequency timeBlockFrequency = new IntFrequency(1);
    private IntFrequency spikeFrequency = new IntFrequency(1);
	private IntFrequency powerupFrequency = new IntFrequency (1);

	private ThemeManager _themeManager;
    private Tower _tower;

    void Awake()
	{
		_themeManager = GetComponent<ThemeManager>();
        // Requires a scene object with the Consts.Tower name carrying a Tower component.
        _tower = GameObject.Find(Consts.Tower).GetComponent<Tower>();
    }

	/// <summary>
	/// Pre-warms the pool for each of eight theme prefabs that carries a Recycle component,
	/// skipping prefabs without one; enemy and powerup prefabs are not in the list.
	/// </summary>
	void CreatePoolInstances()
	{
		// Means we don't need to create a pool for the game play, otherwise it may cause out of memory exception
		if (!ObjectPool.allowCreateNecessaryInstances) {
			return;
		}

		var recyclePrefab = _themeManager.CurrentTheme.chaserPrefab.GetComponent<Recycle>();
		if (recyclePrefab != null) {
			ObjectPool.GetObjectPool(recyclePrefab).CreateNecessaryInstances();
		}

		recyclePrefab = _themeManager.CurrentTheme.coinPrefab.GetComponent<Recycle>();
		if (recyclePrefab != null) {
			ObjectPool.GetObjectPool(recyclePrefab).CreateNecessaryInstances();
		}

		recyclePrefab = _themeManager.CurrentTheme.floorBlockPrefab.GetComponent<Recycle>();
		if (recyclePrefab != null) {
			ObjectPool.GetObjectPool(recyclePrefab).CreateNecessaryInstances();
		}

		recyclePrefab = _themeManager.CurrentTheme.floorNumberPrefab.GetComponent<Recycle>();
		if (recyclePrefab != null) {
			ObjectPool.GetObjectPool(recyclePrefab).CreateNecessaryInstances();
		}

		recyclePrefab = _themeManager.CurrentTheme.floorSpikeBlockPrefab.GetComponent<Recycle>();
		if (recyclePrefab != null) {
			ObjectPool.GetObjectPool(recyclePrefab).CreateNecessaryInstances();
		}

		recyclePrefab = _themeManager.CurrentTheme.floorTimeBlockPrefab.GetComponent<Recycle>();
		if (recyclePrefab != null) {
			ObjectPool.GetObjectPool(recyclePrefab).CreateNecessaryInstances();
		}

		recyclePrefab = _themeManager.CurrentTheme.floorTopTextPrefab.GetComponent<Recycle>();
		if (recyclePrefab != null) {
			ObjectPool.GetObjectPool(recyclePrefab).CreateNecessaryInstances();
		}

		recyclePrefab = _themeManager.CurrentTheme.stairsPrefab.GetComponent<Recycle>();
		if (recyclePrefab != null) {
			ObjectPool.GetObjectPool(recyclePrefab).CreateNecessaryInstances();
		}
	}

	/// <summary>
	/// Recolours existing floor labels after a theme change: of every TextMeshPro under the floors,
	/// only those from pools whose prefab name matches the current theme's number or top-text
	/// prefab get the new colour, so labels from a prefab with a different name keep theirs.
	/// </summary>
	public void UpdateFloorsWithCurrentTheme()
	{
		var color = _themeManager.CurrentTheme.floorNumberTextColor;
		foreach (var item in floorsContainer.GetComponentsInChildren<TextMeshPro>()) {
			var recycle = item.GetComponent<Recycle>();
			if (recycle != null) {
				if (recycle.ParentPool.prefab.name == _themeManager.CurrentTheme.floorNumberPrefab.name
					|| recycle.ParentPool.prefab.name == _themeManager.CurrentTheme.floorTopTextPrefab.name) {
					item.color = color;
				}
			}
		}
	}

	void OnApplicationQuit()
	{
		// Editing sharedMaterial changes the material asset itself, which in the editor outlives
		// play mode; index 0 means themes must hold at least one entry.
		var blockRenderer = _themeManager.themes[0].floorBlockPrefab.GetComponentInChildren<MeshRenderer>();
		// Puts the first theme's own texture back into the shared material of its block prefab at
		// quit, undoing the theme change.
		blockRenderer.sharedMaterial.mainTexture = _themeManager.themes[0].floorBlockTexture;
	}

	/// <summary>
	/// Builds floor n at local height floorHeight times n under floorsContainer, named with the
	/// 1-based number padded to four digits, e.g. index 0 becomes floor_0001.
	/// </summary>
	public Floor CreateFloorWithIndex(int floor_index)
	{
		var floorObject = new GameObject(string.Format("floor_{0:0000}", floor_index+1));
		floorObject.transform.parent = floorsContainer;
		floorObject.transform.localPosition = Vector3.up * floorHeight * floor_index;

		var floor = floorObject.AddComponent<Floor>();
		floor.index = floor_index;
		floor.blocksCount = blocksCount;
		floor.blockSize = blockSize;
		floor.floorHeight = floorHeight;

		// number
		var number = ObjectPool.Create(_themeManager.CurrentTheme.floorNumberPrefab);
		number.transform.SetParent(floorObject.transform);
		// Starts from the prefab's own local position; only x is replaced below, by stairs side
		// and digit count.
		number.transform.localPosition = _themeManager.CurrentTheme.floorNumberPrefab.transform.localPosition;
		var textMesh = number.GetComponent<TextMeshPro>();
		textMesh.text = (floor_index + 1).ToString();
		textMesh.color = _themeManager.CurrentTheme.floorNumberTextColor;

		if (floor.StairsAtTheRight()) {
			// Longer numbers need a different x offset; the offset depends on the digit count of
			// the shown number (index + 1) and which side the stairs are on.
			if (floor_index >= 999) {
				number.transform.localPosition = new Vector3(-4.18f, number.transform.localPosition.y, number.transform.localPosition.z);
			} else if (floor_index >= 99) {
				number.transform.localPosition = new Vector3(-4.66f, number.transform.localPosition.y, number.transform.localPosition.z);
			} else {
				number.transform.localPosition = new Vector3(-4.7f, number.transform.localPosition.y, number.transform.localPosition.z);
			}

		} else {
			// Same thresholds for stairs on the left: index 999 shows 1000 (four digits) and index
			// 99 shows 100 (three digits).
			if (floor_index >= 999) {
				number.transform.localPosition = new Vector3(4.83f, number.transform.localPosition.y, number.transform.localPosition.z);
			} else if (floor_index >= 99) {
				number.transform.localPosition = new Vector3(5.21f, number.transform.localPosition.y, number.transform.localPosition.z);
			} else {
				number.transform.localPosition = new Vector3(5.31f, number.transform.localPosition.y, number.transform.localPosition.z);
			}
		}

		int topFloor = Engine.inst.playerDataManager.topFloor;
		// The label goes only on the floor whose index equals topFloor, and only when topFloor is
		// above 0, so a stored 0 shows no label.
		bool isTopFloor = (topFloor > 0 && topFloor == floor_index);
		if (isTopFloor) {
			// top floor
			var textTopMesh = ObjectPool.Create(_themeManager.CurrentTheme.floorTopTextPrefab).GetComponent<TextMeshPro>();
			textTopMesh.transform.SetParent(floorObject.transform);
			textTopMesh.transform.localPosition = _themeManager.CurrentTheme.floorTopTextPrefab.transform.localPosition;
			textTopMesh.color = _themeManager.CurrentTheme.floorNumberTextColor;
		}

		// and then the platform
		var stairsTransform = ObjectPool.Create(_themeManager.CurrentTheme.stairsPrefab).transform;
		// Blocks are parented to an empty platform child at the floor origin, apart from the
		// stairs and labels.
		var platform = new GameObject("platform");
		platform.transform.SetParent(floorObject.transform);
		platform.transform.localPosition = Vector3.zero;
		stairsTransform.parent = floorObject.transform;
		// Stairs sit on the outer block centre of the stairs side: 6 blocks of 2 give 5 on even
		// floors and -5 on odd ones, matching Floor's RightPos and LeftPos.
		float stairsPos = (floor.StairsAtTheRight() ? 1 : -1) * ((blocksCount - 1) * blockSize * 0.5f);
		stairsTransform.localPosition = Vector3.right * stairsPos;
		// The sign of stairsX later decides which end the chaser starts from.
		floor.stairsX = stairsPos;

		CreateBlocksForPlatform(platform, floor);

		return floor;
	}

	/// <summary>
	/// Fills one floor: decides chaser and enemy from the floor index, adds the chaser with two
	/// extra edge blocks when present, builds blocksCount blocks left to right with an optional
	/// powerup or coin on each, and finally places the enemy.
	/// </summary>
	void CreateBlocksForPlatform(GameObject platform, Floor floor)
	{
		// Leftmost block centre; 6 blocks of 2 give -5, and each loop step adds blockSize.
		float positionX = (blocksCount - 1) * blockSize * -0.5f;
		int stairBlockIndex = floor.StairsBlockIndex();
		int floorIndex = floor.index;
		// Debug mode replaces the index used for every chance and window with Balancer's value,
		// while floor.index still picks powerup and enemy prefabs and gates enemy placement.
		if (Balancer.FLOOR_INDEX_DEBUG_MODE) {
			floorIndex = Balancer.floorIndex;
		}

		// Floor-level windows are the curve value plus 0 or 1, since integer Random.Range excludes
		// its max.
		enemyFrequency.window = (int)Balancer.sharedEnemyPeriods.Evaluate(floorIndex) + Random.Range(0, 2);
		chaserFrequency.window = (int)Balancer.sharedChaserPeriods.Evaluate(floorIndex) + Random.Range(0, 2);
		// Floor 0 never gets a chaser; elsewhere isChaserLikely decides, which also returns true
		// when the chaser tracker is empty at this floor.
		floor.hasChaser = (floorIndex > 0 && isChaserLikely(floorIndex));
        var hasEnemy = isEnemyLikely(floorIndex);
        if (enemiesDisabled)
        {
            hasEnemy = false;
        }

        if (hasEnemy) {
            // Recorded even on floor 0, where the enemy itself is not placed further down.
            enemyFrequency.AddEvent(floorIndex);
        }
        
		if (floor.hasChaser) {
			chaserFrequency.AddEvent(floorIndex);
			// chaser
			var chaser = ObjectPool.Create(_themeManager.CurrentTheme.chaserPrefab).transform;
			chaser.SetParent(floor.transform);
			// The prefab's local position supplies y and z; only x is computed below.
			var position = _themeManager.CurrentTheme.chaserPrefab.transform.localPosition;
			float offset = 0f;
			Bounds bounds = chaser.GetComponent<Collider>().bounds;
			var size = bounds.size;
			var width = size.x;
            // Until the watch-out-chaser tutorial has been shown, the chaser gets a checker set
            // with distance 4.5 and that tutorial's key.
            if (!TutorialController.watchOutChaserShown)
            {
                var c = chaser.gameObject.AddComponent<DistanceToPlayerChecker>();
                c.setTarget(4.5f, Consts.TutorialWatchOutChaserShown);
            }
			// A chaser wider than one block is shifted by half the excess, e.g. width 3 with
			// blockSize 2 gives 0.5.
			if (width > blockSize) {
				// in the center
				offset = (width - blockSize) / 2f;
			}
			float edgeOffset = 1.5f; // an edge outside of the floor
			// Stairs on the right send the chaser from the left end moving right, with both
			// offsets negated; with 6 blocks of 2, a left start is -5 - 2 = -7 and a right start
			// is -5 + 12 = 7.
			if (floor.stairsX > 0f) {
				// starts on the left
				offset *= -1;
				edgeOffset *= -1;
				position.x = positionX - blockSize;
				chaser.GetComponent<MovedObstacle>().moveRight = true;
			} else {
				// starts on the right
				position.x = positionX + blocksCount * blockSize;
				chaser.GetComponent<MovedObstacle>().moveRight = false;
			}
			// 2 blocks
			var block = (ObjectPool.Create(_themeManager.CurrentTheme.floorBlockPrefab)).transform;
			block.parent = platform.transform;
			block.localPosition = Vector3.right * position.x;
			// Extra blocks get indices outside 0 to blocksCount - 1: -1 and -2 on the left, or
			// blocksCount and blocksCount + 1 (6 and 7 for six blocks) on the right.
			block.GetComponent<FloorBlock>().index = floor.stairsX > 0f ? -1 : blocksCount;
			block = (ObjectPool.Create(_themeManager.CurrentTheme.floorBlockPrefab)).transform;
			block.parent = platform.transform;
			// The second extra block is one block further out, e.g. -9 on the left or 9 on the
			// right.
			block.localPosition = Vector3.right * (position.x + blockSize * (floor.stairsX > 0f ? -1 : 1));
			block.GetComponent<FloorBlock>().index = floor.stairsX > 0f ? -2 : blocksCount + 1;
			// Final chaser x adds both offsets, e.g. a left start with no width excess gives -7 -
			// 1.5 = -8.5.
			position.x += offset + edgeOffset;
			chaser.localPosition = position;
		}

		// turn-based floors
		bool atTheRight = floor.StairsAtTheRight();
		// Seeds the two block trackers at the current running block index and the chaser tracker
		// at floor 0.
		if (floorIndex == 0) {
			// these will not be used on starting floor
			timeBlockFrequency.AddEvent(_floorBlockIndex);
            spikeFrequency.AddEvent(_floorBlockIndex);
            chaserFrequency.AddEvent(floorIndex);
		}

		for (int i = 0; i < blocksCount; i++) 
		{
			var localPosition = Vector3.right * positionX;
			Transform blockTransform = null;

			// Block-level windows are the Balancer curve at the running block index plus 0 to 3,
			// computed before the index is bumped.
			timeBlockFrequency.window = (int)Balancer.sharedTimeBlockPeriods.Evaluate(_floorBlockIndex) + Random.Range(0, 4);
			spikeFrequency.window = (int)Balancer.sharedSpikePeriods.Evaluate(_floorBlockIndex) + Random.Range(0, 4);
			powerupFrequency.window = (int)Balancer.sharedPowerupPeriods.Evaluate(_floorBlockIndex) + Random.Range(0, 4);
			// Bumped before the checks, so IsEmptyAt and AddEvent in this iteration both see the
			// new value, while the windows above used the old one.
			_floorBlockIndex++;
			// End blocks are always plain, so time and spike blocks appear only at inner
			// positions.
			if (i == 0 || i == blocksCount-1) {
				// first or last block on floor
				blockTransform = (ObjectPool.Create(_themeManager.CurrentTheme.floorBlockPrefab)).transform;
			} else if (!floor.hasChaser && !hasEnemy && isTimeBlockLikely(floorIndex)) {
				// Time blocks are tried only on floors with neither chaser nor enemy; if that roll
				// fails or is skipped, a spike block gets its own roll.
				blockTransform = (ObjectPool.Create(_themeManager.CurrentTheme.floorTimeBlockPrefab)).transform;
				timeBlockFrequency.AddEvent(_floorBlockIndex);
			} else if (isSpikeBlockLikely(floorIndex)) {
                blockTransform = (ObjectPool.Create(_themeManager.CurrentTheme.floorSpikeBlockPrefab)).transform;
                spikeFrequency.AddEvent(_floorBlockIndex);
			} else {
				blockTransform = (ObjectPool.Create(_themeManager.CurrentTheme.floorBlockPrefab)).transform;
			}
			blockTransform.parent = platform.transform;
			blockTransform.localPosition = localPosition;
			// Resets world rotation to identity, whatever rotation the pooled instance had.
			blockTransform.transform.rotation = Quaternion.identity;
			blockTransform.GetComponent<FloorBlock>().index = i;

			// there maybe a coin or a powerup
			var itemsContainer = blockTransform.Find("items_container");
			// A reused block may still hold items from its last use; each child of items_container
			// goes back to the pool, with a log line each, before new items are added.
			if (itemsContainer != null) {
				foreach(Transform child in itemsContainer) {
					Debug.Log("Non empty floor container");
					ObjectPool.Destroy(child.gameObject);
				}
			}
			// not first and last floors & not first and last blocks
			if (floorIndex == 0 && i == 0) {
				// skip if first floor first block
			} else if (i == 0 && !atTheRight) {
				// skip if first block and stairs at the left
			} else if (i == blocksCount-1 && atTheRight) {
				// skip if last block and stairs at the right
			} else {
				// Reached for every block not skipped above; a powerup is tried first and a coin
				// only when no powerup was chosen.
				Transform item = null;
				if (isPowerupLikely()) {
					// may be a big pink ball!
                    var powerupPrefab = powerupFactory.GetObstaclePrefabForFloorIndex(floor.index);
                    item = ObjectPool.Create(powerupPrefab).transform;
					item.localPosition = Vector3.zero;
					// Recorded at the bumped running index, the same index isPowerupLikely just
					// checked.
					powerupFrequency.AddEvent(_floorBlockIndex);
				} else if (Random.Range(0f, 100f) < coinsChance) {
					// coin
					item = ObjectPool.Create(_themeManager.CurrentTheme.coinPrefab).transform;
					// Coin jitter: x and z each drawn from -0.32 to 0.32 around the block centre.
					item.localPosition = new Vector3(Random.Range(-0.32f, 0.32f), 0f, Random.Range(-0.32f, 0.32f));
				}
				if (item != null) {
					// The container is created only when an item exists, at the block's origin
					// because SetParent keeps local coordinates here.
					if (itemsContainer == null) {
						// Create
						itemsContainer = new GameObject("items_container").transform;
						itemsContainer.SetParent(blockTransform, false);
					}
					// With worldPositionStays false the local position set above is kept, now
					// relative to items_container.
					item.SetParent(itemsContainer, false);
				}
			}
			positionX += blockSize;
		}

		// enemy
		if (hasEnemy && floor.index != 0) {
			// on not-first floor
			var enemy = ObjectPool.Create(_themeManager.CurrentTheme.enemyFactory.GetObstaclePrefabForFloorIndex(floor.index));
			enemy.transform.position = Vector3.zero;
            // Until the swipe-to-kill tutorial has been shown, the enemy gets a checker set with
            // distance 4 and that tutorial's key.
            if (!TutorialController.swipeToKillShown)
            {
                var c = enemy.AddComponent<DistanceToPlayerChecker>();
                c.setTarget(4f, Consts.TutorialSwipeToKillShown);
            }
            _tower.AddObstacle(enemy.transform, floor, 0);
            var enemyObstacle = enemy.GetComponent<JumpingObstacle>();
            enemyObstacle.floor = floor;
            enemyObstacle.UpdatePositionByCurrentIndex();
        }
	}

	/// <summary>
	/// Chance is a percent: 25 is true when Random.value is at most 0.25; 0 is false without
	/// drawing a number, and 100 or more is always true.
	/// </summary>
	bool isLikely(float chance)
	{
		return chance != 0f && Random.value <= chance / 100f;
	}

    /// <summary>
    /// Spike chance comes from the curve at the floor index, tripled when the spike tracker is
    /// empty at the running block index, e.g. 5 becomes 15 percent.
    /// </summary>
    public bool isSpikeBlockLikely(int floorIndex)
    {
        var chanceFloat = spikesChance.Evaluate(floorIndex);
        if (spikeFrequency.IsEmptyAt(_floorBlockIndex)) {
            chanceFloat *= 3f;
        }
        return isLikely(chanceFloat);
    }

    /// <summary>
    /// Same rule as spikes, using the time-block curve and tracker.
    /// </summary>
    public bool isTimeBlockLikely(int floorIndex_)
    {
        float chance = timeBlockChance.Evaluate(floorIndex_);
        if (timeBlockFrequency.IsEmptyAt(_floorBlockIndex))
        {
            chance *= 3f;
        }
        return isLikely(chance);
    }

	/// <summary>
	/// Per-floor: the roll is made first, and an empty chaser tracker at this floor makes the
	/// result true whatever the roll gave.
	/// </summary>
	public bool isChaserLikely(int floorIndex_)
	{
		float chance = chaserChance.Evaluate(floorIndex_);
		return isLikely(chance) || chaserFrequency.IsEmptyAt(floorIndex_);
	}

	/// <summary>
	/// Same rule as the chaser, using the enemy curve and tracker.
	/// </summary>
	public bool isEnemyLikely(int floorIndex_)
	{
		float chance = enemyChance.Evaluate(floorIndex_);
		return isLikely(chance) || enemyFrequency.IsEmptyAt(floorIndex_);
	}

	/// <summary>
	/// Powerups can appear only when their tracker is empty at the running block index; the chance
	/// is then 20 times powerupChance, e.g. 2 gives 40 percent, and 5 or more is always true.
	/// </summary>
	public bool isPowerupLikely()
	{
		float chance = powerupChance;
		if (powerupFrequency.IsEmptyAt(_floorBlockIndex)) {
			chance *= 20f;
		} else {
            return false;
        }
		return isLikely(chance);
	}
}
