using UnityEngine;
 
// This script handles collisions and shader updates
// It uses a circular buffer to keep the previous N hit points and ensures smooth changes within an update

[AddComponentMenu("Forge3D/Force Field/Force Field")]
public class Shield : MonoBehaviour
{
    /// <summary>
    /// Energy starts at 2 and the per-frame drain is scaled to it, so a full shield lasts exactly
    /// workTime seconds if nothing hits it.
    /// </summary>
    private const float DefaultEnergy = 2f;
    /// <summary>
    /// These damage values are not referenced in this class; energy only drains over time here.
    /// </summary>
    private const float ObstacleDamage = 0.25f;
    private const float ObstacleKillerDamage = 0.5f;
    private const float OilDamage = 0.15f;
    private const float SpikesDamage = 0.2f;
    
    private Material mat;
    private MeshFilter mesh;
    private int[] shaderPropsID;
    private Vector4[] shaderProps;
    private int curProp; // Index inside the shaderProps array
    private float curTime;

    [HeaderAttribute("Collision events:")]
	// Are collisions triggered, or events handled by script?
	public bool CollisionEnter;
    public bool FixNonUniformScale;

    public GameObject shield;

    private static int outerTint = 0;

    [HeaderAttribute("Shield settings:")]
    // How fast does the shields fade away?
    public float DecaySpeed = 2f;
    // How often the shader updates hit points, start with the lowest value and increase accordingly
    public float ReactSpeed = 0.1f;

	[SerializeField]
	private AudioSource deactivateAudioSource;

    [SerializeField]
    private AudioSource blinkAudioSource;

    private bool _blinkingActivated;
	
	private PlayerControl player;

    // ------------------------------------------------------------------------------------------------------

    public float workTime{ get { return Engine.inst.playerDataManager.shieldBooster.boosterValue; } }

    /// <summary>
    /// Size of the circular hit buffer; it must match the number of _Pos_ properties the shader
    /// declares.
    /// </summary>
    private int interpolators = 6;
    private float energy = DefaultEnergy;

	/// <summary>
	/// Builds the property IDs _Pos_0 to _Pos_5 once, so hits only need to write vectors.
	/// </summary>
	private void Awake()
    {
        outerTint = Shader.PropertyToID("_OuterTint");
        mat = shield.GetComponent<Renderer>().material;
		mesh = shield.GetComponent<MeshFilter>();
		shaderPropsID = new int[interpolators];
		for(int k = 0; k < interpolators; k++) {
			shaderPropsID[k] = Shader.PropertyToID("_Pos_" + k);
		}
		shaderProps = new Vector4[interpolators];

        // Requires an object named Tower in the scene whose Tower component already holds the
        // player.
        player = GameObject.Find("Tower").GetComponent<Tower>().player;
    }

	// Check for collisions

	void OnCollisionEnter(Collision collisionInfo)
    {
		// With CollisionEnter off, hits must be pushed in by calling OnHit from script.
		if(CollisionEnter)
        {
			// The first contact pushes the shield mask (ReactSpeed holds back the rest) and catches
			// or breaks the object once.
			foreach (ContactPoint contact in collisionInfo.contacts)
            {
				OnHit (contact.point, 1f);

                // Chests are collected rather than destroyed, but never while the rocket is
                // active; in that case they fall through to the explode branch.
                if(!player.IsRocketActive && contact.otherCollider.gameObject.CompareTag("TreasureChest"))
                {
                    player.TreasureChestCaught(contact.otherCollider.gameObject);
                    ObjectPool.Destroy(contact.otherCollider.gameObject);
                }
                else
                {
                    GameObject otherObject = contact.otherCollider.gameObject;
                    
                    FallingObject fallingObject = otherObject.GetComponent<FallingObject>();
                    if (fallingObject != null)
                    {
                        fallingObject.Explode();
                    }
                    else
                    {
                        TTTUtils.DestroyAndTryToExplode(otherObject);
                    }
                }
                break;
			}
		}
	}

    /// <summary>
    /// Energy at or below zero shuts the shield off; below 0.4 it starts blinking once as a
    /// warning.
    /// </summary>
    private void SubtractEnergy(float value)
    {
        energy -= value;
        if(energy <= 0f)
        {
            Deactivate ();
        }
        else if (energy < 0.4f && !_blinkingActivated)
        {
            ActivateBlinking();
        }
    }

    private void ActivateBlinking()
    {
        // Blink length is 20% of workTime, e.g. workTime 10 gives 2 s: four ping-pong loops of 0.5
        // s each.
        float totalTime = workTime * SpikesDamage;

        var tween = LeanTween.value(
            gameObject, UpdateColorCallback, Color.white, Color.black, totalTime / 4f);
        tween.setEase(LeanTweenType.linear);
        tween.setLoopPingPong(4);
        tween.setOnComplete(BlinkingCompleted);

        _blinkingActivated = true;

        // Three blink sounds at 0, 1/3 and 2/3 of the blink time.
        for(int i = 0; i < 3; ++i)
        {
            LeanTween.delayedCall(
                gameObject,
                i * (totalTime / 3f),
                PlayBlinkSound);
        }
    }

    private void PlayBlinkSound()
    {
        if(blinkAudioSource != null)
            blinkAudioSource.Play();
    }

    /// <summary>
    /// Restores the normal blue outer tint after blinking or on deactivation.
    /// </summary>
    private void BlinkingCompleted()
    {
        if(null == mat)
            return;

        mat.SetColor(outerTint, Color.blue);
    }

	/// <summary>
	/// Deactivating first cancels any old tweens and resets the tint before energy is refilled.
	/// </summary>
	public void Activate()
    {
        Deactivate();

		gameObject.SetActive(true);
		energy = DefaultEnergy;
	}

	public void Deactivate()
    {
        // The sound plays only if the shield was visible, so deactivating an already hidden shield
        // stays silent.
        if(gameObject.activeSelf && deactivateAudioSource != null)
            deactivateAudioSource.Play();

		gameObject.SetActive(false);

        // Cancels both the blink tween and the pending blink sounds on this object.
        LeanTween.cancel(gameObject);
        _blinkingActivated = false;

        BlinkingCompleted();
	}

    public void OilHit()
    {
        var impactPoint = gameObject.transform.position;
        OnHit(impactPoint);
    }

    public void SpikesHit()
    {
        var impactPoint = gameObject.transform.position;
        OnHit(impactPoint);
    }


    // Fires when shield is hit, save the current point for the shader
    public void OnHit (Vector3 hitPoint, float hitAlpha = 1f)
	{
		// Limit the update speed if desired
		if(curTime >= ReactSpeed){
			// Hit position is relative to transform and the current mask becomes fully visible
			Vector4 localPoint = mesh.transform.InverseTransformPoint(hitPoint);
			// The w component carries the hit's visibility for the shader, kept within 0 to 1.
			localPoint.w = Mathf.Clamp(hitAlpha,0f,1f);
			// Save current point
			shaderProps[curProp] = localPoint;
			// Does the shield have a non-uniform scale?
			if(FixNonUniformScale && !(Mathf.Approximately(transform.lossyScale.x, transform.lossyScale.y)
				   && Mathf.Approximately(transform.lossyScale.y, transform.lossyScale.z) && Mathf.Approximately(transform.lossyScale.y, transform.lossyScale.z))) {
				// Scales the local point back up so the shader's spherical mask stays round on a
				// stretched mesh.
				shaderProps[curProp].x *= transform.lossyScale.x;
				shaderProps[curProp].y *= transform.lossyScale.y;
				shaderProps[curProp].z *= transform.lossyScale.z;
			}
			// Continue with a new delay and next point
			curTime = 0f;
			// Wraps round so the oldest of the six hit slots is overwritten next.
			curProp++;
			if(curProp == interpolators) {
				curProp = 0;
			}
		}
	}
		
	// Lerps the current property towards 0, which fades the shield effect
	private void FadeMask()
    {
		for(int k = 0; k < interpolators; k++) {
			if(shaderProps[k].w > 0f) {
				// Lerping toward a value just below zero lets w actually reach 0 after the clamp,
				// so the loop stops writing that slot.
				shaderProps[k].w = Mathf.Lerp(shaderProps[k].w, -0.0001f, Time.deltaTime * DecaySpeed);
				shaderProps[k].w = Mathf.Clamp(shaderProps[k].w, 0f, 1f);
				mat.SetVector (shaderPropsID [k], shaderProps [k]);
			}
		}
	}

	void Update()
    {
		// Regular update and check for stop
		curTime += Time.deltaTime;
		FadeMask ();

        // Drains DefaultEnergy over workTime seconds; e.g. workTime 10 drains 0.2 energy per
        // second.
        SubtractEnergy( DefaultEnergy / workTime * Time.deltaTime);
	}

    private void UpdateColorCallback(Color val)
    {
        mat.SetColor(outerTint, val);
    }
}
