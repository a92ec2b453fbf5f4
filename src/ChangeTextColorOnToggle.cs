/*
 * Colors the Text on this GameObject by a Toggle's state, once in Awake from the toggle's current
 * value and again on each RefreshColorState call.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class ChangeTextColorOnToggle : MonoBehaviour
{
    [SerializeField]
    private Toggle _targetToggle;

    [SerializeField]
    private Color32 _toggleOnColor;
    [SerializeField]
    private Color32 _toggleOffColor;

    private void Awake()
    {
        RefreshColorState(_targetToggle.isOn);
    }

    public void RefreshColorState(bool isOn)
    {
        GetComponent<Text>().color = isOn ? _toggleOnColor : _toggleOffColor;
    }
}
