/*
 * Each frame, moves and turns this visual wheel to match its WheelCollider's simulated world pose.
 * While the collider is disabled, it resets local rotation instead.
 */
using UnityEngine;

public class CarWheel : MonoBehaviour
{
    public WheelCollider targetWheel;
    Vector3 wheelPosition = new Vector3();
    Quaternion wheelRotation = new Quaternion();

    public CarWheel()
    {
    }

    private void Update()
    {
        if (targetWheel.enabled)
        {
            targetWheel.GetWorldPose(out wheelPosition, out wheelRotation);
            transform.position = wheelPosition;
            transform.rotation = wheelRotation;
        }
        else
        {
			// No pose is read here, so position keeps its last value and only rotation is cleared.
			transform.localRotation = Quaternion.identity;
        }
    }
}
