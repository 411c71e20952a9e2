/*
 * Picks an obstacle prefab for a floor index, either uniformly or by weights read from each
 * entry's AnimationCurve at that index. When allowed, Start also pre-fills the object pools of
 * every prefab that has a Recycle component.
 */
using UnityEngine;
using System;

[Serializable]
public class ObstacleChance
{
    public GameObject obstacle;
    /// <summary>
    /// Weight as a function of floor index; entries that evaluate to zero or below are never chosen
    /// by the weighted draw.
    /// </summary>
    public AnimationCurve chance;
}

public class ObstacleFactory : MonoBehaviour {
    public ObstacleChance[] prefabs;
    public bool equalChances;

    void Start() {
        CreatePoolInstances();
    }

    void CreatePoolInstances ()
	{
        if (!ObjectPool.allowCreateNecessaryInstances)
        {
            return;
        }

        foreach (ObstacleChance p in prefabs) {
			var rcy = p.obstacle.GetComponent<Recycle>();
			if (rcy != null)
			{
				var pool = ObjectPool.GetObjectPool(rcy);
				pool.CreateNecessaryInstances();
			}
		}
	}

	public GameObject GetObstaclePrefabForFloorIndex(int floorIndex) {
        GameObject chooseObstacle = null;

        if (prefabs.Length > 0)
        {
            if (equalChances)
            {
                // Integer Random.Range excludes its upper bound, so every index from 0 to Length-1
                // can be picked.
                chooseObstacle = prefabs[UnityEngine.Random.Range(0, prefabs.Length)].obstacle;
            }
            else
            {
                float totalChance = 0;
                foreach (var c in prefabs)
                {
                    totalChance += c.chance.Evaluate(floorIndex);
                }

                // When all weights sum to nearly zero, it falls back to a uniform pick.
                if (totalChance < 0.001f)
                {
                    int rand = UnityEngine.Random.Range(0, prefabs.Length);
                    if (prefabs.Length > 1)
                        Debug.Log("" + rand + "total_weight < 0.001f");
                    chooseObstacle = prefabs[rand].obstacle;
                }
                else
                {
                    // Walks the cumulative weights: with weights 1 and 3 and a draw of 2.5, the
                    // running sum reaches 1 and then 4, so the second entry is chosen.
                    float chancesToChoose = UnityEngine.Random.Range(0, totalChance);
                    float currentChances = 0;
                    foreach (var c in prefabs)
                    {
                        float current = c.chance.Evaluate(floorIndex);
                        if (current > 0)
                        {
                            currentChances += current;
                            if (chancesToChoose <= currentChances)
                            {
                                chooseObstacle = c.obstacle;
                                break;
                            }
                        }
                    }
                }
            }
        }

        // Null only when prefabs is empty or no cumulative weight reaches the draw.
        if (null == chooseObstacle)
        {
            Debug.Log("NULL OBSTACLE! " + gameObject.name);
        }

        return chooseObstacle;
    }
}
