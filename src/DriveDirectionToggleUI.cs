/*
 * Shows which drive direction a toggle selects: forward is lit when the toggle is on and reverse
 * when it is off, each through its background alpha and a pair of child objects.
 */
using UnityEngine;
using UnityEngine.UI;

public class DriveDirectionToggleUI : MonoBehaviour
{
    [SerializeField]
    private ElementConfig _forwardElement;
    [SerializeField]
    private ElementConfig _reverseElement;
    [SerializeField]
    private Toggle _toggle;

    [System.Serializable]
    public class ElementConfig
    {
        public Image background;
        public float backgroundOnAlphaValue;
        public float backgroundOffAlphaValue;
        public GameObject childOn;
        public GameObject childOff;
    }

    public void RefreshDirectionUI()
    {
        SetElementOn(_forwardElement, _toggle.isOn);
        SetElementOn(_reverseElement, !_toggle.isOn);
    }

    /// <summary>
    /// Only the alpha changes and the background keeps its RGB, while childOn and childOff always
    /// take opposite states.
    /// </summary>
    private void SetElementOn(ElementConfig element, bool isOn)
    {
        Color currentColor = element.background.color;
        currentColor.a = isOn ? element.backgroundOnAlphaValue : element.backgroundOffAlphaValue;
        element.background.color = currentColor;

        element.childOn.SetActive(isOn);
        element.childOff.SetActive(!isOn);
    }
}
