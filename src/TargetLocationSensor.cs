/*
 * Base for sensors that report which area a target transform is in. Each frame it tests the target
 * against the subclass's areas in order and raises OnAreaChanged when the first matching area
 * differs from the last one. A target inside this object's own child collider clears the area and
 * raises the event with null.
 */
using System.Collections.Generic;
using UnityEngine;

public abstract class TargetLocationSensor : MonoBehaviour
{
    [SerializeField]
    Transform _target;

    AreaDefinition _currentArea;
    Collider _collider;
    public event System.Action<AreaDefinition> OnAreaChanged;

    void Update()
    {
        CalculateCurrentArea();
        // The collider is looked up after the check, including inactive children, so the first
        // frame tests without it.
        _collider = GetComponentInChildren<Collider>(true);
    }

    void CalculateCurrentArea()
    {
        if (IsInsideCollider(_target.position))
        {
            if (_currentArea != null)
            {
                if (OnAreaChanged != null)
                {
                    OnAreaChanged(null);
                }
                _currentArea = null;
            }
            return;
        }

        // When no area contains the target, the previous area is kept and nothing is raised.
        foreach (var area in GetAreas())
        {
            if (IsInsideArea(_target.position, area))
            {
                if (_currentArea != area && OnAreaChanged != null)
                {
                    OnAreaChanged(area);
                }
                _currentArea = area;
                break;
            }
        }
    }

    protected bool IsInsideCollider(Vector3 position)
    {
        if (_collider == null) { return false; }

        return _collider.bounds.Contains(position);
    }

    public AreaDefinition GetCurrentArea()
    {
        return _currentArea;
    }


    public void ResetCurrentArea()
    {
        _currentArea = null;
    }
    public abstract IEnumerable<AreaDefinition> GetAreas();
    public abstract bool IsInsideArea(Vector3 position, AreaDefinition area);
}
