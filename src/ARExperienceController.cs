/*
 * Watches the current UI screen each frame and drives the AR intro. When a screen is first seen,
 * it prepares the car placer and car mode for it. While on the scan or place screen, it advances
 * once a plane exists or the car is set down. It also switches all touch input (tap, swipe, pinch
 * scaling and car mode interaction) on or off together, and reports AR and language status to
 * other code.
 */
using I2.Loc;
using WelsaLor.UtilityKit;
using UnityARInterface;
using UnityEngine;

public class ARExperienceController : SingletonBehaviour<ARExperienceController>
{
    [SerializeField] private PlaceCarOnPlaneByCam _carPlacer;

    /// <summary>
    /// Starts at None so the first screen read in Update counts as entered.
    /// </summary>
    private UIScreenController.ScreenState _lastState = UIScreenController.ScreenState.None;

    public int AvailableLanguageIndex
    {
        // Position of the current language in the list LocalizationManager returns, or -1 when the
        // current language is not in that list.
        get { return LocalizationManager.GetAllLanguages(true).IndexOf(LocalizationManager.CurrentLanguage); }
    }

    public bool IsPlaneDetected()
    {
        // Counts the plane objects the visualizer holds, which include a main plane it keeps after
        // AR tracking has dropped it.
        return _carPlacer._arPlaneVisualizer.PlaneCount > 0;
    }

    public bool GetARState()
    {
        return ARInterface.GetInterface().IsRunning;
    }

    public void DisableInteraction()
    {
        SetInteraction(false);
    }

    public void EnableInteraction()
    {
        SetInteraction(true);
    }

    /// <summary>
    /// The four switches are always set together so input never ends up half enabled.
    /// </summary>
    private void SetInteraction(bool enable)
    {
        TouchKitSetup.Instance.EnableTap(enable);
        TouchKitSetup.Instance.EnableSwipe(enable);
        TouchScale.Instance.enabled = enable;
        CarModeController.Instance.Interactable = enable;
    }

    // Follows the intro screens: scan until a plane is found, place until the car is set down, then resize.
    private void Update()
    {
        var screens = UIScreenController.Instance;
        if (screens == null)
        {
            return;
        }

        var state = screens.CurrentState;
        if (state != _lastState)
        {
            // Called before _lastState is updated so the handler receives the screen being left.
            OnScreenEntered(state, _lastState);
            _lastState = state;
        }

        // SetScreen pushes the current intro screen onto the back stack; the new screen is only
        // handled as entered on the next frame, when CurrentState differs from _lastState.
        if (state == UIScreenController.ScreenState.IntroScan && IsPlaneDetected())
        {
            screens.SetScreen(UIScreenController.ScreenState.IntroPlace, true);
        }
        else if (state == UIScreenController.ScreenState.IntroPlace && _carPlacer.IsPlaced())
        {
            screens.SetScreen(UIScreenController.ScreenState.IntroResize, true);
        }
    }

    private void OnScreenEntered(UIScreenController.ScreenState state, UIScreenController.ScreenState previous)
    {
        switch (state)
        {
            case UIScreenController.ScreenState.IntroScan:
            case UIScreenController.ScreenState.IntroPlace:
                // Coming back to scan or place, also by going back, turns car interaction off and
                // clears any placement, so the car must be placed again.
                CarModeController.Instance.Interactable = false;
                _carPlacer.ResetPlacementState();
                _carPlacer.ActivatePlanes();
                break;
            case UIScreenController.ScreenState.IntroResize:
                CarModeController.Instance.SetMode(CarModeController.CarModeState.Intro);
                break;
            case UIScreenController.ScreenState.Explore:
                // Interaction is only turned back on when arriving from the resize step; entering
                // Explore from any other screen leaves it as it was.
                if (previous == UIScreenController.ScreenState.IntroResize)
                {
                    EnableInteraction();
                    CarModeController.Instance.SetMode(CarModeController.CarModeState.Default);
                }
                break;
        }
    }
}
