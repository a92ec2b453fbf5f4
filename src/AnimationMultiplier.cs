/*
 * Each frame while the animator float is nonzero, checks the current state's normalized time on
 * _layerIndex and sets the float back to zero once playback ends.
 */
using UnityEngine;

/// <summary>
/// Resets float value when animation finishes.
/// </summary>
public class AnimationMultiplier : AnimationValue
{
    public int _layerIndex;

    void Update()
    {
        if (_value != 0.0f)
        {
            float normalizedTime = _animator.GetCurrentAnimatorStateInfo(_layerIndex).normalizedTime;
            // A positive value counts as forward play ending at normalized time 1, and a negative
            // one as reverse play ending at 0.
            if (_value > 0.0f)
            {
                if (normalizedTime >= 1.0f)
                {
                    SetValue(0.0f);
                }
            }
            else
            {
                if (normalizedTime <= 0.0f)
                {
                    SetValue(0.0f);
                }
            }
        }
    }
}
