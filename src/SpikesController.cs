/*
 * Cycles a spike trap up and down endlessly with LeanTween, because MoveUpAfterDelay and
 * MoveDownAfterDelay each schedule the other on completion. While the spikes are down the collider
 * is off. At 40% of offDelay the scaler swells slightly. At offDelay a sound plays, the collider
 * turns on and the scaler rises to local y 0 with a taller scale. The spikes stay up for onDelay,
 * then sink back. Restart resets the pose and starts the cycle after a random delay of up to one
 * second, which puts neighbouring traps out of step. Shutdown stops the cycle.
 */
using UnityEngine;

public class SpikesController : MonoBehaviour, IRecyclable
{
    private GameObject _spikes;
    private GameObject _scaler;
    private BoxCollider _collider;

    private AudioSource _audioSource;

	public float onDelay = 1.5f;
	public float offDelay = 2f;
	
	public float moveTime = 0.1f;
	/// <summary>
	/// Down pose; MoveDownAfterDelay returns the scaler to this scale and to defaultScalerY.
	/// </summary>
	private Vector3 defaultScale = new Vector3(1,0.3f,1);
	private float defaultScalerY = -0.2f;

    void IRecyclable.Restart()
    {
        _scaler.transform.localPosition = 
            new Vector3(_spikes.transform.localPosition.x, defaultScalerY, _spikes.transform.localPosition.z);
        _scaler.transform.localScale = defaultScale;
        _collider.enabled = false;
        Invoke("MoveUpAfterDelay", Random.Range(0.0f, 1f));
    }

    /// <summary>
    /// Tweens are cancelled on both objects because delayed calls live on gameObject and movement
    /// lives on the scaler; a start still pending from Restart is cancelled too.
    /// </summary>
    void IRecyclable.Shutdown()
    {
        LeanTween.cancel(_scaler, false);
        LeanTween.cancel(gameObject, false);
        CancelInvoke("MoveUpAfterDelay");
    }


    void Awake ()
    {
        _spikes = transform.Find("Spikes").gameObject;
        _scaler = transform.Find("Spikes/Scaler").gameObject;
        _collider = _spikes.GetComponentInChildren<BoxCollider>();

        _audioSource = GetComponent<AudioSource>();
    }

	private void MoveUpAfterDelay ()
    {
        _collider.enabled = false;
		
        // With offDelay 2, the swell starts at 0.8 s and the rise at 2 s.
        LeanTween.delayedCall(gameObject, offDelay * 0.4f, () =>
        {
            LeanTween.scale(_scaler, new Vector3(1f, 0.6f, 1f), 0.2f);
        });
		
        LeanTween.delayedCall(gameObject, offDelay, () =>
        {
            _audioSource.Play();

            _spikes.GetComponentInChildren<BoxCollider>().enabled = true;
            
			LeanTween.moveLocalY(_scaler, 0, moveTime);
			// Only the scale tween triggers the next step; it and the move share moveTime, so both
			// finish together.
			var libDesc = LeanTween.scale(_scaler, new Vector3(1,1.5f,1), moveTime);

            libDesc.setOnComplete(MoveDownAfterDelay);
        });
	}
	
	private void MoveDownAfterDelay ()
    {
        LeanTween.delayedCall(gameObject, onDelay, () =>
        {
            LeanTween.moveLocalY(_scaler, defaultScalerY, moveTime);
            var libDesc = LeanTween.scale(_scaler, defaultScale, moveTime);

            libDesc.setOnComplete(MoveUpAfterDelay);
        });
	}
	
	
}
