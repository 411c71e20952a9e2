/*
 * Periodically spawns an obstacle on the player's current floor. After a random first delay,
 * SpawnTick runs every 0.25 s and spawns only when the static TimeFrequency, shared by all
 * spawners, reports IsEmptyCurrently. Each spawn records an event and restarts the timer with a
 * new random delay.
 */
using UnityEngine;

public class ObstacleSpawner : MonoBehaviour {
	public Tower tower;
	public ObstacleFactory obstacleFactory;
	public int minBlockIndex;
	public int maxBlockIndex;
	public float minDelay = 1;
	public float maxDelay = 1.5f;

	public float additionalChance = 1; // 0 - 1

	public bool spawnFirstAtOnce;

	float invokeRate = 0.25f;

	void Start () {
		ActivateTimer ();
	}

	void ActivateTimer() {
		DeactivateTimer ();
		float firstDelay = Random.Range (minDelay, maxDelay);

		if (spawnFirstAtOnce) {
			firstDelay = 0;
			// Only the first activation of this component can fire immediately.
			spawnFirstAtOnce = false;
		}

		InvokeRepeating ("SpawnTick", firstDelay, invokeRate);
	}

	void DeactivateTimer() {
		CancelInvoke ("SpawnTick");
	}

	static TimeFrequency sharedBarrelsFrequency = new TimeFrequency(1f);
	void SpawnTick() {
		Floor floor = tower.player.currentFloor;
        int floorIndex = floor.index;
        if (Balancer.FLOOR_INDEX_DEBUG_MODE)
        {
            floorIndex = Balancer.floorIndex;
        }

		// The window length comes from the balancing curve evaluated at the floor index.
		sharedBarrelsFrequency.timeWindow = Balancer.sharedBarrelPeriods.Evaluate(floorIndex);
		if (sharedBarrelsFrequency.IsEmptyCurrently()) {
			// Comparing to 1 skips the random draw when the chance is full.
			if (additionalChance == 1 || Random.value < additionalChance) {
				sharedBarrelsFrequency.AddEvent ();
				SpawnObstacle(floor);
			}
		}
	}

	void SpawnObstacle(Floor floor) {
		GameObject obstaclePrefab = obstacleFactory.GetObstaclePrefabForFloorIndex(floor.index);

		// Integer Range, so maxBlockIndex itself is never chosen.
		int blockIndex = Random.Range (minBlockIndex, maxBlockIndex);

		GameObject clone = ObjectPool.Create (obstaclePrefab);
		clone.transform.position = Vector3.zero;
		tower.AddObstacle (clone.transform, blockIndex);

		// активируем таймер снова
		ActivateTimer ();
	}
}
