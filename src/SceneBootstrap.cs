/*	
 * Engine bootstrap script
 * loads the Engine, if it is not loaded yet
 * Usage: Drag this script on the scenes, where engine don't exist yet (activate the scene directly)
 */

using UnityEngine;

public class SceneBootstrap : MonoBehaviour 
{
	public GameObject enginePrefab;
	
	void Awake()
	{
		// Check for engine existence
		if(!Engine.inst)
		{
			// if NOT, then find it
			Debug.Log("SceneBootstrap: Engine doesn't exist. Create new.");

			GameObject engine_go = GameObject.Find("Engine");

			if(engine_go == null)
			{
				// Prefab deactivating before instantiating. We shouldn't activate prefab object. Here is the hide
				enginePrefab.SetActive(false);
				
				// Spawn new engine
				engine_go = Instantiate(enginePrefab);
				
				// Activate prefab - restore settings
				enginePrefab.SetActive(true);
				
				// Setup new engine instance
				engine_go.name = "Engine";
				DontDestroyOnLoad(engine_go);
				Engine.inst = engine_go.GetComponent<Engine>();
				
				Debug.Log("SceneBootstrap: Activate Engine");
				
				// Activate finded engine
				engine_go.SetActive(true);
			}
		}
		else
		{
			Debug.Log("SceneBootstrap: Activate Engine");
			Debug.Log("Engine already exists.");
		}
		
		// Remove bootstrap, it should only work once
		Destroy(gameObject);
	}
}
