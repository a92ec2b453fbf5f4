/*
 * A car presentation mode with named sub-states, each tied to lists of transitions that toggle
 * objects, drive Animator parameters or set animation values. Awake builds a string-keyed
 * StateMachine from the inspector's state definitions plus "None". EnterState and ExitState run
 * the mode-wide lists at once, while subclasses call ChangeModeState with a sub-state name, and
 * their _Enter/_Exit coroutines run that state's delayed transitions and wait its EnterTime or
 * ExitTime.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using WelsaLor.StatesKit;
using WelsaLor.UtilityKit;
using UnityEngine;

public class CarVisualMode : MonoBehaviour
{
    /// <summary>
    /// Term keys for a title and a description, sent in arrays to
    /// UIScreenController.SetExplorationInfo.
    /// </summary>
    [Serializable]
    public class StateInfo
    {
        [I2.Loc.TermsPopup("")] public string TitleKey;
        [I2.Loc.TermsPopup("")] public string DescriptionKey;
    }

    /// <summary>
    /// Name must match the area names a subclass passes to ChangeModeState; EnterTime and ExitTime
    /// are waits after the transitions start, not transition delays.
    /// </summary>
    [Serializable]
    public class StateDefinition
    {
        public string Name;
        public float EnterTime;
        public float ExitTime;

        public List<VisualModeTransition> EnterTransitions = new List<VisualModeTransition>();
        public List<VisualModeTransition> ExitTransitions = new List<VisualModeTransition>();
        public List<StateInfo> InfoSets = new List<StateInfo>();
    }

    [SerializeField]
    protected TargetLocationSensor _locationSensor;

    [SerializeField]
    List<StateDefinition> _states = new List<StateDefinition>();
    /// <summary>
    /// Mode-wide lists, run immediately by EnterState and ExitState, so their Delay values are not
    /// applied.
    /// </summary>
    [SerializeField]
    List<VisualModeTransition> _enterMode = new List<VisualModeTransition>();
    [SerializeField]
    List<VisualModeTransition> _exitMode = new List<VisualModeTransition>();

    StateMachine _stateMachine;

    protected StateDefinition _currentStateDefinition;
    protected StateDefinition _previousStateDefinition;

    void Awake()
    {
        _stateMachine = StateMachine.Initialize(this, "None");

        foreach (StateDefinition stateDefinition in _states)
        {
            _stateMachine.CreateState(stateDefinition.Name);
        }
    }

    public void ResetState()
    {
        // Clearing the sensor's area lets it report the current area again on its next update,
        // which restarts the sub-state.
        State_Exit();
        _locationSensor.ResetCurrentArea();
        _stateMachine.ChangeState("None", StateTransition.Overwrite);
    }

    public void EnterState()
    {
        foreach (VisualModeTransition transition in _enterMode)
        {
            TransitionExecute(transition);
        }
    }

     public void ExitState()
    {
        foreach (VisualModeTransition transition in _exitMode)
        {
            TransitionExecute(transition);
        }
    }

    protected void ChangeModeState(string stateName)
    {
        // Find returns null for a name with no definition, and State_Enter then does nothing.
        _currentStateDefinition = _states.Find((StateDefinition state) => { return state.Name == stateName; });

        _stateMachine.ChangeState(stateName);
        // Updated only after ChangeState returns, so during that call it still holds the state
        // being left, which is what State_Exit reads.
        _previousStateDefinition = _currentStateDefinition;
    }

    protected void State_Enter()
    {
        if (_currentStateDefinition == null)
            return;

        foreach (VisualModeTransition transition in _currentStateDefinition.EnterTransitions)
        {
            // Each transition gets its own coroutine, so delays count in parallel from now: delays
            // 0.5 and 1 fire at 0.5 s and 1 s, not 1.5 s.
            StartCoroutine(TransitionDelay(transition));
        }

        if( _currentStateDefinition.InfoSets.Count > 0 )
        {
            UIScreenController.Instance.SetExplorationInfo(_currentStateDefinition.InfoSets.ToArray());
        }
    }

    protected IEnumerator State_EnterCoroutine()
    {
        State_Enter();
        yield return new WaitForSeconds(_currentStateDefinition.EnterTime);
    }

    protected void State_Exit()
    {
        if (_previousStateDefinition == null)
            return;

        foreach (VisualModeTransition transition in _previousStateDefinition.ExitTransitions)
        {
            StartCoroutine(TransitionDelay(transition));
        }
    }

    protected IEnumerator State_ExitCoroutine()
    {
        State_Exit();
        yield return new WaitForSeconds(_previousStateDefinition.ExitTime);
    }

    protected IEnumerator TransitionDelay(VisualModeTransition transition)
    {
        yield return new WaitForSeconds(transition.Delay);

        TransitionExecute(transition);
    }

    void TransitionExecute(VisualModeTransition transition)
    {
        switch (transition.Type)
        {
            case VisualModeTransition.TransitionType.GameObject:
                {
                    transition.TargetGameObject.SetActive(transition.BoolState);
                    break;
                }
            case VisualModeTransition.TransitionType.AnimationValue:
                {
                    transition.TargetAnimationValue.SetValue(transition.FloatValue);
                    break;
                }
            default:
                {
                    // In the Animator case, a true BoolState fires the trigger and sets the bool
                    // of that parameter to true; false only sets the bool to false.
                    if (transition.BoolState)
                    {
                        transition.TargetAnimator.SetTrigger(transition.AnimatorParamenter);
                    }
                    transition.TargetAnimator.SetBool(transition.AnimatorParamenter, transition.BoolState);
                    break;
                }
        }
    }
}
