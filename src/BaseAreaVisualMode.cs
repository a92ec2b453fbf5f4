/*
 * Base for car visual modes that react to location areas: enabling it shows its root object and,
 * when common info entries exist, sends them to the UI; disabling hides the object and clears that
 * info.
 */
using I2.Loc;
using WelsaLor.UtilityKit;
using UnityEngine;

public class BaseAreaVisualMode : CarVisualMode {

    [SerializeField]
    protected GameObject _activateGameObject;

    [SerializeField]
    protected System.Collections.Generic.List<StateInfo> _commonInfoSets = new System.Collections.Generic.List<StateInfo>();
	
    protected virtual void OnEnable()
    {
        _activateGameObject.SetActive(true);
        if( _commonInfoSets.Count > 0 )
        {
            UIScreenController.Instance.SetExplorationInfo(_commonInfoSets.ToArray());
        }
    }

    protected virtual void OnDisable()
    {
        _activateGameObject.SetActive(false);
        if (UIScreenController.Instance != null)
        {
            UIScreenController.Instance.ClearExplorationInfo(false);
        }
    }
}
