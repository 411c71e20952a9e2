/*
 * Rotates the indicator by -30 degrees about z every 0.1 seconds, which makes one full turn each
 * 1.2 seconds.
 */
using UnityEngine;

public class WaitingProgress : MonoBehaviour {

    void Start() {
        InvokeRepeating("RotateIndicator", 0, 0.1f);
    }

    private void RotateIndicator() {
        transform.Rotate(0, 0, -30);
    }
}
