/*
 * Sets an obstacle on fire when it enters an oil trigger: TurnOnFire parents a pooled fire effect
 * to it, clears Obstacle.destroyableAtJump and adds the OnFire tag, and TurnOffFire undoes all
 * three. Shutdown turns the fire off so a pooled object comes back unlit.
 */
using UnityEngine;

public class FireComponent : MonoBehaviour, IRecyclable
{
	[SerializeField]
	private GameObject _firePrefab = null;
	[SerializeField]
	private Vector3 _fireLocalRotation;

	private GameObject _fireInstance;

	public void TurnOnFire()
	{
		// Guarded by _fireInstance, so repeated oil contacts neither stack effects nor repeat the
		// tag change.
		if (_fireInstance == null) {
			_fireInstance = ObjectPool.Create(_firePrefab);
			_fireInstance.transform.SetParent(transform);
			_fireInstance.transform.localRotation = Quaternion.Euler(_fireLocalRotation);
			_fireInstance.transform.localPosition = Vector3.zero;

			var obstacle = GetComponent<Obstacle>();
			if (obstacle != null) {
				obstacle.destroyableAtJump = false;
			}

			gameObject.AddTag(Consts.OnFireTag);
		}
	}

	public void TurnOffFire()
	{
		if (_fireInstance != null) {
			ObjectPool.Destroy(_fireInstance);
			_fireInstance = null;

			var obstacle = GetComponent<Obstacle>();
			if (obstacle != null) {
				obstacle.destroyableAtJump = true;
			}

			gameObject.RemoveTag(Consts.OnFireTag);
		}
	}

	public void Restart()
	{
	}

	public void Shutdown()
	{
		TurnOffFire();
	}

	void OnTriggerEnter(Collider other)
	{
		if (other.CompareTag(Consts.OilTag)) {
			TurnOnFire();
		}
	}
}
