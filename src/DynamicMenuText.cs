using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class DynamicMenuText : MonoBehaviour
{
    public MeshRenderer _materialMenuDots;
    public MeshRenderer _materialMenuDotsIntro;
    public MeshRenderer _materialMenuHighlight;

    DynamicMenuSettings.MenuSettings _currentMenuSettings;

    /// <summary>
    /// Starting the coroutine here lets the object run for two frames before it hides itself;
    /// ShowCarModes turns it back on when a mode is shown and stops that hide.
    /// </summary>
    private void OnEnable()
    {
        // a little bug in colors if this runs (Text Mesh Pro)
        StartCoroutine(Disable());
    }

    IEnumerator Disable()
    {
        yield return null;
        yield return null;
        gameObject.SetActive(false);
    }

    public void ShowCarModes(string highlightedModeName)
    {
        // Child 1 is always hidden and child 0 holds one TextMeshPro per mode, named "text_" plus
        // the mode name.
        Transform go = transform.GetChild(1);
        if (go != null)
        {
            go.gameObject.SetActive(false);
        }

        go = transform.GetChild(0);
        if (go != null)
        {
            SetCurrentSettings(go.GetComponent<DynamicMenuSettings>()._menuSettings);

            string highlightTextObjectName = "text_" + highlightedModeName;
            for (int i = 0; i < go.childCount; i++)
            {
                Transform child = go.GetChild(i);
                bool isHighlight = child.name == highlightTextObjectName;

                var colorsSetting = isHighlight ? _currentMenuSettings._highlight : _currentMenuSettings._normal;
                var colorText = colorsSetting._text;

                var tmpText = child.GetComponent<TextMeshPro>();
                tmpText.color = colorText;
                // The underline flag is set or cleared with bit masks so that any other font style
                // flags stay as they are.
                tmpText.fontStyle = isHighlight ? tmpText.fontStyle | FontStyles.Underline : tmpText.fontStyle & ~FontStyles.Underline;

                // Only the tint of the background child gets alpha 0; the text keeps the full
                // alpha from the settings.
                colorText.a = 0.0f;
                // workaround with this +backgroundmaterial+ child, becasue the dynamic menu text cares about the alpha value, but the shared material sets it to 1.0f at the end.
                child.GetChild(0).GetComponent<Renderer>().material.SetColor("_TintColor", colorText);
            }
            go.gameObject.SetActive(true);
        }
        gameObject.SetActive(true);
        StopAllCoroutines();
    }

    /// <summary>
    /// The dot and highlight materials read from .material, so each renderer gets its own instance
    /// and the shared asset is not changed.
    /// </summary>
    void SetCurrentSettings(DynamicMenuSettings.MenuSettings menuSettings)
    {
        _currentMenuSettings = menuSettings;
        _materialMenuDots.material.color = _currentMenuSettings._normal._background;
        _materialMenuDotsIntro.material.color = _currentMenuSettings._normal._background;
        _materialMenuHighlight.material.color = _currentMenuSettings._highlight._background;
    }
}
