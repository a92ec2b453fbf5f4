/*
 * Enabling the component applies each listed object's configured active state. Disabling it, while
 * _revertOnDisable is set, applies the opposite state to each one.
 */
using UnityEngine;

public class GameObjectSet : MonoBehaviour
{
    [System.Serializable]
    public class Set
    {
        public GameObject _go;
        public bool _active = true;

        public void SetActive(bool active)
        {
            if (_go != null)
            {
                // Passing false inverts the configured state rather than just deactivating the
                // object, and null entries are skipped.
                _go.SetActive(active ? _active : !_active);
            }
        }
    }

    public string _comment;
    public Set[] _set;
    public bool _revertOnDisable = true;

    void OnEnable()
    {
        foreach(var set in _set)
        {
            set.SetActive(true);
        }
    }

    void OnDisable()
    {
        if (_revertOnDisable)
        {
            foreach (var set in _set)
            {
                set.SetActive(false);
            }
        }
    }
}
