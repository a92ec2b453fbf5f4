/*
 * Singleton that registers a one-finger rotation recognizer and a tap recognizer with TouchKit.
 * Rotating turns the AR controller about the world up axis, with an inertia coroutine after a fast
 * release. A tap passes its screen position to _onTapEvent unless it lands on UI or follows a
 * rotation step within 0.2 seconds. The recognizers share the yaw angle, the last rotation time
 * and the rotation gathered in the current gesture, and each gesture can be switched off through a
 * flag mask.
 */
using UnityEngine;
using WelsaLor.UtilityKit;
using UnityEngine.Events;
using System.Collections;
using System;
using UnityARInterface;

[RequireComponent (typeof (TouchKit))]
public class TouchKitSetup : SingletonBehaviour<TouchKitSetup> {
  public ARController _arController;

  public Transform _trackedObject;

  public float    _rotationScale               = 1f;
  [Range(0f, 0.99f)]
  public float    _rotationDamping             = 0.9f;
  public float    _rotationDeltaMinValueForDrag = 0.5f;
  public float    _rotationSensitivity         = 0.001f;

  [Header("Minimum rotation detection threshold")]
  [Tooltip("Any accumulated rotation value below this is not accounted as swipe rotation")]
  public float    _minAccumulatedRotationValue = 10.0f;

  [System.Serializable]
  public class TapLocationEvent : UnityEvent<Vector2> { }
  public TapLocationEvent _onTapEvent;

  [System.Flags]
  public enum TouchGesture {
    Tap       = 1 << 0,
    Rotation  = 1 << 1,
  };

  /// <summary>
  /// Both gestures start enabled; EnableTouchGesture sets and clears the bits.
  /// </summary>
  TouchGesture _enabledGestures = TouchGesture.Tap | TouchGesture.Rotation;

  TouchKit _touchKit;
  TKOneFingerRotationRecognizer _rotationRecognizer;
  TKTapRecognizer _tapRecognizer;

  float _rotation;
  /// <summary>
  /// Time of the last rotation step; taps within 0.2 seconds of it are dropped.
  /// </summary>
  float _timeStamp;
  float _accumulate;

  public void EnableTap(bool enable) {
    EnableTouchGesture(TouchGesture.Tap, enable);
  }

  public void EnableSwipe(bool enable) {
    EnableTouchGesture(TouchGesture.Rotation, enable);
  }

  /// <summary>
  /// The rotation recognizer reads Camera.main and _trackedObject here, so both must be ready at
  /// Awake.
  /// </summary>
  protected override void Awake() {
    base.Awake();
    _touchKit = GetComponent<TouchKit>();
    SetupRotationRecognizer();
    SetupTapRecognizer();
  }

  /// <summary>
  /// Keeps the rotation pivot at the tracked object's current screen point.
  /// </summary>
  void Update() {
    if (Camera.main != null) {
      _rotationRecognizer.targetPosition = Camera.main.WorldToScreenPoint(_trackedObject.position);
    }
  }

  IEnumerator DragRotation(float deltaRotation) {
    float rotspeed = _rotationScale * deltaRotation;

    // Speed shrinks by the damping factor each frame; a delta of 5 with scale 1 and damping 0.9
    // runs 38 frames and turns about 49 degrees.
    while (Mathf.Abs(rotspeed) > 0.1f) {
      _rotation += rotspeed;
      _arController.rotation = Quaternion.AngleAxis(_rotation, Vector3.up);
      rotspeed *= _rotationDamping;
      yield return null;
    }
  }

  void SetupRotationRecognizer() {
    var gesture = _rotationRecognizer = new TKOneFingerRotationRecognizer();
    gesture.targetPosition = Camera.main.WorldToScreenPoint(_trackedObject.position);
    // Shared by both handlers: a new rotation step stops any running inertia, and a release starts
    // one only when none is recorded.
    Coroutine dragRotation = null;

    gesture.gestureRecognizedEvent += (TKOneFingerRotationRecognizer r) => {
      Vector2 touchPosition = r.touchLocation();
      bool isOverUI = EventSystemExt.IsPointerOverUIObject(touchPosition);
      if (isOverUI) {
        r.reset(); // ignore any event triggered by clicked on UI
      }
      else if (IsTouchGestureEnabled(TouchGesture.Rotation)) {
        if (dragRotation != null) {
          StopCoroutine(dragRotation);
          dragRotation = null;
        }

        if (Input.touchCount > 1) {
          return;
        }
        // Turn strength grows with the finger's distance from the pivot: sensitivity 0.001 at 300
        // pixels gives 0.3, so a delta of 10 adds 3 degrees; at 10 pixels or less nothing turns.
        float value = _rotationSensitivity * (r.targetPosition - touchPosition).magnitude;
        if (value > 1e-2f) {
          _rotation += r.deltaRotation * value;
          _arController.rotation = Quaternion.AngleAxis(_rotation, Vector3.up);
          _accumulate += Mathf.Abs(r.deltaRotation) * (value);
        }
        _timeStamp = Time.realtimeSinceStartup;
      }
    };

    gesture.gestureCompleteEvent += (TKOneFingerRotationRecognizer r) => {
      if (Input.touchCount > 1) {
        r.reset();         // ignore any rotation done when there is multitouch
        _accumulate = 0f;  // don't drag, set it to zero
      } else {
        // The last delta counts toward the gesture total before the swipe threshold check.
        _accumulate += Mathf.Abs(r.deltaRotation);
        if (IsTouchGestureEnabled(TouchGesture.Rotation) &&
            Mathf.Abs(r.deltaRotation) > _rotationDeltaMinValueForDrag) {
          if (dragRotation == null) {
            dragRotation = StartCoroutine(DragRotation(r.deltaRotation));
          }
          _accumulate += (100);  // force to prevent tapping
        }

        // if the accumulation is not beyond the threshold, then don't
        // treat it as a swipe rotation, hence delay the timestamp
        // so that any tap even occurring before this point will not
        // get ignored in the main code.
        if (_accumulate < _minAccumulatedRotationValue) {
          _timeStamp = Time.realtimeSinceStartup - 100;
        }
        _accumulate = 0f;
      }
    };

    TouchKit.addGestureRecognizer(gesture);
  }

  void SetupTapRecognizer() {
    var gesture = _tapRecognizer = new TKTapRecognizer();
    gesture.gestureRecognizedEvent += (r) => {
      if (!IsTouchGestureEnabled(TouchGesture.Tap)) {
        return;
      }

      if (Input.touchCount > 1) {
        r.reset();
        return;
      }

      // A tap right after a rotation step is swallowed, and the stamp is zeroed so the next tap
      // goes through.
      if ((Time.realtimeSinceStartup - _timeStamp) < 0.2f) {
        _timeStamp = 0f;
        return;
      }

      var touchPosition = r.touchLocation();
      bool isOverUI = EventSystemExt.IsPointerOverUIObject(touchPosition);
      if (!isOverUI) {
        _onTapEvent.Invoke(touchPosition);
      }
    };

    TouchKit.addGestureRecognizer(gesture);
  }

  void EnableTouchGesture(TouchGesture gesture, bool enable) {
    // Example: with both bits set (3), disabling Tap leaves 3 & ~1 = 2.
    _enabledGestures = enable ? (_enabledGestures | gesture) : (_enabledGestures & ~gesture);
  }

  bool IsTouchGestureEnabled(TouchGesture touchgesture) {
    return (_enabledGestures & touchgesture) == (touchgesture);
  }
}
