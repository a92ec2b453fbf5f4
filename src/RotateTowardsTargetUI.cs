/*
 * Turns an image around its Z axis so it points from the screen center towards a world target, and
 * swaps its sprite when told whether the target is visible.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class RotateTowardsTargetUI : MonoBehaviour
{
    [SerializeField]
    private Camera _centralCamera;

    [SerializeField]
    private Transform _targetTransform;

    [SerializeField]
    private float _rotationSpeed = 1f;

    [SerializeField]
    private Sprite _targetVisibleSprite;

    [SerializeField]
    private Sprite _targetInvisibleSprite;
    private Image _cachedImage;

    void Awake()
    {
        _cachedImage = GetComponent<Image>();
    }

    void Update()
    {
        var dir = Camera.main.WorldToViewportPoint(_targetTransform.position);
        Vector3 dir2 = dir - new Vector3(0.5f, 0.5f);
        // Viewport coordinates span 0 to 1, so subtracting 0.5 centers them: a target at (1, 0.5)
        // gives an angle of 0, and one at (0.5, 1) gives 90.
        float angle = Mathf.Atan2(dir2.y, dir2.x) * Mathf.Rad2Deg;
        Quaternion desiredRotation = Quaternion.AngleAxis(angle, Vector3.forward);
        // Slerp with deltaTime times speed closes part of the remaining gap each frame, so the
        // image turns fast at first and slows as it nears the angle.
        transform.rotation = Quaternion.Slerp(transform.rotation, desiredRotation, Time.deltaTime * _rotationSpeed);
    }

    public void SetTargetVisibility(bool isVisible)
    {
        if (_cachedImage != null)
        {
            _cachedImage.sprite = isVisible ? _targetVisibleSprite : _targetInvisibleSprite;
        }
    }
}
