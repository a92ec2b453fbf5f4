/*
 * Keeps a float in step with a named Animator parameter; subclasses read the cached _value instead
 * of querying the Animator.
 */
using UnityEngine;

/// <summary>
/// Animation helper.
/// </summary>
public class AnimationValue : MonoBehaviour
{
    public Animator _animator;
    public string _valueName;

    protected float _value;

    public virtual void SetValue(float value)
    {
        _value = value;
        _animator.SetFloat(_valueName, value);
    }
}
