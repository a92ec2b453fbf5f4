/*
 * Sets the CanvasScaler on the same GameObject to scale from a fixed 1080×1920 reference
 * resolution when the component starts.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasScreenSafeArea : MonoBehaviour
{
    private RectTransform _rectTransform;

    private static float DEPEND_W = 1080;
    private static float DEPEND_H = 1920;

    private void ApplySafeArea(Rect area)
    {
        var anchorMin = area.position;
        var anchorMax = area.position + area.size;
        anchorMin.x /= Screen.width;
        anchorMin.y /= Screen.height;
        anchorMax.x /= Screen.width;
        anchorMax.y /= Screen.height;
        _rectTransform.anchorMin = anchorMin;
        _rectTransform.anchorMax = anchorMax;
    }

	private void Start()
	{
		// GetComponent returns null when the GameObject has no CanvasScaler, and the assignment
		// below then throws.
		CanvasScaler scaler = GetComponent<CanvasScaler>();
        // The canvas scales from the design resolution.
        scaler.referenceResolution = new Vector2(DEPEND_W, DEPEND_H);
    }
}
