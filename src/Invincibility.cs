/*
 * Marks the object invincible and flashes its renderer's emission color between black and white
 * with a ping-pong LeanTween; when the tween completes, emission is switched off and the flag is
 * cleared. The stealth variant skips the flash and only clears the flag after a delay.
 */
using UnityEngine;

public class Invincibility : MonoBehaviour {
	public GameObject container;
	bool _invincible = false;

	Renderer _targetRenderer;

	public float tweenTime = 1f;
	public int loops = 4;

	void Awake() {
		emissionColor = Shader.PropertyToID("_EmissionColor");
		UpdateRenderer(container.GetComponentInChildren<Renderer>());
	}

	public void UpdateRenderer(Renderer r) {
		_targetRenderer = r;
	}

	public void Activate() {
		Deactivate();

		TweenToColor(tweenTime, loops);
		_invincible = true;
	}

	public void ActivateStealthInvisibility() {
		Deactivate();

		// With the defaults, 1 × 4 × 2 gives an 8 second wait before TweenCompleted clears the
		// flag.
		LeanTween.delayedCall(gameObject, tweenTime * loops * 2, TweenCompleted);
		_invincible = true;
	}

	public void Deactivate() {
		// Cancels this object's tweens without running their completion callbacks, so _invincible
		// keeps whatever value it had.
		LeanTween.cancel(gameObject, false);
	}

	public void AcrivateShortLoop() {
		if(_invincible) {
			return;
		}

		TweenToColor(0.5f, 1);
		_invincible = true;
	}


	/// <summary>
	/// Shader property ID set in Awake, so each color update skips the string lookup.
	/// </summary>
	static int emissionColor = 0;

	public bool isInvincible {
		get { return _invincible; }
	}

	void TweenCompleted() {
		_targetRenderer.material.DisableKeyword("_EMISSION");
		_invincible = false;
	}

	void TweenToColor(float time, int loops) {
		_targetRenderer.material.EnableKeyword("_EMISSION");

		var action = LeanTween.value (gameObject, UpdateColorCallback, Color.black, Color.white, time);
		action.setEase (LeanTweenType.linear);
		action.setLoopPingPong (loops);
		action.setOnComplete (TweenCompleted);
	}

	void UpdateColorCallback(Color val) {
		_targetRenderer.material.SetColor(emissionColor, val);
	}
}
