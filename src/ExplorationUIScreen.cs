/*
 * Drives the exploration screen. On Show it first sets the info panel to match the collapsible
 * menu, then runs the base fade, then subscribes to car mode changes and wires six buttons; Hide
 * undoes both before fading out. Button handlers open other screens through UIScreenController
 * with push set to true. The collapse button toggles the menu and the info panel in opposite
 * directions. Every car mode change collapses an expanded menu so the info panel shows, then logs
 * an analytics event for the new mode. Calling Show twice without a Hide between them would attach
 * each click handler twice.
 */
using System.Collections;
using WelsaLor.UtilityKit;
using UnityEngine;
using UnityEngine.UI;

public class ExplorationUIScreen : CanvasFadeUIScreen
{
    [SerializeField] private CollapsableMenuUI _collapsableMenu;
    [SerializeField] private Button _collapsableMenuButton;
    [SerializeField] private Button _colorPickerButton;
    [SerializeField] private Button _resizeButton;
    [SerializeField] private Button _shareButton;
    [SerializeField] private Button _tutorialButton;
    [SerializeField] private Button _settingsButton;
    [SerializeField] private CarVisualModeInfoPanelUI _infoPanel;
    private Coroutine _switchLabelsCoroutine;
    private CarVisualMode.StateInfo[] _enqueuedStateInfos;

    public override IEnumerator Show()
    {
        // Set correct visibility status of the info panel based on menu visibility.
        if (_collapsableMenu.IsCollapsed)
        {
            // We avoid the SetInfo function to only update the texts silently without animations.
            _infoPanel.Show(true, 0.0f);
        }
        else
        {
            _infoPanel.Hide(true);
        }

        // Subscribing and wiring happen only after the fade-in completes, so mode changes and
        // clicks during the fade are not handled.
        yield return base.Show();

        // Start reacting to state changes.
        CarModeController.Instance.OnStateChanged += OnCarModeStateChanged;
        EnableInteraction();
    }

    public override IEnumerator Hide()
    {
        // Listeners are removed before the fade-out starts, so no click can navigate while the
        // screen is disappearing.
        DisableInteraction();

        // Released the handler to state changes.
        CarModeController.Instance.OnStateChanged -= OnCarModeStateChanged;
        yield return base.Hide();
    }

    private void EnableInteraction()
    {
        _collapsableMenuButton.onClick.AddListener(OnCollapseMenuClicked);
        _tutorialButton.onClick.AddListener(OnTutorialClicked);
        _settingsButton.onClick.AddListener(OnSettingsClicked);
        _resizeButton.onClick.AddListener(OnResizeClicked);
        _colorPickerButton.onClick.AddListener(OnColorPickerClicked);
        _shareButton.onClick.AddListener(OnShareClicked);

        // Runtime setting of interactability because of problems with the initialization of UI at the start.
        _shareButton.interactable = true;
    }

    private void DisableInteraction()
    {
        _collapsableMenuButton.onClick.RemoveListener(OnCollapseMenuClicked);
        _tutorialButton.onClick.RemoveListener(OnTutorialClicked);
        _settingsButton.onClick.RemoveListener(OnSettingsClicked);
        _resizeButton.onClick.RemoveListener(OnResizeClicked);
        _colorPickerButton.onClick.RemoveListener(OnColorPickerClicked);
        _shareButton.onClick.RemoveListener(OnShareClicked);

        // Mirrors the runtime enable in EnableInteraction, so share is usable only while listeners
        // are attached.
        _shareButton.interactable = false;
    }

    /// <summary>
    /// Thanks to params, callers can pass states one by one or as an array; zero arguments pass an
    /// empty array to SetInfo.
    /// </summary>
    public void EnqueueStateInfo(params CarVisualMode.StateInfo[] states)
    {
        _infoPanel.SetInfo(states, false);
    }

    /// <summary>
    /// Passes the flag unchanged to the info panel's ClearInfo.
    /// </summary>
    public void CleanStateInfo(bool inmediate)
    {
        _infoPanel.ClearInfo(inmediate);
    }

    /// <summary>
    /// Raised by CarModeController for each mode change, but only between the end of Show and the
    /// start of Hide.
    /// </summary>
    private void OnCarModeStateChanged()
    {
        // Collapse the menu and show the info panel when the menu was expanded.
        if (!_collapsableMenu.IsCollapsed)
        {
            // Uses a second argument of 0 here, while the collapse button passes 0.7 for the same
            // call.
            _infoPanel.Show(false, 0f);
            _infoPanel.enabled = true;
            _collapsableMenu.Collapse(false);
        }

        FilteredExploreModeChangedAnalytics();
    }

    /// <summary>
    /// Static, so it can be called without an instance. Modes not listed, such as Drive, log
    /// nothing, and Layout is reported under the value concept.
    /// </summary>
    public static void FilteredExploreModeChangedAnalytics()
    {
        switch (CarModeController.Instance.GetCurrentMode())
        {
            case CarModeController.CarModeState.Aerodynamics:
                Firebase.Analytics.FirebaseAnalytics.LogEvent("explore_mode", "mode", "aerodynamics");
                break;
            case CarModeController.CarModeState.Charging:
                Firebase.Analytics.FirebaseAnalytics.LogEvent("explore_mode", "mode", "charging");
                break;
            case CarModeController.CarModeState.DesignDNA:
                Firebase.Analytics.FirebaseAnalytics.LogEvent("explore_mode", "mode", "design dna");
                break;
            case CarModeController.CarModeState.ElectricDrive:
                Firebase.Analytics.FirebaseAnalytics.LogEvent("explore_mode", "mode", "electric drive");
                break;
            case CarModeController.CarModeState.Interior:
                Firebase.Analytics.FirebaseAnalytics.LogEvent("explore_mode", "mode", "interior");
                break;
            case CarModeController.CarModeState.Layout:
                Firebase.Analytics.FirebaseAnalytics.LogEvent("explore_mode", "mode", "concept");
                break;
        }
    }

    /// <summary>
    /// Alternates between an expanded menu with a hidden, disabled info panel and a collapsed menu
    /// with a shown, enabled panel. Keep this pairing consistent with Show and
    /// OnCarModeStateChanged so the panel is never visible over an expanded menu.
    /// </summary>
    private void OnCollapseMenuClicked()
    {
        if (_collapsableMenu.IsCollapsed)
        {
            _collapsableMenu.Uncollapse(false);
            _infoPanel.Hide(false);
            _infoPanel.enabled = false;
        }
        else
        {
            _collapsableMenu.Collapse(false);
            _infoPanel.Show(false, 0.7f);
            _infoPanel.enabled = true;
        }
    }

    private void OnColorPickerClicked()
    {
        UIScreenController.Instance.SetScreen(UIScreenController.ScreenState.ColorPicker, true);
    }

    private void OnSettingsClicked()
    {
        UIScreenController.Instance.SetScreen(UIScreenController.ScreenState.Settings, true);
    }

    private void OnTutorialClicked()
    {
        UIScreenController.Instance.SetScreen(UIScreenController.ScreenState.ExploreTutorial, true);
    }

    private void OnResizeClicked()
    {
        UIScreenController.Instance.SetScreen(UIScreenController.ScreenState.Resize, true);
    }

    private void OnShareClicked()
    {
        UIScreenController.Instance.SetScreen(UIScreenController.ScreenState.SharePreview, true);
    }

    /// <summary>
    /// Escape first runs the base handling, then opens Settings pushed onto the stack, the same as
    /// the settings button.
    /// </summary>
    protected override void OnEscapePressed()
    {
        base.OnEscapePressed();
        UIScreenController.Instance.SetScreen(UIScreenController.ScreenState.Settings, true);
    }
}
