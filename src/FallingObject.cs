/*
 * Makes an obstacle drop after a delay: a timer counts down in FixedUpdate, then StartFalling
 * moves it to the falling-obstacle layer and remembers its height and former layer. While falling,
 * z is eased toward 0, and once it is 2 units below its start it returns to the former layer with
 * z snapped to 0, unless dontBreakFalling is set. A collision ends the fall, optionally bounces it
 * and re-arms the timer, while a hit from an ObstacleKiller-tagged object explodes it instead.
 * Restart clears all of this for reuse.
 */
using UnityEngine;

public class FallingObject : MonoBehaviour, IRecyclable {
	public float fallDelay = 0.5f;
	public bool activateOnStart = true;
	public bool activateOnCollisionEnter = true;
	public bool jumpBeforeFalling = false;
	public float jumpImpulse = 1f;

	[HideInInspector]
	public bool dontBreakFalling = false;
	[SerializeField]
	private AudioSource _fallSound = null;
	[SerializeField]
	private AudioClip _destroyAudioClip = null;

	private float _currentDelay = 0f;
	private bool _timerActive = false;
	private bool _fallling = false;
	private int _defaultLayer = 0;
	private float _startFallPosY = 0f;

	void IRecyclable.Restart()
	{
		dontBreakFalling = false;
		_currentDelay = 0f;
		_timerActive = false;
		_fallling = false;
		gameObject.layer = LayerMask.NameToLayer(Consts.ObstacleLayer);
		_startFallPosY = 0f;

		// Calling Start again re-arms the timer on reuse when activateOnStart is set, just as on
		// first spawn.
		Start ();
	}

	void IRecyclable.Shutdown ()
	{

	}

	public bool isFalling { get { return _fallling; } }

	void Start()
	{
		if (activateOnStart) {
			ActivateTimer();
		}
	}

	void FixedUpdate()
	{
		if (_fallling) {
			if (Mathf.Abs(transform.position.z) > 0.001) {
				var position = transform.position;
				// The blend factor grows with distance fallen: 0.5 units below start gives 0.25,
				// and from 2 units on it is 1 (Lerp clamps), so z reaches 0.
				position.z = Mathf.Lerp(position.z, 0, (_startFallPosY - transform.position.y)/2);
				transform.position = position;
			}
			if (!dontBreakFalling) {
				if (transform.position.y <= _startFallPosY-2f && gameObject.layer != _defaultLayer) {
					gameObject.layer = _defaultLayer;
					var position = transform.position;
					position.z = 0f;
					transform.position = position;
				}
			}
		} else if (_timerActive) {
			// With jumpBeforeFalling set, the delay is ignored and falling starts on the first
			// tick after the timer is armed.
			if (!jumpBeforeFalling && _currentDelay > 0f) {
				_currentDelay -= Time.fixedDeltaTime;
			} else {
				StartFalling();
			}
		}
	}

	public void StartFalling()
	{
		_fallling = true;
		_timerActive = false;
		// The layer is saved before the switch so the falling branch can restore it once the
		// object has dropped 2 units.
		_defaultLayer = gameObject.layer;
		_startFallPosY = transform.position.y;
		gameObject.layer = LayerMask.NameToLayer(Consts.FallingObstacleLayer);
	}

	public void ActivateTimer()
	{
		// Delay is between fallDelay and twice that, e.g. 0.5 gives 0.5 to 1.0 seconds.
		_currentDelay = fallDelay + Random.Range(0f, fallDelay);
		_timerActive = true;
	}

	public void Explode()
	{
		if (_destroyAudioClip != null) {
			Engine.inst.soundManager.PlayGameplayAudio(_destroyAudioClip, transform.position);
		}
		
		TTTUtils.DestroyAndTryToExplode(gameObject);
	}

	void OnCollisionEnter(Collision other)
	{
		// The ObstacleKiller check comes first, so such a hit explodes the object whether or not
		// it is falling.
		if (Consts.ObstacleKillerTag == other.gameObject.tag) {
			Explode();
		} else if (_fallling) {
			var rigidbody = GetComponent<Rigidbody>();
			rigidbody.velocity = Vector3.zero;
			// Upward velocity change applied after zeroing velocity; with activateOnCollisionEnter
			// the timer re-arms and, since jumpBeforeFalling skips the delay, falling resumes on
			// the next tick.
			if (jumpBeforeFalling) {
				rigidbody.AddForce(new Vector3(0f, jumpImpulse, 0f), ForceMode.VelocityChange);
			}
			_fallling = false;
			if (_fallSound != null) {
				_fallSound.Play();
			}
			if (activateOnCollisionEnter) {
				ActivateTimer();
			}
		}
	}

}
