/*
 * Tints a label and a button while a pointer is held down on them, and raises events on press and
 * on release.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class PressButtonUI : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    /// <summary>
    /// Pairs a graphic with the color it shows at rest and the color it shows while pressed.
    /// </summary>
    [Serializable]
    public class TintTarget
    {
        public Color defaultColor;
        public Color pressColor;
        public MaskableGraphic target;
    }

    [SerializeField]
    private TintTarget _labelTint;

    [SerializeField]
    private TintTarget _buttonTint;

    public event Action OnPointerDownEvent;
    public event Action OnPointerUpEvent;

    public void OnPointerDown(PointerEventData eventData)
    {
        // Listeners run before the tint changes, in both handlers.
        if (OnPointerDownEvent != null)
        {
            OnPointerDownEvent();
        }

        _labelTint.target.color = _labelTint.pressColor;
        _buttonTint.target.color = _buttonTint.pressColor;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        if (OnPointerUpEvent != null)
        {
            OnPointerUpEvent();
        }

        // Release always restores the rest colors, whatever colors were set in the meantime.
        _labelTint.target.color = _labelTint.defaultColor;
        _buttonTint.target.color = _buttonTint.defaultColor;
    }
}
