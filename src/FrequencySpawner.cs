/*
 * Every invokeTime seconds after a random delay, reads a time window from a curve at the player's
 * floor index and spawns an obstacle if the count reported by frequency is under
 * spawnsPerTimeWindow. Subclasses override SpawnObstacle to change what is spawned.
 */
using UnityEngine;

public class FrequencySpawner : MonoBehaviour
{
	public Tower tower;

	public int spawnsPerTimeWindow = 1;

	public ObstacleFactory obstacleFactory;

	public int minBlockIndex;

	public int maxBlockIndex;

	public AnimationCurve timeWindows;

	public Vector3 initialPosition = Vector3.zero;

	public bool randomRotation;

	public float randomStartDelay;

	private float invokeTime = 0.25f;

	protected TimeFrequency frequency = new TimeFrequency(1f);

	private void Start()
	{
		ActivateTimer();
	}

	private void ActivateTimer()
	{
		// First tick waits between 0 and randomStartDelay seconds, then repeats every invokeTime.
		InvokeRepeating("SpawnTick", Random.Range(0f, randomStartDelay), invokeTime);
	}

	private void DeactivateTimer()
	{
		CancelInvoke("SpawnTick");
	}

	private void SpawnTick()
	{
		Floor floor = tower.player.currentFloor;
		int index = floor.index;
		// Debug mode changes only the curve lookup; SpawnObstacle still gets the real floor.
		if (Balancer.FLOOR_INDEX_DEBUG_MODE)
		{
			index = Balancer.floorIndex;
		}
		frequency.timeWindow = timeWindows.Evaluate(index);
		if (frequency.GetFrequency() < spawnsPerTimeWindow)
		{
			SpawnObstacle(floor);
			// Recording the spawn makes later ticks count it toward the limit.
			frequency.AddEvent();
		}
	}

	protected virtual void SpawnObstacle(Floor floor)
	{
		GameObject obstaclePrefabForFloorIndex = obstacleFactory.GetObstaclePrefabForFloorIndex(floor.index);
		// Integer Random.Range excludes maxBlockIndex.
		int randomBlockIndex = Random.Range(minBlockIndex, maxBlockIndex);
		GameObject gameObject = ObjectPool.Create(obstaclePrefabForFloorIndex);
		gameObject.transform.position = initialPosition;
		tower.AddObstacle(gameObject.transform, randomBlockIndex);
		if (!TutorialController.jumpOverShown && MultiTagsHelperMethods.HasTag(gameObject, "RollingBarrel"))
		{
			DistanceToPlayerChecker distanceToPlayerChecker = gameObject.AddComponent<DistanceToPlayerChecker>();
			distanceToPlayerChecker.setTarget(2.5f, "TutorialJumpOverShown");
		}
		if (randomRotation)
		{
			// Transform and Rigidbody receive separate random rotations.
			gameObject.transform.rotation = Random.rotation;
			Rigidbody body = gameObject.GetComponent<Rigidbody>();
			if (body)
			{
				body.rotation = Random.rotation;
			}
		}
	}
}
