/*
 * Singleton that picks the AR controller's scale from a fixed list. A fractional position in that
 * list is moved by the mouse wheel or a two-finger pinch, clamped to the list's range and rounded
 * to the nearest entry. That entry is applied to the controller, mirrored in the cursor size and
 * shown on the resize menu. It starts at entry 2, which is scale 5.
 */
using UnityEngine;
using WelsaLor.UtilityKit;
using UnityARInterface;

public class TouchScale : SingletonBehaviour<TouchScale> {
  public const int   FirstActiveIndex     = 2;

  public ARController _ARController;
  public GameObject   _cursor; // position marker
  public float        maxScale            = 1f;
  public float        minScale            = 24f;

  public static readonly float[] AvailableModelScales = new float[] {
    1f, 3.0f, 5.0f, 10.0f, 18.0f
  };

  const float         _zoomMouseSensitivity    = 5.0f;
  const float         _zoomTouchSensitivity    = 0.005f;
  /// <summary>
  /// Kept fractional so small wheel or pinch steps add up before a different entry is reached.
  /// </summary>
  float               _scaleIndex;
  Vector2             _touch0Position;
  Vector2             _touch1Position;
  float               _touchDistance;

  protected override void Awake() {
    base.Awake();
    SetScale(FirstActiveIndex);
  }

  void Update() {
    float sensitivity = Input.GetAxisRaw("Mouse ScrollWheel") * _zoomMouseSensitivity;

    // zooming pinch on touchscreen
    if (Input.touchCount == 2) {
      if (EventSystemExt.IsPointerOverUIObject(Input.GetTouch(0).position) ||
          EventSystemExt.IsPointerOverUIObject(Input.GetTouch(1).position)) {
        return; // ignore any UI touch actions (zoom)
      }
      var touch0    = Input.GetTouch(0);
      var touch1    = Input.GetTouch(1);

      // zooming can start with 0f on one finger touch moves
      // wait until both fingers on screen to get this ready
      if (touch0.phase == TouchPhase.Began || touch1.phase == TouchPhase.Began) {
        _touchDistance = (touch0.position - touch1.position).magnitude;
        sensitivity = 0f;
      } else {
        var dist       = (touch0.position - touch1.position).magnitude;
        // Spreading the fingers from 200 to 300 pixels gives -0.5, moving toward earlier entries;
        // a wheel value of 0.1 gives +0.5.
        sensitivity    = (_touchDistance - dist) * _zoomTouchSensitivity;
        _touchDistance = dist;
      }
    }

    if (sensitivity != 0f) {
      _scaleIndex  = Mathf.Clamp(_scaleIndex + sensitivity, 0, AvailableModelScales.Length - 1);
      var index    = FindNearestIndex(AvailableModelScales, _scaleIndex);
      SetScalePrivate(AvailableModelScales[index]);
      ShowScaleOnResizeMenu(index);
    }
  }

  void ShowScaleOnResizeMenu(int index) {
    var menu = UIScreenController.Instance.GetComponentInChildren<ResizeMenuUIScreen>();
    if (menu != null) {
      menu.SetScaleIndex(index);
    }
  }

  /// <summary>
  /// Sets the position to a whole index without updating the resize menu; an index outside the list
  /// throws.
  /// </summary>
  public void SetScale(int scaleIndex) {
    _scaleIndex = scaleIndex;
    SetScalePrivate(AvailableModelScales[scaleIndex]);
  }

  public int GetCurrentScale() {
    return FindNearestIndex(AvailableModelScales, _scaleIndex);
  }

  void SetScalePrivate(float value) {
    _ARController.scale = value;
    CorrectCursorSize();
  }

  void CorrectCursorSize() {
    // Cursor width and height are a tenth of the scale, so 0.5 at scale 5, and depth is kept.
    float scale = 0.1f * _ARController.scale;
    _cursor.transform.localScale = new Vector3(scale, scale, _cursor.transform.localScale.z);
  }

  /// <summary>
  /// Halfway positions follow Mathf.RoundToInt's round-to-even rule, so 2.5 picks 2 and 3.5 picks
  /// 4; a null or empty list gives 0.
  /// </summary>
  int FindNearestIndex(float[] array, float value) {
    if (array == null || array.Length == 0) {
      return 0;
    }
    // Rounds to the nearest index, so a position of 2.9 picks index 3.
    int nearest = Mathf.Clamp(Mathf.RoundToInt(value), 0, array.Length - 1);
    return nearest;
  }
}
