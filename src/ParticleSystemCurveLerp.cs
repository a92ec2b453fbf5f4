/*
 * Moves one key of each particle system's Y velocity-over-lifetime curve from its value at Start
 * toward _keyValueY by _lerp, writing only when _lerp changes. _keyIndex must be a valid key index
 * on every curve, since keys is indexed directly.
 */
using UnityEngine;

public class ParticleSystemCurveLerp : MonoBehaviour
{
    public ParticleSystem[] _particleSystems;
    public int _keyIndex;
    public float _keyValueY;

    [Range(0.0f, 1.0f)]
    public float _lerp;

    float[] _keyValuesY;
    float _lastlerp;

    void Start()
    {
        _keyValuesY = new float[_particleSystems.Length];

        for(int i = 0; i < _particleSystems.Length; i++)
        {
            ParticleSystem ps = _particleSystems[i];
            ParticleSystem.MinMaxCurve curve = ps.velocityOverLifetime.y;
            var animCurve = curve.curve;

            // This stores the authored key value as the lerp-0 end; for example, an authored value
            // of 2 with _keyValueY 6 and _lerp 0.25 gives 3.
            _keyValuesY[i] = animCurve.keys[_keyIndex].value;
        }

        _lastlerp = _lerp;
    }

    void Update()
    {
        if (_lastlerp == _lerp)
        {
            return;
        }

        _lastlerp = _lerp;

        for (int i = 0; i < _particleSystems.Length; i++)
        {
            ParticleSystem ps = _particleSystems[i];

            float keyValueY = Mathf.Lerp(_keyValuesY[i], _keyValueY, _lerp);

            ParticleSystem.VelocityOverLifetimeModule vol = ps.velocityOverLifetime;
            ParticleSystem.MinMaxCurve curve = vol.y;
            var animCurve = curve.curve;
            // AnimationCurve.keys returns a copy, so the edited key is written back with MoveKey,
            // and the curve is then assigned back through the module's y setter.
            var key = animCurve.keys[_keyIndex];
            key.value = keyValueY;
            animCurve.MoveKey(_keyIndex, key);

            vol.y = curve;
        }
    }
}
