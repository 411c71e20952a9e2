/*
 * On reuse from a pool, clears the Rigidbody's linear and angular velocity so a recycled object
 * does not keep its old motion.
 */
using UnityEngine;

public class ResetRigidbody : MonoBehaviour, IRecyclable
{
    void IRecyclable.Restart()
    {
        var rb = GetComponent<Rigidbody>();

        if(rb)
        {
            rb.velocity = Vector3.zero;
            rb.angularVelocity = Vector3.zero;
        }
    }

    void IRecyclable.Shutdown()
    {

    }
}
