/*
 * Insets a RectTransform once in Awake, but only when the safe area is smaller than the full
 * screen. The margins are either fixed values or are derived from the safe area's share of the
 * screen, measured in units of the parent CanvasScaler's reference resolution.
 */
using UnityEngine;
using UnityEngine.UI;

public class RectTransformWithSafeAreaMargings : MonoBehaviour
{
    [SerializeField]
    private bool _useAbsoluteMargin;

    [SerializeField]
    private bool _useOverrideSafeAreaSize;

    [SerializeField]
    private Vector2 _absoluteMarginSize = Vector2.zero;

    [SerializeField]
    private Vector2 _overrideSafeAreaSize = Vector2.zero;

    void Awake()
    {
        if(!IsUsingSafeArea())
        {
            return;
        }

        RectTransform trs = GetComponent<RectTransform>();
        if(_useAbsoluteMargin)
        {
            // The x component sets the left and right margins, and y sets the top and bottom ones.
            SetRect(trs, _absoluteMarginSize.x, _absoluteMarginSize.y, _absoluteMarginSize.x, _absoluteMarginSize.y);
        }
        else
        {
            CanvasScaler scaler = GetComponentInParent<CanvasScaler>();
            Vector2 safeAreaSize = new Vector2(Screen.safeArea.width, Screen.safeArea.height);

            if(_useOverrideSafeAreaSize)
            {
                // The override is compared with Screen.width and Screen.height, so it is given in
                // screen pixels.
                safeAreaSize = _overrideSafeAreaSize;
            }
            
            float leftRightMargin = 0f;
            if(safeAreaSize.x != Screen.width)
            {
                float xRatio = safeAreaSize.x / Screen.width;
                // Half the missing fraction is applied to each side. For example, with a
                // reference width of 1080 and a safe area that is 90% of the screen, each side
                // gets 54.
                leftRightMargin = (scaler.referenceResolution.x - (scaler.referenceResolution.x * xRatio)) * 0.5f;
            }

            float topBottomMargin = 0f;
            if(safeAreaSize.y != Screen.height)
            {
                float yRatio = safeAreaSize.y / Screen.height;
                // For example, a reference height of 1920 with a safe area 2200 pixels tall on a
                // 2400 pixel screen gives a ratio near 0.917 and a margin of 80 at the top and at
                // the bottom.
                topBottomMargin = (scaler.referenceResolution.y - (scaler.referenceResolution.y * yRatio)) * 0.5f;
            }
            SetRect(trs, leftRightMargin, topBottomMargin, leftRightMargin, topBottomMargin);
        }        
    }

    private static void SetRect(RectTransform trs, float left, float top, float right, float bottom)
    {
        trs.offsetMin = new Vector2(left, bottom);
        // offsetMax is measured from the top-right corner, so the margins are negated to move the
        // edges inwards.
        trs.offsetMax = new Vector2(-right, -top);
    }

    private static bool IsUsingSafeArea()
    {
        return (Screen.safeArea.width != Screen.width || Screen.safeArea.height != Screen.height);
    }
}
