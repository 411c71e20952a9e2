/*
 * Keeps an object's depth in step with the 2D ground it lands on. When it hits a Ground or
 * FlyingGround layer object whose first child differs in z by more than 1.1, it ignores that
 * ground entirely. Otherwise that child becomes the platform, and each frame its z, plus a stored
 * offset for FlyingGround, is copied onto moveTransform.
 */
using UnityEngine;

public class ObjectOnFloor : MonoBehaviour {
	public Transform moveTransform;

	Transform _platform;
	float platformDeltaZ;

	#region temporary hack for Heavy Machines
	public bool ignoreCollisionExit = false;
	#endregion

	void Update() {
		if (_platform) {
			if(_platform.position.z + platformDeltaZ != moveTransform.position.z) {
				var newPos = moveTransform.position;
				newPos.z = _platform.position.z + platformDeltaZ;
				moveTransform.position = newPos;
			}
		}
	}

	void OnCollisionEnter2D(Collision2D coll) {
		int layer = coll.gameObject.layer;
		if(layer == LayerMask.NameToLayer("Ground") || layer == LayerMask.NameToLayer("FlyingGround")) {
			Transform ground = coll.transform.GetChild(0);
			float deltaZ = moveTransform.position.z - ground.position.z;
			// Too far apart in depth: collision between every child collider and this ground is
			// turned off, so the object passes through it.
			if(Mathf.Abs (deltaZ) > 1.1f) {

				Collider2D[] colliders = GetComponentsInChildren<Collider2D> ();
				foreach (var col in colliders) {
					Physics2D.IgnoreCollision (coll.collider, col);
				}
			} else {

				_platform = ground;
				if(layer == LayerMask.NameToLayer("FlyingGround")) {
					platformDeltaZ = deltaZ; // keep difference between sharks are fishes
				} else {
					platformDeltaZ = 0; // floor have an original z positions
				}
	        }
		}
	}

	void OnCollisionExit2D(Collision2D coll) {
		if (ignoreCollisionExit)
			return;

		int layer = coll.gameObject.layer;
		if(layer == LayerMask.NameToLayer("Ground") || layer == LayerMask.NameToLayer("FlyingGround")) {
			// Releases the platform only when the ground being left owns it, so leaving a
			// different ground keeps the current platform.
			if (_platform && _platform.parent == coll.transform) {
				_platform = null;
			}
		}
	}
}
