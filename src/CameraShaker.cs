using UnityEngine;

/// <summary>
/// Shakes the camera it sits on around its resting local position; the shake fades out over
/// shakeDuration.
/// </summary>
public class CameraShaker : MonoBehaviour
{
	public float shakeDuration = 0.3f;
	public float shakeAmount = 0.2f;

	private float _shakeTimeLeft;
	private Vector3 _restPosition;

	public void StartCameraShake()
	{
		if (_shakeTimeLeft <= 0)
		{
			_restPosition = transform.localPosition;
		}
		_shakeTimeLeft = shakeDuration;
	}

	void Update()
	{
		if (_shakeTimeLeft <= 0)
		{
			return;
		}

		_shakeTimeLeft -= Time.deltaTime;
		if (_shakeTimeLeft > 0)
		{
			transform.localPosition = _restPosition + Random.insideUnitSphere * shakeAmount * (_shakeTimeLeft / shakeDuration);
		}
		else
		{
			transform.localPosition = _restPosition;
		}
	}
}
