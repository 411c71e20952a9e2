/*
 * A floor block that shakes once activated and then falls. Activate starts a ping-pong LeanTween
 * on local z and plays a shake sound. Update counts time and, after fallingDelay, turns on gravity
 * and allows only vertical movement. Restart freezes the body again so the block can be reused.
 */
using UnityEngine;

public class TimeBlock : MonoBehaviour, IRecyclable
{
    public float fallingDelay = 0.5f;

	public bool activated = false;
    public bool isActivated { get { return activated; } }
    
	public float lifeTime = 0f;

    private bool _falling = false;
	private Rigidbody _body;

	[SerializeField]
	private AudioSource _shakeAudioSource;

    void IRecyclable.Restart()
    {
        activated = false;
        _falling = false;
        lifeTime = 0f;

        _body.useGravity = false;
        _body.constraints = RigidbodyConstraints.FreezeAll;
    }

    void IRecyclable.Shutdown()
    {
        LeanTween.cancel(gameObject);
    }


    void Awake ()
    {
        _body = GetComponent<Rigidbody>();
    }
    
	void Update ()
    {
	    if(activated && !_falling)
        {
            lifeTime += Time.deltaTime;
            if(lifeTime >= fallingDelay)
            {
                _falling = true;
                _body.useGravity = true;
                _body.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionX | RigidbodyConstraints.FreezePositionZ;
            }
        }
	}
	
	public void Activate ()
    {
		if (activated)
        {
			return;
		}
		
		activated = true;

        // Each tween leg lasts fallingDelay divided by this count, which is 0.05 s at the default
        // 0.5.
        int count = 10;

		var ld = LeanTween.moveLocalZ(
            gameObject, transform.localPosition.z - 0.1f, fallingDelay / count);

        ld.setEase(LeanTweenType.linear);
		ld.setLoopPingPong(4);
        
        if(_shakeAudioSource)
            _shakeAudioSource.Play();
	}
}
