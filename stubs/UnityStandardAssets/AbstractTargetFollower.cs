// Stand-in for Unity's Standard Assets camera base class: follows m_Target every frame.
using UnityEngine;

namespace UnityStandardAssets.Cameras
{
	public abstract class AbstractTargetFollower : MonoBehaviour
	{
		public enum UpdateType { FixedUpdate, LateUpdate, ManualUpdate }
		[SerializeField] protected Transform m_Target;
		[SerializeField] protected UpdateType m_UpdateType = UpdateType.LateUpdate;
		public Transform Target { get { return m_Target; } }
		protected abstract void FollowTarget(float deltaTime);
		void FixedUpdate() { if (m_UpdateType == UpdateType.FixedUpdate) FollowTarget(Time.deltaTime); }
		void LateUpdate() { if (m_UpdateType == UpdateType.LateUpdate) FollowTarget(Time.deltaTime); }
		public void ManualUpdate() { if (m_UpdateType == UpdateType.ManualUpdate) FollowTarget(Time.deltaTime); }
	}
}
