/*
 * Each frame after updates, moves to the target's world position plus a fixed offset.
 */
using UnityEngine;

public class FollowObject : MonoBehaviour {
  [SerializeField]
  private Transform _followMe;
  [SerializeField]
  private Vector3 _offset;

  void LateUpdate() {
    transform.position = _followMe.position + _offset;
  }
}
