/*
 * Raises OnPointerEnter with the assigned toggle whenever the pointer enters this object, so
 * listeners can tell which toggle was hovered.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ToggleUIPointerEnterEventForward : MonoBehaviour, IPointerEnterHandler
{
    [SerializeField]
    private Toggle _toggle;

    public event Action<Toggle> OnPointerEnter;

    void IPointerEnterHandler.OnPointerEnter(PointerEventData eventData)
    {
        if (OnPointerEnter != null)
        {
            OnPointerEnter(_toggle);
        }
    }
}
