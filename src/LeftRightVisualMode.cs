/*
 * While enabled, follows the location sensor's area changes and switches to the sub-state named
 * after the area; the Left and Right coroutines each run that state's transitions, then wait its
 * EnterTime or ExitTime.
 */
using System.Collections;
using UnityEngine;

/// <summary>
/// Area names must be Left or Right; a null area resets the sub-state.
/// </summary>
public class LeftRightVisualMode : BaseAreaVisualMode
{

    protected override void OnEnable()
    {
        base.OnEnable();

        // Subscribed after base.OnEnable and removed in OnDisable, so repeated enabling never
        // stacks handlers.
        _locationSensor.OnAreaChanged += OnAreaChanged;
    }
	
    protected override void OnDisable()
    {
        base.OnDisable();

        _locationSensor.OnAreaChanged -= OnAreaChanged;
    }

    void OnAreaChanged( AreaDefinition area )
    {
        if (area == null)
        {
            ResetState();
            return;
        }

        ChangeModeState(area.Name);
    }

    IEnumerator Left_Enter()
    {
        yield return State_EnterCoroutine();
    }

    IEnumerator Left_Exit()
    {
        yield return State_ExitCoroutine();
    }

    IEnumerator Right_Enter()
    {
        yield return State_EnterCoroutine();
    }

    IEnumerator Right_Exit()
    {
        yield return State_ExitCoroutine();
    }
}
