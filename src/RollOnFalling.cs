/*
 * Spins the child named "Pivot" around the left axis while the required FallingObject reports it
 * is falling.
 */
using UnityEngine;

[RequireComponent(typeof(FallingObject))]
public class RollOnFalling : MonoBehaviour
{
    private FallingObject _falllingComponent;
    private Transform _pivot;

    public float rollSpeed = 360.0f;

    void Start()
    {
        _pivot = transform.Find("Pivot");
        _falllingComponent = GetComponent<FallingObject>();
    }

    void Update()
    {
        if (_falllingComponent.isFalling)
        {
            // rollSpeed is in degrees per second: the default 360 gives one full roll per second
            // regardless of frame rate.
            _pivot.Rotate(Vector3.left * rollSpeed * Time.deltaTime);
        }
    }
}
