using UnityEngine;

/// <summary>
/// Plain flags describing how the obstacle reacts; this class holds no logic.
/// </summary>
public class Obstacle : MonoBehaviour {
	public bool killPlayerOnMiddleCollide; // use trigger to detect
	public bool killPlayerOnBottomCollide; // use trigger to detect
	public bool destroyableAtSwipe; // use collider to detect
	public bool destroyableAtJump; // use collider to detect
}
