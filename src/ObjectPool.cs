/*
 * Reuses GameObjects whose prefab carries a Recycle component. Create pops a parked instance,
 * reactivating it through Restart, or instantiates a new one. Destroy shuts the instance down,
 * parents it under a shared ~ObjectPool container and pushes it back. One pool per prefab is
 * created lazily and linked through Recycle.ParentPool, and the static pools list lets Clear drop
 * them all. Objects without Recycle go through plain Instantiate and Destroy.
 */
using System.Collections.Generic;
using UnityEngine;

public class ObjectPool {
    public static bool allowCreateNecessaryInstances = false;

    public Recycle prefab;

    List<Recycle> instancePool = new List<Recycle>();

    public static List<ObjectPool> pools = new List<ObjectPool>();

    public int instancesCount {
        get;
        private set;
    }

	static Transform recycledContainer = null;

	public static GameObject Create (GameObject prefab)
	{
		GameObject ret = null;
		Recycle r = prefab.GetComponent<Recycle> ();
		if (r) {
			var pool = GetObjectPool (r);
			// Pops from the prefab's pool, creating a new instance when the pool is empty.
			ret = pool.PopObject (true).gameObject;
		} else {
			ret = GameObject.Instantiate (prefab);
		}
		return ret;
	}

	public static GameObject Create(GameObject prefab, Transform parentTransform, Vector3 pos, Quaternion rotation) {
        GameObject ret = Create(prefab);
        ret.transform.parent = parentTransform;
        ret.transform.position = pos;
        ret.transform.rotation = rotation;
        return ret;
    }

	public static void Destroy (GameObject gameObject)
	{
		if (gameObject == null) return;
		Recycle r = gameObject.GetComponent<Recycle> ();
		if (r) {
			// Already parked instances are skipped, so a second Destroy does not push the same
			// instance twice.
			if (r.IsRecycled) return;
			r.Shutdown();
			gameObject.transform.SetParent (GetRecycledContainer());
			var pool = GetObjectPool (r);
			pool.PushObject (r);
		} else {
			GameObject.Destroy (gameObject);
		}
	}

	static Transform GetRecycledContainer()
	{
		if (null == recycledContainer) {
			recycledContainer = new GameObject("~ObjectPool").transform;
		}
		return recycledContainer;
	}

	public static void DestroyRecursively(GameObject gameObject) {
		Recycle[] comps = gameObject.GetComponentsInChildren<Recycle> ();
		for(int i = 0; i < comps.Length; i++ ) {
			if(comps[i] != gameObject.transform) {
				if(comps[i].gameObject != null)				
					Destroy(comps[i].gameObject);
			}
		}
		Destroy (gameObject);
	}

	public static void Clear ()
	{
		foreach (var pool in pools) {
			// Unlinks the prefab, so the next GetObjectPool builds a fresh pool.
			pool.prefab.ParentPool = null;
			pool.instancePool.Clear();
			pool.instancesCount = 0;
		}
		pools.Clear();
		if (recycledContainer != null) {
			UnityEngine.GameObject.Destroy(recycledContainer.gameObject);
			recycledContainer = null;
		}
	}

	public static ObjectPool GetObjectPool (Recycle recycle)
	{
		ObjectPool pool;
		if (recycle.ParentPool != null) {
			pool = recycle.ParentPool;
		} else {
			pool = new ObjectPool ();
			pool.prefab = recycle;
			// The pool is stored on the prefab's Recycle, and CreateInstance sets the same pool on
			// each clone, so lookups from the prefab and from its instances agree.
			recycle.ParentPool = pool;
			pools.Add (pool);
		}
		return pool;
	}

	Recycle PopObject (bool createIfNotFound)
	{
		Recycle r = null;
		int lastInstance = instancePool.Count - 1;
		if (lastInstance >= 0) {
			r = instancePool [lastInstance];
			if (null == r) {
				Debug.Log ("Null instance!");
			}
			instancePool.RemoveAt (lastInstance);
			r.SetRecycled (false);
			r.Restart ();
		} else if (createIfNotFound) {
			r = CreateInstance ();
			CreateNecessaryInstances ();
		}
		return r;
	}

	public void CreateNecessaryInstances ()
	{
        if (!allowCreateNecessaryInstances)
        {
            return;
        }

        // Warms up the pool: each new instance is destroyed at once, which shuts it down and parks
        // it, until initInstancesCount exist. For example, with 5 wanted and 1 already created, 4
        // are parked.
        while (instancesCount < prefab.initInstancesCount) {
			var r = CreateInstance();
			Destroy(r.gameObject);
		}

	}

	Recycle CreateInstance ()
	{
		// instancesCount counts every instance created, whether in use or parked, and the warm-up
		// loop compares against it.
		Recycle r = (Recycle)GameObject.Instantiate (prefab);
		r.ParentPool = this;
		instancesCount++;
		r.Restart ();
		return r;
	}

	void PushObject (Recycle r)
	{
		instancePool.Add (r);
		r.SetRecycled (true);
	}
}
