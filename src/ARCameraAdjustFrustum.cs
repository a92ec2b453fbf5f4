/*
 * Runs after updates each frame and fits the main camera's clip planes around the content. With
 * planes visible it uses wide fixed limits; otherwise it takes the nearest and farthest view
 * depths of the active objects of interest, pads them by the borders, and adds 2 more when the car
 * engine component is enabled.
 */
using UnityEngine;
using UnityARInterface;

public class ARCameraAdjustFrustum : MonoBehaviour {
  public BELVIRIA_ARPlaneVisualizer _planeVisualizer;
  public GameObject[]          _objectsOfInterest;
  public CarEngine             _carEngine;
  const  float                 _nearFailSafe = 1e-2f;
  const  float                 _farFailSafe  = 416.0f;
  const  float                 _margin       = 10.0f;

  public float _nearBorder = 1.0f;
  public float _farBorder  = 10.0f;

  void LateUpdate() {
    UpdateCameraFrustumPlanes();
  }

  void UpdateCameraFrustumPlanes() {
    var camera  = Camera.main;
    var camPos  = camera.transform.position;
    var minDist = float.MaxValue;
    var maxDist = float.MinValue;

    if (_planeVisualizer.ArePlanesVisible) {
      minDist = _nearFailSafe;
      maxDist = _farFailSafe;
    } else {
      foreach (var obj in _objectsOfInterest) {
        if (!obj.activeInHierarchy) {
          continue;
        }
        var objPos   = obj.transform.position;
        var diff     = objPos - camPos;
        // Depth along the view axis, which is how clip planes are measured; objects at or behind
        // the camera are skipped.
        var distance = Vector3.Dot(diff, camera.transform.forward);

        if (distance <= 0f) {
          continue;
        }
        minDist = Mathf.Min(minDist, distance);
        maxDist = Mathf.Max(maxDist, distance);
      }

      if (maxDist < minDist) {
        if (minDist >= float.MaxValue) {
          minDist = _nearFailSafe;
          maxDist = _farFailSafe;
        } else {
          maxDist = minDist + _farBorder;
        }
      }
    }

    float headlightExtend = 0f;
    if (_carEngine.enabled) {
      headlightExtend = 2f;
    }

    // Example: depths 3 and 7 with borders 1 and 10 give near 2 and far 17 when the engine is off,
    // and near 0.01 (clamped) and far 19 when it is on.
    camera.nearClipPlane = Mathf.Max(_nearFailSafe, minDist - _nearBorder - headlightExtend);
    camera.farClipPlane  = maxDist + _farBorder + headlightExtend;
  }
}
