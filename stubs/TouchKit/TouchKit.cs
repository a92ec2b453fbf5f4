// Replacement for the TouchKit gesture library: the TouchKit component feeding the touches to tap and one-finger rotation recognizers.
using System;
using System.Collections.Generic;
using UnityEngine;

public class TouchKit : MonoBehaviour
{
    static TouchKit s_instance;
    readonly List<TKAbstractGestureRecognizer> _recognizers = new List<TKAbstractGestureRecognizer>();

    static TouchKit Instance
    {
        get
        {
            if (!s_instance) s_instance = FindObjectOfType<TouchKit>();
            if (!s_instance) s_instance = new GameObject("TouchKit").AddComponent<TouchKit>();
            return s_instance;
        }
    }

    public static void addGestureRecognizer(TKAbstractGestureRecognizer recognizer)
    {
        Instance._recognizers.Add(recognizer);
    }

    /// <summary>
    /// Only Input touches are read; there is no mouse-simulated touch as TouchKit offers in the
    /// editor, and no boundary frames limit where a recognizer listens.
    /// </summary>
    void Update()
    {
        foreach (TKAbstractGestureRecognizer r in _recognizers.ToArray()) r.Feed();
    }
}

// Follows one finger from its first frame to its lift.
public abstract class TKAbstractGestureRecognizer
{
    int _finger = -1;
    Vector2 _position;
    protected Vector2 _startPosition;
    protected float _startTime;

    public Vector2 touchLocation() { return _position; }

    // Forgets the current touch; the recognizer waits for a new one.
    public void reset() { _finger = -1; }

    internal void Feed()
    {
        bool seen = false;
        for (int i = 0; i < Input.touchCount; i++)
        {
            Touch t = Input.GetTouch(i);
            if (_finger < 0)
            {
                if (t.phase != TouchPhase.Began) continue;
                _finger = t.fingerId;
                _position = _startPosition = t.position;
                _startTime = Time.realtimeSinceStartup;
                Began();
                return;
            }
            if (t.fingerId != _finger) continue;
            seen = true;
            _position = t.position;
            if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
            {
                _finger = -1;
                Ended(t.phase == TouchPhase.Ended);
            }
            else
            {
                Moved(t.phase == TouchPhase.Moved);
            }
            return;
        }
        if (!seen) _finger = -1;
    }

    protected virtual void Began() { }
    protected abstract void Moved(bool moved);
    protected abstract void Ended(bool lifted);
}

public class TKTapRecognizer : TKAbstractGestureRecognizer
{
    /// <summary>
    /// These limits are fixed; TouchKit's tap recognizer can also require several taps or fingers,
    /// but here only a single one-finger tap is recognized.
    /// </summary>
    const float MaxDuration = 0.5f, MaxDistance = 10f;

    public event Action<TKTapRecognizer> gestureRecognizedEvent;

    protected override void Moved(bool moved)
    {
        if ((touchLocation() - _startPosition).magnitude > MaxDistance) reset();
    }

    protected override void Ended(bool lifted)
    {
        if (lifted && Time.realtimeSinceStartup - _startTime <= MaxDuration && (touchLocation() - _startPosition).magnitude <= MaxDistance)
            gestureRecognizedEvent?.Invoke(this);
    }
}

public class TKOneFingerRotationRecognizer : TKAbstractGestureRecognizer
{
    public Vector2 targetPosition;
    // Degrees the finger turned about targetPosition since the last frame, counter-clockwise on screen positive.
    public float deltaRotation;
    float _angle;
    bool _recognized;

    public event Action<TKOneFingerRotationRecognizer> gestureRecognizedEvent;
    public event Action<TKOneFingerRotationRecognizer> gestureCompleteEvent;

    float Angle()
    {
        Vector2 d = touchLocation() - targetPosition;
        return Mathf.Atan2(d.y, d.x) * Mathf.Rad2Deg;
    }

    protected override void Began()
    {
        _angle = Angle();
        deltaRotation = 0f;
        _recognized = false;
    }

    protected override void Moved(bool moved)
    {
        float a = Angle();
        deltaRotation = Mathf.DeltaAngle(_angle, a);
        _angle = a;
        if (!moved) return;
        _recognized = true;
        gestureRecognizedEvent?.Invoke(this);
    }

    // Only a touch that turned completes the gesture; a plain tap does not.
    protected override void Ended(bool lifted)
    {
        if (_recognized) gestureCompleteEvent?.Invoke(this);
    }
}
