// Stand-in for Unity's Standard Assets camera base class: follows m_Target every frame.
using UnityEngine;

namespace UnityStandardAssets.Cameras
{
	public abstract class AbstractTargetFollower : MonoBehaviour
	{
		[SerializeField] protected Transform m_Target;
		protected abstract void FollowTarget(float deltaTime);
		void LateUpdate() { FollowTarget(Time.deltaTime); }
	}
}
