/*
 * Sensor whose areas are collider boxes: a position is inside an area when it lies in the
 * axis-aligned world bounds of the area's trigger, so rotated or non-box colliders count a larger
 * region than their shape. Areas are checked in array order.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetLocationBoundsSensor : TargetLocationSensor
{
    [SerializeField]
    TriggerAreaDefinition[] _areas;

    public override IEnumerable<AreaDefinition> GetAreas()
    {
        foreach (TriggerAreaDefinition area in _areas)
        {
            yield return area;
        }
    }

    public override bool IsInsideArea(Vector3 position, AreaDefinition area)
    {
        TriggerAreaDefinition triggerArea = area as TriggerAreaDefinition;
        if( triggerArea == null )
            return false;

        return triggerArea.Trigger.bounds.Contains(position);
    }

    void OnDrawGizmosSelected()
    {
        foreach (var hitArea in _areas)
        {
            Color areaColor = hitArea.GizmoColor;
            areaColor.a = 0.25f;
            Gizmos.color = areaColor;
            // The translucent fill and the opaque outline show the same bounds the test uses.
            Gizmos.DrawCube(hitArea.Trigger.bounds.center, hitArea.Trigger.bounds.size);

            Gizmos.color = hitArea.GizmoColor;
            Gizmos.DrawWireCube(hitArea.Trigger.bounds.center, hitArea.Trigger.bounds.size);
        }
    }
}
