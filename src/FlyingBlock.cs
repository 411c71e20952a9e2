using UnityEngine;

public class FlyingBlock : MonoBehaviour
{
    private int _direction = 1;
    private float _speed = 1f;

    public float distance = 4f;
    public float minSpeed = 1f;
    public float maxSpeed = 2f;

    Transform _pivot = null;

    // Use this for initialization
    void Start () {
        // Integer range gives 0 or 1, mapped to -1 or 1.
        _direction = Random.Range(0, 2) * 2 - 1;
        _speed = minSpeed + (maxSpeed-minSpeed)*Random.value;
        _pivot = transform.GetChild(0);
    }
	
	// Update is called once per frame
	void Update () {
        Vector3 position = _pivot.localPosition;
        position.z += _direction*_speed*Time.deltaTime;
		// Bounces between -distance/2 and distance/2 on local z; 4 gives a range of -2 to 2.
		if (position.z >= distance / 2f)
		{
			position.z = distance / 2f;
			_direction *= -1;
		} else if (position.z <= -distance / 2f)
		{
			position.z = -distance / 2f;
			_direction *= -1;
		}
		_pivot.localPosition = position;
    }
}
