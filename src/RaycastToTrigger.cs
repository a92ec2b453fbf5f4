/*
 * Holds an Inspector-set car mode and a CarModeStateEvent and exposes both read-only; it never
 * raises the event itself.
 */
using UnityEngine;

public class RaycastToTrigger : MonoBehaviour
{
    [SerializeField] private CarModeController.CarModeState _targetCarModeState;
    [SerializeField] private CarModeController.CarModeStateEvent _onInputStateChange = new CarModeController.CarModeStateEvent();

    public CarModeController.CarModeState TargetCarModeState
    {
        get { return _targetCarModeState; }
    }

    public CarModeController.CarModeStateEvent OnInputStateChange
    {
        get { return _onInputStateChange; }
    }
}
