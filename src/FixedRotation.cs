/*
 * Keeps the world rotation captured at Start, reapplying it after every frame's updates.
 */
using UnityEngine;

public class FixedRotation : MonoBehaviour {
  Quaternion _rotation;

  void Start() {
    _rotation = transform.rotation;
  }

  void LateUpdate() {
    transform.rotation = _rotation;
  }
}
