/*
 * Hops an obstacle block by block along a floor. InvokeRepeating fires Jump at a randomized
 * interval, and Jump advances the target block index, bouncing at the floor's ends, and starts the
 * squash and hop tweens. After a short wind-up, FixedUpdate moves the rigidbody horizontally
 * toward that block's x. When it lands on the player's floor, it turns toward the player and sets
 * itself on fire. Pool restart and shutdown start and stop the jump timer, the tweens and the
 * noise sound.
 */
using UnityEngine;

public class JumpingObstacle : MonoBehaviour, IRecyclable {
	const float LeftEdge = -5f;
	const float RightEdge = 5f;

	public float moveSpeed = 15;
	public float jumpDelay = 1;
	public Floor floor;
	
	public GameObject onFire;

	Rigidbody _body;
	PlayerControl _player;

	GameObject _pivot;

	bool _jumping;
	bool _jumpingActive;
	int _currentIndex;
	float _gettingReadyTime;

	float _defaultLocalY;

	AudioSource _audioSource;
	[SerializeField] AudioClip _jumpSound;
	[SerializeField] AudioClip _noizeSound;
	bool _noizeScheduled;

	#region IRecyclable
	void IRecyclable.Restart() {
		Start ();

		_pivot.transform.localPosition = Vector3.zero;
		_pivot.transform.localScale = Vector3.one;
		_direction = 1;
	}

	void IRecyclable.Shutdown() {
		DeactivateJumping ();

		_body.velocity = Vector3.zero;

		LeanTween.cancel (_pivot);
		CancelInvoke ("PlayNoize");
		_noizeScheduled = false;
		if (onFire) {
			onFire.SetActive(false);
		}
	}
	#endregion

	void Awake() {
		_audioSource = GetComponent<AudioSource> ();
		_body = GetComponent<Rigidbody> ();
		_player = GameObject.Find ("Tower").GetComponent<Tower> ().player;
		_pivot = gameObject;
	}

	void Start() {
		ActivateJumping ();
	}

	void ActivateJumping() {
		if (_jumpingActive) {
			return;
		}

		// The first jump comes after 0 to 1 s. The repeat interval is chosen once per activation
		// as jumpDelay ±0.05 s, so 0.95 to 1.05 s with the default of 1.
		InvokeRepeating ("Jump", Random.Range (0f, 1f), Random.Range(jumpDelay - 0.05f, jumpDelay + 0.05f));
		_jumpingActive = true;
	}

	void DeactivateJumping() {
		CancelInvoke ("Jump");
		_jumpingActive = false;
    }

	void Jump() {
		_currentIndex += _direction;
		UpdateCurrentIndex ();

		_jumping = true;
		_gettingReadyTime = 0.075f;

		float height = 0.5f;
		float upDownTime = 0.8f;
		// Time to cross one block; for example, blockSize 2 at speed 15 gives about 0.133 s, half
		// of it rising and half falling.
		float tpTime = floor.blockSize / moveSpeed;

		LeanTween.scaleY (_pivot, upDownTime, _gettingReadyTime);
		// Rises by height over half the travel time, then ping-pongs back down, starting only
		// after the squash wind-up.
		LeanTween.moveLocalY (_pivot, _pivot.transform.localPosition.y + height,  tpTime / 2).setDelay(_gettingReadyTime).setLoopPingPong(1);
		LeanTween.scaleY (_pivot, 1, _gettingReadyTime).setDelay(_gettingReadyTime + tpTime);

		_audioSource.PlayOneShot (_jumpSound);

		if (!_noizeScheduled) {
			_noizeScheduled = true;
			Invoke ("PlayNoize", Random.Range (2, 5));
		}
	}

	void PlayNoize() {
		_audioSource.PlayOneShot (_noizeSound);
		_noizeScheduled = false;
	}

	/// <summary>
	/// Clamps the index to 0..blocksCount-1 and reverses direction. With 5 blocks, index 5 becomes
	/// 4, so the overshooting jump lands on the end block again and the next jump heads back.
	/// </summary>
	void UpdateCurrentIndex() {
		if (_currentIndex >= floor.blocksCount) {
			_currentIndex = floor.blocksCount - 1;
			ChangeDirection ();
		} else if (_currentIndex < 0) {
			_currentIndex = 0;
			ChangeDirection ();
		}
	}

	public void UpdatePositionByCurrentIndex() {
		float pos = floor.LeftPos + _currentIndex * floor.blockSize;
		_body.MovePosition (new Vector3 (pos, _body.position.y, _body.position.z));
		_body.velocity = Vector3.zero;
	}

	void FixedUpdate() {
		if (_jumping) {
			// This wind-up matches the squash tween, and horizontal motion starts only after it
			// runs out.
			if(_gettingReadyTime > 0) {
				_gettingReadyTime -= Time.deltaTime;
				return;
			}

	        Vector3 newPos = _body.position;

		    newPos.x += moveSpeed * Time.fixedDeltaTime * _direction;

			float destinationXPoint = floor.LeftPos + _currentIndex * floor.blockSize;

			// On reaching or passing the target column, the position snaps to it exactly, so x
			// stays on the block grid.
			if((_direction > 0) && (newPos.x >= destinationXPoint) || (_direction < 0) && (newPos.x <= destinationXPoint)) {
				newPos.x = destinationXPoint;
				_jumping = false;

				if(floor == _player.currentFloor) {
					// Turns around when the player lies behind the current heading. Burn then runs
					// on every landing on the player's floor.
					if((_player.currentBlockIndex > _currentIndex && _direction < 0) || (_player.currentBlockIndex < _currentIndex && _direction > 0)) {
						ChangeDirection();
					}
					Burn();
				}
			}

	        _body.MovePosition(newPos);
	        _body.velocity = Vector3.zero;
		}
    }

	public void Burn() {
		if(onFire != null) {
			onFire.SetActive (true);
		}
	}

	int _direction = 1;
	void ChangeDirection() {
		_direction *= -1;
		// Mirrors the model along x so it faces the new direction.
		_pivot.transform.localScale = new Vector3 (_direction, 1, 1);
	}

	void OnTriggerEnter(Collider other) {
		if(other.CompareTag("Oil")) {
			Burn();
		}
	}
}
