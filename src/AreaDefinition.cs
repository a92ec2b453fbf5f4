/*
 * Serializable area records: a named base with a gizmo colour, plus a trigger-collider variant and
 * a min/max angle variant.
 */
using System;
using UnityEngine;

[Serializable]
public class AreaDefinition
{
    public string Name;
    public Color GizmoColor;
}

[Serializable]
public class TriggerAreaDefinition : AreaDefinition
{
    public Collider Trigger;
}

[Serializable]
public class AngleAreaDefinition : AreaDefinition
{
    public float MinAngle;
    public float MaxAngle;
}
