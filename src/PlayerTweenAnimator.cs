/*
 * Squashes and stretches the player's pivot along Y with short LeanTween scale tweens for jump
 * wind-up, landing and death. Each call cancels earlier tweens on the pivot first, so only the
 * latest pose animates.
 */
using UnityEngine;

public class PlayerTweenAnimator : MonoBehaviour
{
	private const float jumpReadyTime = 0.05f;
	private const float jumpReadyScale = 0.85f;
	private const float flatDeadScale = 0.1f;
	private const float normalScale = 1.0f;

	public GameObject _pivot;

	/// <summary>
	/// Overwrites any inspector value with the PlayerControl pivot, so tween calls made before
	/// Start use whatever was assigned.
	/// </summary>
	void Start()
	{
		// Save a reference for pivot object
		_pivot = GetComponent<PlayerControl>().pivot.gameObject;
	}

	public void StopAllTweens()
	{
		LeanTween.cancel(_pivot);
	}

	public void JumpReady()
	{
		StopAllTweens();
		
		LeanTween.scaleY(_pivot, jumpReadyScale, jumpReadyTime);
	}
	
	public void TweenToNormal()
	{
		StopAllTweens();
		
		LeanTween.scaleY(_pivot, normalScale, jumpReadyTime);
	}
	
	public void TweenLanding()
	{
		StopAllTweens();
		
		// Ping-pong with one loop squashes to 0.85 and returns to the starting scale.
		LeanTween.scaleY(_pivot, jumpReadyScale, jumpReadyTime).setLoopPingPong(1);
	}

	public void TweenFlatDead()
	{
		StopAllTweens();

		LeanTween.scaleY(_pivot, flatDeadScale, jumpReadyTime);
	}
}
