/*
 * Spawns by starting flow on one randomly chosen oil spawner.
 */
using UnityEngine;

public class FrequencyOilSpawner : FrequencySpawner
{
	public OilSpawner[] oilSpawners;

	protected override void SpawnObstacle(Floor floor)
	{
		oilSpawners[Random.Range(0, oilSpawners.Length)].StartFlow();
	}
}
