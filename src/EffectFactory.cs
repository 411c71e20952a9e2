/*
 * Lets any code spawn pooled effects through static methods: Awake copies the inspector-assigned
 * prefabs into static fields, and each Create method takes a pooled instance of its prefab and
 * moves it to the given world position. The static methods read what Awake stored, so an instance
 * must have woken in the scene first; with several instances, the last one to wake sets the
 * prefabs.
 */
using UnityEngine;

public class EffectFactory : MonoBehaviour
{
	public GameObject sparkEffect;
	public GameObject smallSparkEffect;
	public GameObject rocketAftershockEffect;

	public static GameObject staticRocketAftershockEffect;
	public static GameObject staticSparkEffect;
	public static GameObject staticSmallSparkEffect;

	private void Awake()
	{
		staticSparkEffect = sparkEffect;
		staticSmallSparkEffect = smallSparkEffect;
		staticRocketAftershockEffect = rocketAftershockEffect;
	}

	public static void CreateSparkEffect(Vector3 position)
	{
		var effect = ObjectPool.Create(staticSparkEffect);
		effect.transform.position = position;
	}

	public static void CreateSmallSparkEffect(Vector3 position)
	{
		var effect = ObjectPool.Create(staticSmallSparkEffect);
		effect.transform.position = position;
	}

	public static void CreateRocketAftershockEffect(Vector3 position)
	{
		var effect = ObjectPool.Create(staticRocketAftershockEffect);
		effect.transform.position = position;
	}
}
