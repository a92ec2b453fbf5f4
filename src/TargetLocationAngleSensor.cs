/*
 * Sensor whose areas are angular sectors around this object's up axis, measured from its forward
 * toward its right, 0 to 360 degrees.
 */
using System.Collections.Generic;
using UnityEngine;

public class TargetLocationAngleSensor : TargetLocationSensor
{
    [SerializeField]
    AngleAreaDefinition[] _areas;

    public override IEnumerable<AreaDefinition> GetAreas()
    {
        foreach (AngleAreaDefinition area in _areas) {
            yield return area;
        }
    }

    public override bool IsInsideArea(Vector3 position, AreaDefinition area)
    {
        AngleAreaDefinition angleArea = area as AngleAreaDefinition;
        if (angleArea == null)
            return false;

        Vector3 heading = (position - transform.position).normalized;
        Vector3 projectedPos = Vector3.ProjectOnPlane(heading, transform.up);
        // A target straight right gives 90, straight left gives 360 - 90 = 270, and straight
        // behind gives 180; Repeat keeps the result in [0, 360).
        float fAngle = Angle360(transform.forward, projectedPos, transform.right);
        fAngle = Mathf.Repeat(fAngle, 360);

        // MinAngle above MaxAngle marks a sector that wraps through 0: Min 315 and Max 45 accept
        // 350 and 10 but not 90. Min is inclusive and Max exclusive in both branches.
        if (angleArea.MinAngle > angleArea.MaxAngle)
            return fAngle >= angleArea.MinAngle || fAngle < angleArea.MaxAngle;
        else
            return fAngle >= angleArea.MinAngle && fAngle < angleArea.MaxAngle;
        
	}

    private float Angle360(Vector3 from, Vector3 to, Vector3 right)
    {
        float angle = Vector3.Angle(from, to);
        return (Vector3.Angle(right, to) > 90f) ? 360f - angle : angle;
    }

    void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.green;
        Gizmos.DrawRay( transform.position, transform.forward * 3f);

        foreach (var area in _areas)
        {
            Gizmos.color = area.GizmoColor;
            // Euler(0, angle, 0) turns forward about world Y toward right for positive angles,
            // matching the measurement when the sensor's up is world up.
            Gizmos.DrawRay(transform.position, Quaternion.Euler(0, area.MinAngle, 0) * transform.forward * 4f);
            Gizmos.DrawRay(transform.position, Quaternion.Euler(0, area.MaxAngle, 0) * transform.forward * 4f);

            Color areaColor = area.GizmoColor;
            areaColor.a = 0.25f;
        }
    }
}
