/*
 * Scrolls a RawImage's texture by moving its uvRect each frame at _offsetSpeed UV units per
 * second, so a speed of 0.5 moves through one full tile in 2 s.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(RawImage))]
public class OffsetingImageUI : MonoBehaviour
{
    [SerializeField]
    private Vector2 _offsetSpeed;
    private RawImage _cachedImage;

    void Awake()
    {
        _cachedImage = GetComponent<RawImage>();
    }

    void Update()
    {
        Rect currentRect = _cachedImage.uvRect;
        currentRect.y += _offsetSpeed.y * Time.deltaTime;
        currentRect.x += _offsetSpeed.x * Time.deltaTime;
        _cachedImage.uvRect = currentRect;
    }
}
