/*
 * Area-driven visual mode with Front, Middle and Rear sub-states. While enabled it listens to the
 * location sensor: a null area resets the sub-state, and any other area switches to the sub-state
 * of the same name. Each _Enter/_Exit coroutine runs that state's transitions and waits its
 * EnterTime or ExitTime.
 */
using System.Collections;
using UnityEngine;

public class FrontMiddleRearVisualMode : BaseAreaVisualMode
{
    protected override void OnEnable()
    {
        base.OnEnable();
        _locationSensor.OnAreaChanged += OnAreaChanged;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        _locationSensor.OnAreaChanged -= OnAreaChanged;
    }

    void OnAreaChanged(AreaDefinition area)
    {
        if (area == null)
        {
            ResetState();
            return;
        }

        ChangeModeState(area.Name);
    }

    IEnumerator Front_Enter()
    {
        yield return State_EnterCoroutine();
    }

    IEnumerator Front_Exit()
    {
        yield return State_ExitCoroutine();
    }

    IEnumerator Middle_Enter()
    {
        yield return State_EnterCoroutine();
    }

    IEnumerator Middle_Exit()
    {
        yield return State_ExitCoroutine();
    }

    IEnumerator Rear_Enter()
    {
        yield return State_EnterCoroutine();
    }

    IEnumerator Rear_Exit()
    {
        yield return State_ExitCoroutine();
    }
}
