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
    [SerializeField] private float _maxMotorTorque = 200f;
    [SerializeField] private float _maxBrakeTorque = 1000f;
    [SerializeField] private AudioSource _mainAudioSource;

    private bool _isAccelerating;
    private bool _isBraking;
    private bool _isForward = true;

    public float NormalizedSpeed
    {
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
        bool driving = _isAccelerating && !_isBraking;

        if (_isBraking)
        {
            currentSpeed = Mathf.MoveTowards(currentSpeed, 0f, _brakeDeceleration * dt);
        }
        else if (driving)
        {
            currentSpeed = Mathf.MoveTowards(currentSpeed, direction * _maxSpeed, _acceleration * dt);
        }
        else
        {
            currentSpeed = Mathf.MoveTowards(currentSpeed, 0f, _drag * dt);
        }

        float motor = driving ? direction * _maxMotorTorque : 0f;
        float brake = _isBraking ? _maxBrakeTorque : 0f;
        foreach (var wheel in new[] { wheelFL, wheelFR, wheelRL, wheelRR })
        {
            if (wheel != null)
            {
                wheel.motorTorque = wheel == wheelRL || wheel == wheelRR ? motor : 0f;
                wheel.brakeTorque = brake;
            }
        }

        transform.position += transform.forward * (currentSpeed * dt);

        if (_mainAudioSource != null)
        {
            _mainAudioSource.volume = 0.3f + 0.7f * NormalizedSpeed;
            _mainAudioSource.pitch = 1f + NormalizedSpeed;
        }
    }
}
