/*
 * Clears the attached trail on enable and whenever the object moves over MaxDistance between
 * frames.
 */
using UnityEngine;

[RequireComponent(typeof(TrailRenderer))]
public class TrailClear : MonoBehaviour {
    private const float MaxDistance = 0.1f;

    private TrailRenderer _trailRenderer;

    private Vector3 _prevPos;
    private float _deltaPos;

    private Vector3 _initialPos;

    private void Awake() {
        _initialPos = transform.localPosition;
        _trailRenderer = GetComponent<TrailRenderer>();
    }

    private void OnEnable() {
        // Requires a parent; for example, a starting local position of (0,1,0) and a current one
        // of (0,0,0) puts the parent at (0,1,0).
        transform.parent.localPosition = _initialPos - transform.localPosition;
        _trailRenderer.Clear();
    }

    private void LateUpdate() {
        _deltaPos = Vector3.Distance(transform.position, _prevPos);
        // A jump over 0.1 units within one frame clears the trail.
        if (_deltaPos > MaxDistance) _trailRenderer.Clear();
        _prevPos = transform.position;
    }
}
