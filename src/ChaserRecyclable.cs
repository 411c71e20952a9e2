/*
 * Implements IRecyclable: Restart disables the object's MovedObstacle, and Shutdown zeroes its
 * rigidbody's velocity.
 */
using UnityEngine;

public class ChaserRecyclable : MonoBehaviour, IRecyclable {
	void IRecyclable.Restart() {
		var movedObstacle = gameObject.GetComponent<MovedObstacle>();
		movedObstacle.enabled = false;
	}

	void IRecyclable.Shutdown() {
		var rigidbody = gameObject.GetComponent<Rigidbody>();
		rigidbody.velocity = Vector3.zero;
	}
}
