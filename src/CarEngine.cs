/*
 * Moves the object along its forward axis at a speed that eases toward a target each frame. The
 * target is zero when braking, plus or minus the maximum when accelerating, and zero at the slower
 * drag rate when coasting.
 */
using UnityEngine;

public class CarEngine : MonoBehaviour
{
    public WheelCollider wheelFL;
    public WheelCollider wheelFR;
    public WheelCollider wheelRL;
    public WheelCollider wheelRR;

    // Signed: negative while reversing.
    public float currentSpeed;

    [SerializeField] private float _maxSpeed = 3f;
    [SerializeField] private float _acceleration = 1.5f;
    [SerializeField] private float _brakeDeceleration = 6f;
    [SerializeField] private float _drag = 0.5f;
    [SerializeField] private AudioSource _mainAudioSource;

    private bool _isAccelerating;
    private bool _isBraking;
    private bool _isForward = true;

    public float NormalizedSpeed
    {
        // Ratio of absolute speed to the maximum; for example, -1.5 with a maximum of 3 gives 0.5.
        get { return Mathf.Clamp01(Mathf.Abs(currentSpeed) / _maxSpeed); }
    }

    public void SetAccelerating(bool accelerating)
    {
        _isAccelerating = accelerating;
    }

    public void SetBraking(bool braking)
    {
        _isBraking = braking;
    }

    public void SetDriveMode(bool forward)
    {
        _isForward = forward;
    }

    public AudioSource GetMainAudioSource()
    {
        return _mainAudioSource;
    }

    private void Update()
    {
        float dt = Time.deltaTime;
        float direction = _isForward ? 1f : -1f;
        // Braking overrides accelerating when both are set.
        bool driving = _isAccelerating && !_isBraking;

        if (_isBraking)
        {
            currentSpeed = Mathf.MoveTowards(currentSpeed, 0f, _brakeDeceleration * dt);
        }
        else if (driving)
        {
            // With acceleration 1.5 and a 0.02 s frame, speed 1 becomes 1.03. After switching
            // direction the target flips sign, so the car slows through zero at the same rate.
            currentSpeed = Mathf.MoveTowards(currentSpeed, direction * _maxSpeed, _acceleration * dt);
        }
        else
        {
            currentSpeed = Mathf.MoveTowards(currentSpeed, 0f, _drag * dt);
        }

        // Position is moved directly on the transform; no physics force is applied.
        transform.position += transform.forward * (currentSpeed * dt);
    }
}
