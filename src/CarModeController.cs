/*
 * Top-level switch between the car's presentation modes, kept in a StateMachine over CarModeState
 * whose initial state comes from the inspector. SetMode fires the inspector event and then changes
 * state; InputSetMode is the gated route for user input, refused during Intro or while
 * Interactable is false. Every state except None has Enter/Exit methods named after it:
 * CarVisualMode states activate their object and run its enter transitions, then on exit wait a
 * frame, reset and hide it, while plain GameObject states are just toggled. State changes are
 * re-raised through the OnStateChanged C# event.
 */
using System;
using System.Collections;
using WelsaLor.StatesKit;
using UnityEngine;
using UnityEngine.Events;
using WelsaLor.UtilityKit;

public class CarModeController : SingletonBehaviour<CarModeController>
{
    const float TimeSpanToShowCarWhiteAO = 6f;
    const float TimeSpanDissolveAnimation = 1f;

    [Serializable]
    public class CarModeStateEvent : UnityEvent<CarModeState> { }
    public enum CarModeState
    {
        DesignDNA,
        Interior,
        Aerodynamics,
        Charging,
        ElectricDrive,
        Layout,
        Intro,
        Default,
        None,
        Drive,
        LineModel,
        Hidden
    }

    // AR
    [Header("Location Sensor")]
    [SerializeField]
    protected TargetLocationSensor _locationSensor;

    /// <summary>
    /// Modes typed as CarVisualMode also get EnterState, ResetState and ExitState calls; the
    /// GameObject fields below are only shown and hidden, with Drive also notifying an optional
    /// DriveModeEnterLeave.
    /// </summary>
    [Header("Car Modes")]
    [SerializeField]
    protected CarVisualMode _designDNAMode;
    [SerializeField]
    protected CarVisualMode _interiorMode;
    [SerializeField]
    protected CarVisualMode _aerodynamicsMode;
    [SerializeField]
    protected CarVisualMode _chargingMode;
    [SerializeField]
    protected CarVisualMode _electricDriveMode;
    [SerializeField]
    protected CarVisualMode _layoutMode;
    [SerializeField]
    protected GameObject _driveMode;
    [SerializeField]
    protected GameObject _introMode;
    [SerializeField]
    protected GameObject _hiddenMode;
    [SerializeField]
    protected GameObject _defaultMode;
    [SerializeField]
    protected GameObject _lineModelMode;

    [Header("Ring Menu")]
    [SerializeField]
    protected GameObject _ringMenu;
    [SerializeField]
    protected GameObject _ringMenuTutorialArrows;

     [Header("Default Setup")]
    [SerializeField]
    protected GameObjectSet _defaultCarSetup;

    /// <summary>
    /// Handed to the state machine in Awake; None has no Enter method here, so starting in it
    /// activates no mode object.
    /// </summary>
    [SerializeField] private CarModeState _defaultScreenState = CarModeState.None;

    // CarMode state management
    private StateMachine<CarModeState> _stateMachine;
    private CarModeState _highlightState = CarModeState.None;

    /// <summary>
    /// Raised by SetMode with the requested mode before the state machine changes, even when that
    /// mode equals the current one.
    /// </summary>
    [SerializeField]
    private CarModeStateEvent _onStateChange;
    /// <summary>
    /// Kept by Update as "state is not Intro"; InputSetMode drops input while it is false.
    /// </summary>
    private bool _allowAreaCheck;

    public bool Interactable { get; set; }

    /// <summary>
    /// Raised after each state machine change; unlike _onStateChange it carries no state.
    /// </summary>
    public event Action OnStateChanged;

    protected override void Awake()
    {
        base.Awake();

        // Setup default AR states
        _stateMachine = StateMachine<CarModeState>.Initialize(this, _defaultScreenState);
        _stateMachine.Changed += OnStateMachineStateChanged;
    }

    // Input Areas for RingMenu
    void Update()
    {
        // Same as setting the flag to state != Intro once per frame, so a switch to Intro made
        // after this Update leaves input allowed for the rest of that frame.
        if(_stateMachine.State != CarModeState.Intro && _allowAreaCheck == false)
            _allowAreaCheck = true;
        else if (_stateMachine.State == CarModeState.Intro && _allowAreaCheck == true)
            _allowAreaCheck = false;
    }

    public CarModeState GetCurrentMode()
    {
        // Before Awake has built the machine there is no state, so None is reported.
        if (_stateMachine == null)
        {
            return CarModeState.None;
        }

        return _stateMachine.State;
    }
    public void SetMode(CarModeState mode)
    {
        _onStateChange.Invoke(mode);
        _stateMachine.ChangeState(mode);
    }

    public void InputSetMode(CarModeState mode)
    {
        // Both gates must pass; otherwise the request is dropped without a log.
        if(_allowAreaCheck && Interactable)
        {
            SetMode(mode);
            Debug.LogFormat("Setting Car Mode {0}", mode.ToString());
        }
    }

    public void ShowRingMenu(bool show)
    {
        _ringMenu.SetActive(show);
    }


    void OnAreaChanged(AreaDefinition area)
    {
        // Enum.Parse is case-sensitive and throws ArgumentException when the name matches no
        // member: "Aerodynamics" parses, "aerodynamics" throws.
        _highlightState = (CarModeState) Enum.Parse(typeof(CarModeState), area.Name);
    }

    #region States
 
    // DEFAULT -----------------------------------------------------
    private void Default_Enter()
    {
        // Stops any coroutine still running on this controller, such as the previous state's exit
        // sequence, before the default mode is shown.
        StopAllCoroutines();

        _defaultMode.SetActive(true);

        // The arrows appear only while the tutorial flag is unset and the touch scale is below 1;
        // the flag is then set and saved at once. For example, scale 0.8 on first entry shows
        // them, while later entries at 0.8 do not.
        if (AppState.Instance.GetSettingState("SeenRingMenuTutorial", false) == false
             && TouchScale.Instance.GetCurrentScale() < 1)
        {
            _ringMenuTutorialArrows.SetActive(true);
            AppState.Instance.SetSettingState("SeenRingMenuTutorial", true);
            AppState.Instance.Save();
        }
    }

    private void Default_Update()
    {
        // A scale of 1 or more hides the arrows; below 1 they are shown only if the flag is still
        // unset, so zooming back under 1 after the first showing keeps them hidden.
        if (TouchScale.Instance.GetCurrentScale() >= 1)
        {
            _ringMenuTutorialArrows.SetActive(false);
        }
        else if (AppState.Instance.GetSettingState("SeenRingMenuTutorial", false) == false)
        {
            _ringMenuTutorialArrows.SetActive(true);
            AppState.Instance.SetSettingState("SeenRingMenuTutorial", true);
            AppState.Instance.Save();
        }
    }

    private IEnumerator Default_Exit()
    {
        // Waits out the one-frame exit dissolve before hiding the default objects and the tutorial
        // arrows.
        yield return StartCoroutine(DissolveOnExit());

        _defaultMode.gameObject.SetActive(false);
        _ringMenuTutorialArrows.SetActive(false);
    }

    // DESIGN DNA -------------------------------------------------
    private IEnumerator DesignDNA_Enter()
    {
        // The object is activated before EnterState runs the mode's enter transitions; the
        // Interior, Aerodynamics, Charging, ElectricDrive and Layout pairs below follow the same
        // pattern.
        _designDNAMode.gameObject.SetActive(true);
        _designDNAMode.EnterState();
        yield return StartCoroutine(DissolveOnEnter());
    }

    private IEnumerator DesignDNA_Exit()
    {
        // Exit order: a one-frame dissolve, then ResetState runs the sub-state's exit transitions
        // and returns it to None, then ExitState runs the mode-level exit transitions, and the
        // object is hidden last.
        yield return StartCoroutine(DissolveOnExit());
        _designDNAMode.ResetState();
        _designDNAMode.ExitState();
        _designDNAMode.gameObject.SetActive(false);
    }

    // INTERIOR -------------------------------------------------
    private IEnumerator Interior_Enter()
    {
        _interiorMode.gameObject.SetActive(true);
        _interiorMode.EnterState();
        yield return StartCoroutine(DissolveOnEnter());
    }

    private IEnumerator Interior_Exit()
    {
        yield return StartCoroutine(DissolveOnExit());
        _interiorMode.ResetState();
        _interiorMode.ExitState();
        _interiorMode.gameObject.SetActive(false);
    }

    // AERODYNAMICS -------------------------------------------------
    private IEnumerator Aerodynamics_Enter()
    {
        _aerodynamicsMode.gameObject.SetActive(true);
        _aerodynamicsMode.EnterState();
        yield return StartCoroutine(DissolveOnEnter());
    }

    private IEnumerator Aerodynamics_Exit()
    {
        yield return StartCoroutine(DissolveOnExit());
        _aerodynamicsMode.ResetState();
        _aerodynamicsMode.ExitState();
        _aerodynamicsMode.gameObject.SetActive(false);
    }

    // CHARGING -------------------------------------------------
    private IEnumerator Charging_Enter()
    {
        _chargingMode.gameObject.SetActive(true);
        _chargingMode.EnterState();
        yield return StartCoroutine(DissolveOnEnter());
    }

    private IEnumerator Charging_Exit()
    {
        yield return StartCoroutine(DissolveOnExit());
        _chargingMode.ResetState();
        _chargingMode.ExitState();
        _chargingMode.gameObject.SetActive(false);
    }

    // ELECTRIC DRIVE -------------------------------------------------
    private IEnumerator ElectricDrive_Enter()
    {
        _electricDriveMode.gameObject.SetActive(true);
        _electricDriveMode.EnterState();
        yield return StartCoroutine(DissolveOnEnter());
    }

    private IEnumerator ElectricDrive_Exit()
    {
        yield return StartCoroutine(DissolveOnExit());
        _electricDriveMode.ResetState();
        _electricDriveMode.ExitState();
        _electricDriveMode.gameObject.SetActive(false);
    }

    // LAYOUT -------------------------------------------------
    private IEnumerator Layout_Enter()
    {
        _layoutMode.gameObject.SetActive(true);
        _layoutMode.EnterState();
        yield return StartCoroutine(DissolveOnEnter());
    }

    private IEnumerator Layout_Exit()
    {
        yield return StartCoroutine(DissolveOnExit());
        _layoutMode.ResetState();
        _layoutMode.ExitState();
        _layoutMode.gameObject.SetActive(false);
    }

    // DISSOLVES -------------------------------------------------
    IEnumerator DissolveOnEnter()
    {
        yield return null;

    }

    IEnumerator DissolveOnExit()
    {
        yield return null;
    }


    #region Intro Mode ------------------------------------

    void Intro_Enter()
    {
        _introMode.SetActive(true);
    }

    void Intro_Exit()
    {
        _introMode.SetActive(false);
    }

    #endregion

    #region Drive Mode ------------------------------------

    void Drive_Enter()
    {
        _driveMode.SetActive(true);
        // The component is optional; it is notified after the object is active on enter, and
        // before it is hidden on exit.
        DriveModeEnterLeave driveModeEnterLeave = _driveMode.GetComponent<DriveModeEnterLeave>();
        if (driveModeEnterLeave != null)
        {
            driveModeEnterLeave.OnEnterMode();
        }
    }

    void Drive_Exit()
    {
        DriveModeEnterLeave driveModeEnterLeave = _driveMode.GetComponent<DriveModeEnterLeave>();
        if (driveModeEnterLeave != null)
        {
            driveModeEnterLeave.OnLeaveMode();
        }

        _driveMode.SetActive(false);
    }
            
    #endregion

    #region Hidden Mode -------------------------------------

    void Hidden_Enter()
    {
        _hiddenMode.SetActive(true);
    }

    void Hidden_Exit()
    {
        _hiddenMode.SetActive(false);
    }

    #endregion

    #region LineModel Mode ------------------------------------

    private void LineModel_Enter()
    {
        // As in Default_Enter, running coroutines are cleared before the line model is shown.
        StopAllCoroutines();
        _lineModelMode.SetActive(true);
    }

    private IEnumerator LineModel_Exit()
    {
        yield return StartCoroutine(DissolveOnExit());
        _lineModelMode.gameObject.SetActive(false);
    }


    #endregion

#endregion

    private void OnEnable()
    {
    }

    /// <summary>
    /// The new state is not passed on; subscribers can read it with GetCurrentMode.
    /// </summary>
    private void OnStateMachineStateChanged(CarModeState state)
    {
        if (OnStateChanged != null)
        {
            OnStateChanged();
        }
    }
}
