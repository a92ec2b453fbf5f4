using UnityEngine;
using UnityARInterface;

/// <summary>
/// Fades child lens flares by camera distance through a curve.
/// </summary>
public class LensFlareAttenuation : MonoBehaviour {
  public Camera          _camera;
  public ARController    _arcontroller;
  public AnimationCurve  _curve;
  public float           _scaleBrightness;
  public float           _brightness;
  LensFlare[]            _flares;

  void Awake() {
    _flares = GetComponentsInChildren<LensFlare>();
  }

  /// <summary>
  /// Hiding the object can leave a flare showing its last brightness, so it is set to zero.
  /// </summary>
  void OnDisable() {
    // for the cases where lensflare not updated after disabled as gameobject
    SetBrightness(0.0f);
  }

  void Update() {
    var distance = (_camera.transform.position - transform.position).magnitude;
    // The curve takes world distance; the controller scale plays no part here.
    var value    = _scaleBrightness * _brightness * _curve.Evaluate(distance);
    SetBrightness(value);
  }

  void SetBrightness(float brightness) {
    foreach (var flare in _flares) {
      flare.brightness = brightness;
    }
  }
}
