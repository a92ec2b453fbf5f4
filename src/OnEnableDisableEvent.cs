using UnityEngine;
using UnityEngine.Events;

/// <summary>
/// Sends an event, when becomes enabled/disabled.
/// </summary>
public class OnEnableDisableEvent : MonoBehaviour
{
    public UnityEvent _onEnable;
    public UnityEvent _onDisable;

    void OnEnable()
    {
        // A UnityEvent with no listeners does nothing when invoked.
        _onEnable.Invoke();
    }

    void OnDisable()
    {
        _onDisable.Invoke();
    }
}
