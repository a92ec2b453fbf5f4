/*
 * Singleton that restyles the rail's mode labels. On enable it reads the colors from the first
 * child's DynamicMenuSettings and hides itself two frames later. ShowCarModes styles every label
 * under that child, with bold highlight colors for the named mode and normal colors for the rest,
 * then shows the object and cancels the pending hide.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using WelsaLor.UtilityKit;

public class MenuRailDynamicText : SingletonBehaviour<MenuRailDynamicText>
{
    DynamicMenuSettings.MenuSettings _currentMenuSettings;

    private void OnEnable()
    {
        _currentMenuSettings = transform.GetChild(0).GetComponent<DynamicMenuSettings>()._menuSettings;
        // This hides itself two frames after enable; ShowCarModes turns it back on and stops that
        // hide.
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
        Transform go = transform.GetChild(0);
        if (go != null)
        {
            // Children are matched by name, so mode X highlights the child named bgcolor_X; an
            // empty name matches no child and leaves every label normal.
            string highlightTextObjectName = "bgcolor_" + highlightedModeName;
            for (int i = 0; i < go.childCount; i++)
            {
                Transform child = go.GetChild(i);
                bool isHighlight = child.name == highlightTextObjectName;

                var colorsSetting = isHighlight ? _currentMenuSettings._highlight : _currentMenuSettings._normal;
                var colorText = colorsSetting._text;

                var text = child.GetChild(0).GetComponent<Text>();
                text.color = colorText;
                text.fontStyle = isHighlight ? FontStyle.Bold : FontStyle.Normal;

                // The background Image takes the text color with its alpha set to zero.
                colorText.a = 0.0f;
                child.GetComponent<Image>().color = colorText;
            }
            go.gameObject.SetActive(true);
        }
        gameObject.SetActive(true);
        // If the object was inactive, SetActive(true) runs OnEnable, which starts a new Disable;
        // stopping the coroutines here cancels that hide as well.
        StopAllCoroutines();
    }
}
