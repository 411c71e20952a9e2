using UnityEngine;

public class DestroyNotVisible : MonoBehaviour {
	public float offsetY;

	// Update is called once per frame
	void Update () {
		Vector3 position = transform.position;
		// offsetY shifts the tested point, so the object is only removed once that point leaves
		// the screen.
		position.y += offsetY;
		position = Camera.main.WorldToScreenPoint(position);
		// Returns the object to the pool once the point is at or below the bottom edge of the main
		// camera's view.
		if(position.y <= 0) ObjectPool.Destroy(gameObject);
	}
}
