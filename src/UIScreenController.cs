/*
 * Navigates between full screens. SetScreen records the requested state at once, and a single
 * coroutine hides the shown screen, then shows the one configured for the latest state. At the
 * same time the overlay gets that state's HUD options, localized title and help animation. A list
 * of earlier states works as a back stack, filled when SetScreen is asked to push and emptied by
 * RestorePreviousScreen.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using WelsaLor.UtilityKit;
using UnityEngine;

public class UIScreenController : SingletonBehaviour<UIScreenController>
{
    public enum ScreenState
    {
        None,
        Main,
        Language,
        Imprint,
        IntroScan,
        IntroPlace,
        IntroResize,
        Explore,
        ExploreTutorial,
        ColorPicker,
        Resize,
        SharePreview,
        Settings,
        ReturnToMain,
        Drive
    }

    [Serializable]
    public class ScreenSetup
    {
        public ScreenState State;
        public BaseUIScreen Screen;
        public OverlayUIScreen.HudOption HudOptions;
        [TermsPopup] public string TitleTerm;
        public int HelpAnimation;
    }

    [SerializeField] private OverlayUIScreen _overlay;
    [SerializeField] private ScreenState _firstScreen = ScreenState.Main;
    /// <summary>
    /// Searched by State with Array.Find, so only the first entry for a state is used; a state with
    /// no entry shows no screen and sets the overlay to no HUD options.
    /// </summary>
    [SerializeField] private ScreenSetup[] _screens = new ScreenSetup[0];

    /// <summary>
    /// The last element is the screen restored first.
    /// </summary>
    private readonly List<ScreenState> _stack = new List<ScreenState>();
    private BaseUIScreen _shownScreen;
    /// <summary>
    /// True while SwitchScreens runs, so further SetScreen calls only update CurrentState.
    /// </summary>
    private bool _isSwitching;

    public ScreenState CurrentState { get; private set; }

    private void Start()
    {
        if (_overlay != null)
        {
            StartCoroutine(_overlay.Show());
        }
        SetScreen(_firstScreen);
    }

    private void OnDisable()
    {
        // Disabling stops the coroutine before it reaches its end, so the flag is cleared here or
        // SetScreen would never start a switch again.
        _isSwitching = false;
    }

    public void SetScreen(ScreenState state, bool pushToStack = false)
    {
        // None is never pushed, so showing the first screen leaves the stack empty.
        if (pushToStack && CurrentState != ScreenState.None)
        {
            _stack.Add(CurrentState);
        }
        // CurrentState changes before the screen is visible.
        CurrentState = state;

        if (!_isSwitching)
        {
            StartCoroutine(SwitchScreens());
        }
    }

    // Runs until the shown screen matches the latest requested state, so calls made during a fade are not lost.
    private IEnumerator SwitchScreens()
    {
        _isSwitching = true;
        ScreenState state;
        do
        {
            if (_shownScreen != null)
            {
                yield return _shownScreen.Hide();
                _shownScreen = null;
            }

            // Read after the hide, so a request made while hiding is used directly. For example,
            // if Settings is requested and then Language is requested while Settings fades in, the
            // loop sees the mismatch, hides Settings and shows Language.
            state = CurrentState;
            var setup = Array.Find(_screens, s => s.State == state);
            ApplyOverlay(setup);
            if (setup != null && setup.Screen != null)
            {
                _shownScreen = setup.Screen;
                yield return _shownScreen.Show();
            }
        }
        while (state != CurrentState);
        _isSwitching = false;
    }

    private void ApplyOverlay(ScreenSetup setup)
    {
        if (_overlay == null)
        {
            return;
        }

        var options = setup != null ? setup.HudOptions : OverlayUIScreen.HudOption.None;
        _overlay.SetHUDOptions(options);
        // The title is translated when the screen is shown, so a language change does not update
        // it until the next switch.
        _overlay.SetTitle(setup != null && !string.IsNullOrEmpty(setup.TitleTerm) ? LocalizationManager.GetTranslation(setup.TitleTerm) : string.Empty);
        if ((options & OverlayUIScreen.HudOption.AnimatedHelp) != 0)
        {
            _overlay.SetHelpAnimation(setup.HelpAnimation);
        }
    }

    public bool HasPreviousScreenToRestore()
    {
        return _stack.Count > 0;
    }

    public void RestorePreviousScreen()
    {
        if (_stack.Count == 0)
        {
            return;
        }

        var state = _stack[_stack.Count - 1];
        _stack.RemoveAt(_stack.Count - 1);
        // The restored state is not pushed again, so repeated restores walk back through the
        // stack.
        SetScreen(state);
    }

    public void OverrideScreensStack(params ScreenState[] states)
    {
        _stack.Clear();
        if (states != null)
        {
            // Replaces the whole history; the last state given is restored first.
            _stack.AddRange(states);
        }
    }

    public void SetOverlayTitle(string title)
    {
        if (_overlay != null)
        {
            _overlay.SetTitle(title);
        }
    }

    public void OverrideOverlaySettings(OverlayUIScreen.HudOption options)
    {
        if (_overlay != null)
        {
            _overlay.SetHUDOptions(options);
        }
    }

    public void SetExplorationInfo(CarVisualMode.StateInfo[] infos)
    {
        // Searches inactive children too, on every call.
        var exploration = GetComponentInChildren<ExplorationUIScreen>(true);
        if (exploration != null)
        {
            exploration.EnqueueStateInfo(infos);
        }
    }

    public void ClearExplorationInfo(bool immediate)
    {
        var exploration = GetComponentInChildren<ExplorationUIScreen>(true);
        if (exploration != null)
        {
            exploration.CleanStateInfo(immediate);
        }
    }
}
