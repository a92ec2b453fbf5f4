/*
 * Serializable description of one visual change. Type picks which fields count: GameObject sets
 * TargetGameObject active to BoolState, Animator drives AnimatorParamenter on TargetAnimator from
 * BoolState, and AnimationValue passes FloatValue to TargetAnimationValue.SetValue. The properties
 * only read and write the serialized fields.
 */
using System;
using UnityEngine;

[Serializable]
public class VisualModeTransition
{
    public enum TransitionType
    {
        GameObject,
        Animator,
        AnimationValue
    }

    [SerializeField]
    TransitionType _type = TransitionType.GameObject;

    /// <summary>
    /// Seconds waited before the change when run as part of a sub-state's transitions; the
    /// mode-wide enter and exit lists ignore it.
    /// </summary>
    [SerializeField]
    float _delay = 0f;
    [SerializeField]
    GameObject _targetGameObject;
    [SerializeField]
    Animator _targetAnimator;
    [SerializeField]
    string _animatorParamenter;
    /// <summary>
    /// Used by the GameObject and Animator types; with Animator, true also fires a trigger of the
    /// same parameter name.
    /// </summary>
    [SerializeField]
    bool _boolState;
    [SerializeField]
    AnimationValue _targetAnimationValue;
    [SerializeField]
    float _floatValue;

    public TransitionType Type
    {
        get
        {
            return _type;
        }

        set
        {
            _type = value;
        }
    }

    public float Delay
    {
        get
        {
            return _delay;
        }

        set
        {
            _delay = value;
        }
    }

    public GameObject TargetGameObject
    {
        get
        {
            return _targetGameObject;
        }

        set
        {
            _targetGameObject = value;
        }
    }

    public Animator TargetAnimator
    {
        get
        {
            return _targetAnimator;
        }

        set
        {
            _targetAnimator = value;
        }
    }

    public string AnimatorParamenter
    {
        get
        {
            return _animatorParamenter;
        }

        set
        {
            _animatorParamenter = value;
        }
    }

    public bool BoolState
    {
        get
        {
            return _boolState;
        }

        set
        {
            _boolState = value;
        }
    }

    public AnimationValue TargetAnimationValue
    {
        get
        {
            return _targetAnimationValue;
        }

        set
        {
            _targetAnimationValue = value;
        }
    }

    public float FloatValue
    {
        get
        {
            return _floatValue;
        }

        set
        {
            _floatValue = value;
        }
    }
}
