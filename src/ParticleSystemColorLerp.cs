/*
 * Blends each listed particle system's start color from the value read at Start toward _color by
 * _lerp, writing only when _lerp changes.
 */
using UnityEngine;

public class ParticleSystemColorLerp : MonoBehaviour
{
    public ParticleSystem[] _particleSystems;
    public Color _color;

    [Range(0.0f, 1.0f)]
    public float _lerp;

    Color[] _keyColors;
    float _lastlerp;

    void Start()
    {
        _keyColors = new Color[_particleSystems.Length];
        
        for (int i = 0; i < _particleSystems.Length; i++)
        {
            ParticleSystem ps = _particleSystems[i];

            _keyColors[i] = ps.main.startColor.color;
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

            // main is a struct wrapper whose setters write straight to the particle system, so
            // assigning through this local copy takes effect.
            var mainModule = ps.main;
            // For example, a key color of (1,0,0,1), _color of (0,0,1,1) and _lerp of 0.5 give
            // (0.5,0,0.5,1).
            mainModule.startColor = Color.Lerp(_keyColors[i], _color, _lerp);
        }
    }
}
