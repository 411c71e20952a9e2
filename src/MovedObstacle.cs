/*
 * Rolls a sphere-collider obstacle horizontally at constant speed between x = -5 and 5, rotating
 * its Pivot child to match the distance travelled. Crossing an edge reverses direction and starts
 * a fall through the FallingObject component. With fallOnStairs set, it starts on the tower's top
 * floor, moving right only when that floor's stairs are not on the right. It also falls once it
 * drops below the floor it tracks, which then steps to the previous floor.
 */
using UnityEngine;

public class MovedObstacle : MonoBehaviour, IRecyclable {
	const float LeftEdge = -5;
	const float RightEdge = 5;

	public bool fallOnStairs;

	#region  IRecyclable
	void IRecyclable.Restart() {
		Start ();
	}

	void IRecyclable.Shutdown() {

	}
	#endregion

	public float speed = 5;
	public bool moveRight = true;

	Rigidbody _body;
	SphereCollider _sphereCollider;

	float _cirlceLength;
	float _posX;

	Transform _pivot;
	FallingObject _fallingComponent;
	Floor _floor;
	float _halfWidth;
	
	public virtual void Start() {
		_fallingComponent = GetComponent<FallingObject> ();
		_pivot = transform.Find ("Pivot");
		_body = GetComponent<Rigidbody> ();
		_sphereCollider = GetComponent<SphereCollider> ();
		// Circumference, used to turn travelled distance into roll rotation.
		_cirlceLength = 2 * Mathf.PI * _sphereCollider.radius;
		_halfWidth = _sphereCollider.radius;

		// Only this path sets _floor; without one the fall check below is skipped.
		if (fallOnStairs) {
			Tower tower = GameObject.Find ("Tower").GetComponent<Tower> (); 
			_floor = tower.topFloor;
			moveRight = !_floor.StairsAtTheRight ();
		}

		_posX = _body.position.x;
	}

	void FixedUpdate() {
		// start falling calculation
		if (_fallingComponent && _floor) {
			if (!_fallingComponent.isFalling) {
				// Starts falling once the sphere's bottom, its center minus the radius, is more
				// than 0.7 below the tracked floor's origin.
				if (_body.position.y + _halfWidth < _floor.transform.position.y - 0.7f) {
					startFalling ();
				}
			}
		}

		Vector3 v = _body.velocity;

		// сменить направление, если нужно
		bool _moveRight = moveRight;
		// The 0.01 tolerance means it flips only after passing the edge, for example at x ≥ 5.01,
		// and the body is then snapped back onto the edge.
		if (_moveRight && _body.position.x >= RightEdge + 0.01f) {
			_moveRight = !_moveRight;
			_body.MovePosition (new Vector3 (RightEdge, _body.position.y, _body.position.z));
		} else if (!_moveRight && _body.position.x < LeftEdge - 0.01f) {
			_moveRight = !_moveRight;
			_body.MovePosition (new Vector3 (LeftEdge, _body.position.y, _body.position.z));
		}

		// The reversal and the fall start happen together, and only on the frame an edge is
		// crossed.
		if (_moveRight != moveRight) {
			ChangeDirection ();
			startFalling ();
		}

		// если падаем - не двигаемся
		if (_fallingComponent && _fallingComponent.isFalling) {
			v.x = 0;
		} else {
			v.x = speed * (moveRight ? 1 : -1);
		}
		_body.velocity = v;

		float delta = _body.position.x - _posX;
		_posX = _body.position.x;
		// delta / circumference is the fraction of a turn; scaled by 320, one full circumference
		// of travel turns the pivot 320 degrees about z, against the direction of travel.
		_pivot.Rotate (Vector3.forward * -delta / _cirlceLength * 320f);
	}

	void startFalling() {
		if (_fallingComponent && !_fallingComponent.isFalling) {
			_fallingComponent.StartFalling ();
			// Moves tracking to the floor below, so the height check then applies to the next
			// level down.
			if (_floor)
				_floor = _floor.previous;
		}
	}

	public virtual void ChangeDirection() {
		moveRight = !moveRight;
	}
}
