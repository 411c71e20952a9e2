/*
 * Copies the inspector-assigned spawn period curves into static fields in Awake, so other code can
 * read them without a reference to this component. The static fields stay null until an instance
 * wakes, hold the same curve objects, and the last instance to wake wins.
 */
using UnityEngine;

public class Balancer : MonoBehaviour
{
	public static bool FLOOR_INDEX_DEBUG_MODE = false;

	public AnimationCurve barrelPeriods;
	public AnimationCurve enemyPeriods;
	public AnimationCurve spikePeriods;
	public AnimationCurve timeBlockPeriods;
	public AnimationCurve chaserPeriods;
	public AnimationCurve powerupPeriods;
	
	public const int floorIndex = 100;
	
	public static AnimationCurve sharedBarrelPeriods;
	public static AnimationCurve sharedEnemyPeriods;
	public static AnimationCurve sharedSpikePeriods;
	public static AnimationCurve sharedTimeBlockPeriods;
	public static AnimationCurve sharedChaserPeriods;
	public static AnimationCurve sharedPowerupPeriods;

	void Awake()
	{
		sharedBarrelPeriods = barrelPeriods;
		sharedEnemyPeriods = enemyPeriods;
		sharedSpikePeriods = spikePeriods;
		sharedTimeBlockPeriods = timeBlockPeriods;
		sharedChaserPeriods = chaserPeriods;
		sharedPowerupPeriods = powerupPeriods;
	}
}
