using UnityEngine;

// Simple Rotation script. Can be use for player skins rotation on Skin scene
public class RotationScript : MonoBehaviour
{
	public Vector3 speed = new Vector3();

	void Update ()
	{
		// speed is in degrees per second on each axis, scaled by frame time.
		transform.Rotate(speed * Time.deltaTime);
	}
}
