/*
 * Drives the scene's CarEngine from on-screen accelerate and brake buttons and a direction toggle,
 * and shows timed help hints. Show finds the engine, releases its brake and builds bounds from the
 * car and its four wheels. Each frame, Update moves those bounds with the car, tests them against
 * the main camera, and fades a return-to-view callout or a drive-direction hint in and out. For
 * half a second after the fade-in, presses are stored as wishes and replayed afterwards. Hide
 * brakes the car, stops acceleration and zeroes its speed.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using WelsaLor.UtilityKit;

public class DriveUIScreen : CanvasFadeUIScreen
{
    [SerializeField] private PressButtonUI _accelerateButton = null;
    [SerializeField] private Image _accelerateProgress;
    [SerializeField] private PressButtonUI _brakeButton = null;
    [SerializeField] private Image _brakeProgress;
    [SerializeField] private Toggle _directionToggle = null;
    private DriveDirectionToggleUI _driveDirectionToggleUI = null;
    [SerializeField] private CanvasGroup _helpCalloutExit;
    [SerializeField] private CanvasGroup _helpTargetDirection;
    [SerializeField] private CanvasGroup _helpExplanationText;
    [SerializeField] private SpriteAnimator _tutorialSpriteAnimation = null;
    [SerializeField] private RotateTowardsTargetUI _targetMarker;

    private CarEngine _currentCarEngine = null;
    private Bounds _currentCarBounds;
    private bool _isAccerelating = false;
    private bool _isBraking = false;
    private bool _isShowingCallout = false;
    /// <summary>
    /// A hint can appear only while its count is above zero. Both counts start at 0, so nothing
    /// shows until ResetHelpTimers sets them to 3.
    /// </summary>
    private int _countShowCallout = 0;
    /// <summary>
    /// Total seconds spent in the hint's waiting condition; once this passes MaxTimeToShowHints,
    /// the remaining count drops to zero.
    /// </summary>
    private float _timeShowCallout = 0f;
    private bool _isShowingDriveDirection = false;
    private int _countShowDriveDirection = 0;
    private float _timeShowDriveDirection = 0f;

    private const float MaxTimeToShowHints = 10f;//seconds

    /// <summary>
    /// True during the half second after interaction starts. In that window, button events only set
    /// the two wish flags below, which Show replays once the window ends.
    /// </summary>
    private bool _doorsStillOpen = false;
    private bool _wantsToAccelerate = false;
    private bool _wantsToBrake = false;

    /// <summary>
    /// Seconds the waiting condition must last before a hint fades in; it resets to 1 whenever the
    /// condition ends.
    /// </summary>
    private float _remainingTimeUntilCallout = 1f;
    private float _remainingTimeUntilDriveDirection = 1f;

    protected override void Awake()
    {
        base.Awake();
        _driveDirectionToggleUI = _directionToggle.GetComponent<DriveDirectionToggleUI>();
    }

    public override IEnumerator Show()
    {
        _wantsToAccelerate = false;
        _wantsToBrake = false;

        //find all wheels and set the car "no braking", in case its in a brake mode
        _currentCarEngine = FindObjectOfType<CarEngine>();
        _currentCarEngine.SetBraking(false);

        //get the main visible car bounds considering the screen camera
        _currentCarBounds = new Bounds(_currentCarEngine.transform.position, Vector3.one);
        // The box starts as a unit cube at the car's position and grows to contain each wheel's
        // bounds. Update later moves only its center, so this size stays fixed while the screen is
        // open.
        _currentCarBounds.Encapsulate(_currentCarEngine.wheelFL.bounds);
        _currentCarBounds.Encapsulate(_currentCarEngine.wheelFR.bounds);
        _currentCarBounds.Encapsulate(_currentCarEngine.wheelRL.bounds);
        _currentCarBounds.Encapsulate(_currentCarEngine.wheelRR.bounds);
        _isAccerelating = false;
        _isBraking = false;

        //the next two steps are awaiting activation for the display of the help finger and calltoaction
        _helpCalloutExit.alpha = 0f;//use a finger and drag the car back into visibility
        _remainingTimeUntilCallout = 1f;
        _isShowingCallout = false;

        _helpExplanationText.alpha = 0f;
        _helpTargetDirection.alpha = 0f;
        _remainingTimeUntilDriveDirection = 1f;
        _isShowingDriveDirection = false;

        //set the progress to zero because were just not accelerating neither braking
        _accelerateProgress.fillAmount = 0f;
        _brakeProgress.enabled = false;

        //the navigation marker should be visible on this step
        _targetMarker.SetTargetVisibility(true);

        yield return base.Show();
        
        EnableInteraction();

        _doorsStillOpen = true;
        yield return new WaitForSeconds(0.5f); //Doors open for half a second
        _doorsStillOpen = false;

        // Replays any press still held when the delay ended, brake first and then accelerate. A
        // press released during the delay was cleared by its up handler and is not replayed.
        if (_wantsToBrake)
        {
            OnBrakeStarted();
        }
        if (_wantsToAccelerate)
        {
            OnAccelerateStarted(); 
        }
    }

    public override IEnumerator Hide()
    {
        DisableInteraction();

        _currentCarEngine.SetBraking(true);
        _currentCarEngine.SetAccelerating(false);

        _currentCarEngine.currentSpeed = 0f;
        yield return base.Hide();
    }


    protected override void Update()
    {
        base.Update();


        _currentCarBounds.center = _currentCarEngine.transform.position;
        if (!IsVisibleFrom(_currentCarBounds, Camera.main))
        {
            // Worked case after ResetHelpTimers: the car leaves the view, and after 1 s the
            // callout fades in over 0.3 s and the count drops to 2. When the car is seen again,
            // the callout fades out and the countdown resets to 1.
            if (_isShowingCallout == false && _countShowCallout > 0)
            {
                _remainingTimeUntilCallout -= Time.deltaTime;
                if (_remainingTimeUntilCallout < 0)
                {
                    LeanTween.alphaCanvas(_helpCalloutExit, 1f, 0.3f).setFrom(0f);
                    _isShowingCallout = true;
                    _countShowCallout--;
                }
            }
            // This total grows across separate off-screen spells and is not reset when the car
            // returns, so past 10 s the remaining callouts are cancelled. A callout already
            // showing stays until the car is visible again.
            _timeShowCallout += Time.deltaTime;
            if (_timeShowCallout > MaxTimeToShowHints && _countShowCallout > 0)
            {
                _countShowCallout = 0;
                _timeShowCallout = 0;
            }
            _targetMarker.SetTargetVisibility(false);
        }
        else
        {
            if (_isShowingCallout)
            {
                LeanTween.alphaCanvas(_helpCalloutExit, 0f, 0.3f);
                _isShowingCallout = false;
            }
            _remainingTimeUntilCallout = 1f;
            _targetMarker.SetTargetVisibility(true);
        }

        // While accelerating, the bar mirrors the engine's normalized speed. Otherwise it drains
        // at 2 per second and clamps at 0, so a full bar empties in 0.5 s.
        if (_isAccerelating)
        {
            _accelerateProgress.fillAmount = _currentCarEngine.NormalizedSpeed;
        }
        else
        {
            float value = _accelerateProgress.fillAmount - Time.deltaTime * 2f;
            _accelerateProgress.fillAmount = value > 0 ? value : 0;
        }

        // The drive-direction hint uses the same countdown, count and 10 s cap as the callout, but
        // it waits while neither pedal is held, and it also plays the tutorial animation.
        if (!_isAccerelating && !_isBraking)
        {
            if (_isShowingDriveDirection == false && _countShowDriveDirection > 0)
            {
                _remainingTimeUntilDriveDirection -= Time.deltaTime;
                if (_remainingTimeUntilDriveDirection < 0)
                {
                    LeanTween.alphaCanvas(_helpTargetDirection, 1f, 0.3f).setFrom(0f);
                    LeanTween.alphaCanvas(_helpExplanationText, 1f, 0.3f).setFrom(0f);
                    _isShowingDriveDirection = true;
                    _tutorialSpriteAnimation.Play();
                    _countShowDriveDirection--;
                }
            }
            _timeShowDriveDirection += Time.deltaTime;
            if( _timeShowDriveDirection > MaxTimeToShowHints && _countShowDriveDirection > 0)
            {
                _countShowDriveDirection = 0;
                _timeShowDriveDirection = 0;
            }            
        }
        else
        {
            if (_isShowingDriveDirection)
            {
                LeanTween.alphaCanvas(_helpTargetDirection, 0f, 0.3f);
                LeanTween.alphaCanvas(_helpExplanationText, 0f, 0.3f);
                _isShowingDriveDirection = false;
            }
            _remainingTimeUntilDriveDirection = 1f;
        }
    }

    public void ResetHelpTimers()
    {
        _timeShowDriveDirection = 0;
        _countShowDriveDirection = 3;//times to show help
        _timeShowCallout = 0;
        _countShowCallout = 3;
    }

    /// <summary>
    /// TouchScale is turned off for as long as the pedals are wired and turned back on in
    /// DisableInteraction.
    /// </summary>
    private void EnableInteraction()
    {
        TouchScale.Instance.enabled = false;
        _accelerateButton.OnPointerDownEvent += OnAccelerateStarted;
        _accelerateButton.OnPointerUpEvent += OnAccelerateEnded;
        _brakeButton.OnPointerDownEvent += OnBrakeStarted;
        _brakeButton.OnPointerUpEvent += OnBrakeEnded;
        _directionToggle.onValueChanged.AddListener(OnDirectionToggleValueChanged);
    }

    private void DisableInteraction()
    {
        TouchScale.Instance.enabled = true;
        _accelerateButton.OnPointerDownEvent -= OnAccelerateStarted;
        _accelerateButton.OnPointerUpEvent -= OnAccelerateEnded;
        _brakeButton.OnPointerDownEvent -= OnBrakeStarted;
        _brakeButton.OnPointerUpEvent -= OnBrakeEnded;
        _directionToggle.onValueChanged.RemoveListener(OnDirectionToggleValueChanged);
    }

    /// <summary>
    /// During the delay, a release only cancels a stored brake wish. Afterwards it releases the
    /// engine brake and hides the brake indicator, which is toggled on and off rather than filled.
    /// </summary>
    private void OnBrakeEnded()
    {
        if (_doorsStillOpen) 
        {
            _wantsToBrake = false;
        }
        else 
        {
            _currentCarEngine.SetBraking(false);
            _isBraking = false;
            _brakeProgress.enabled = false;            
        }
        
    }

    private void OnBrakeStarted()
    {
        if (_doorsStillOpen) 
        {
            _wantsToBrake = true;
        }
        else
        {
            _currentCarEngine.SetBraking(true);
            _isBraking = true;
            _brakeProgress.enabled = true;
        }
        
    }

    private void OnAccelerateEnded()
    {
        if (_doorsStillOpen) 
        {
            _wantsToAccelerate = false;
        }
        else 
        {
            _currentCarEngine.SetAccelerating(false);
            _isAccerelating = false;
            
        }
        
    }

    private void OnAccelerateStarted()
    {
        if (_doorsStillOpen) 
        {
            _wantsToAccelerate = true;
        }
        else
        {
            _currentCarEngine.SetAccelerating(true);
            _isAccerelating = true;
        }
    }

    /// <summary>
    /// Passes the toggle state straight to SetDriveMode, then refreshes the direction UI to match.
    /// </summary>
    private void OnDirectionToggleValueChanged(bool isOn)
    {
        _currentCarEngine.SetDriveMode(isOn);

        _driveDirectionToggleUI.RefreshDirectionUI();
    }

    /// <summary>
    /// Builds the camera's six frustum planes on each call and tests the box against them; a box
    /// partly inside counts as visible.
    /// </summary>
    private static bool IsVisibleFrom(Bounds elementBounds, Camera camera)
    {
        Plane[] planes = GeometryUtility.CalculateFrustumPlanes(camera);
        return GeometryUtility.TestPlanesAABB(planes, elementBounds);
    }

    /// <summary>
    /// After the base handling, forces the overlay back to explore when an OverlayUIScreen exists;
    /// if none is found, nothing more happens.
    /// </summary>
    protected override void OnEscapePressed()
    {
        base.OnEscapePressed();

        var overlay = FindObjectOfType<OverlayUIScreen>();
        if (overlay != null)
        {
            overlay.ForceBackToExplore();
        }
    }
}
