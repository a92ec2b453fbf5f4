/*
 * Area-driven visual mode with no sub-state methods of its own: sensor areas switch the sub-state
 * by name, and a null area resets it.
 */
using UnityEngine;

public class GenericAreaVisualMode : BaseAreaVisualMode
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
}
