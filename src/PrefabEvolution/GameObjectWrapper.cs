/*
 * Exposes a GameObject's own active flag as a read-write property, reading activeSelf and writing
 * through SetActive.
 */
using UnityEngine;

namespace PrefabEvolution
{
	public class GameObjectWrapper
	{
		public GameObject target;
		
		public GameObjectWrapper(GameObject target)
		{
			this.target = target;
		}
		
		public bool m_IsActive
		{
			get { return target.activeSelf; }
			set { target.SetActive(value); }
		}
	}
}
