/*
 * Shows one of several states as a group of toggles, starting from
 * ARExperienceController.Instance.AvailableLanguageIndex each time it is enabled, and reports
 * clicks through a C# event and a UnityEvent.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.Events;
using UnityEngine.EventSystems;

[RequireComponent(typeof(ToggleGroup))]
public class StatesButtonUI : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private Toggle[] _stateToggles;
    private ToggleGroup _toggleGroup;

    /// <summary>
    /// -1 matches no index, so the first valid SetState always applies.
    /// </summary>
    private int _currentStateIndex = -1;


    public event Action OnClick;

    public UnityEvent _onClick;

    void Awake()
    {
        _toggleGroup = GetComponent<ToggleGroup>();

        foreach (Toggle toggle in _stateToggles)
        {
            _toggleGroup.RegisterToggle(toggle);
        }
    }

    void OnEnable()
    {
        SetState(ARExperienceController.Instance.AvailableLanguageIndex);
    }

    public void SetState(int stateIndex)
    {
        // Repeating the current index and passing an out-of-range value both leave the toggles
        // untouched.
        if (_currentStateIndex != stateIndex)
        {
            if (stateIndex >= 0 && stateIndex < _stateToggles.Length)
            {
                _stateToggles[stateIndex].isOn = true;
                _toggleGroup.NotifyToggleOn(_stateToggles[stateIndex]);
                _currentStateIndex = stateIndex;
                Debug.LogFormat("Switching {0} state to {1} ({2})", name, _stateToggles[stateIndex].name, stateIndex);
            }
        }
    }

    /// <summary>
    /// A click only raises the events; changing the state is left to SetState.
    /// </summary>
    public void OnPointerClick(PointerEventData eventData)
    {
        if (OnClick != null)
        {
            OnClick();
        }

        _onClick.Invoke();
    }
}
