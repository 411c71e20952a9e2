using UnityEngine;

// Script for engine rotation

[ExecuteInEditMode] 
public class Rotation : MonoBehaviour 
{
	public Vector3 speed = new Vector3();

	/// <summary>
	/// ExecuteInEditMode lets this Update run in the editor too, so the object turns outside play
	/// mode.
	/// </summary>
	void Update () 
	{
		transform.Rotate(speed * Time.deltaTime);
	}
}
