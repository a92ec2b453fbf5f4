/*
 * HUD overlay that shows or hides its elements from a flag mask and switches between drive and
 * explore modes. Awake caches the required SwitchCarMode, the scene's DriveModeSettings and the
 * title's parent object. The drive and explore handlers check the current mode so that each acts
 * only from the opposite mode. Drive enables the settings and switches to Drive, explore disables
 * them and restores the earlier mode, and both then change screen without pushing. Back and escape
 * restore the previous screen through UIScreenController.
 */
using System;
using System.Collections;
using WelsaLor.UtilityKit;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Ensures the GetComponent call in Awake finds a SwitchCarMode on the same object.
/// </summary>
[RequireComponent(typeof(SwitchCarMode))]
public class OverlayUIScreen : CanvasFadeUIScreen
{
    [SerializeField] private Text _titleLabel;
    private GameObject _title;
    [SerializeField] private GameObject _batteryUI;
    [SerializeField] private GameObject _logoUI;

    [SerializeField] private SpriteAnimator _helpSpriteAnimator;

    [SerializeField] private Button _backButton;
    [SerializeField] private CarModeSwitchUI _carModeSwitch;
    [SerializeField] private Button _driveButton;
    [SerializeField] private Button _explorationButton;

    public bool IsInSettings { get; set; }
    private SwitchCarMode _switchMode;
    private DriveModeSettings _currentCarDriveModeSettings;

    /// <summary>
    /// Each value is a single bit so options combine with |; for example Logo | Back is 3.
    /// </summary>
    [Flags]
    public enum HudOption
    {
        None = 0,
        Logo = 1 << 0,
        Back = 1 << 1,
        ModeSwitcher = 1 << 2,
        Title = 1 << 3,
        AnimatedHelp = 1 << 4,
    }

    protected override void Awake()
    {
        base.Awake();
        _switchMode = GetComponent<SwitchCarMode>();
        // A DriveModeSettings must be present when Awake runs, because the drive and explore
        // handlers call it.
        _currentCarDriveModeSettings = FindObjectOfType<DriveModeSettings>();
        // The title option toggles the label's parent, so the whole parent object is hidden, not
        // just the text.
        _title = _titleLabel.transform.parent.gameObject;
    }

    public override IEnumerator Show()
    {
        yield return base.Show();
        EnableInteraction();
    }

    public override IEnumerator Hide()
    {
        DisableInteraction();
        yield return base.Hide();
    }

    /// <summary>
    /// Each element is shown exactly when its flag is in the mask, and ModeSwitcher controls three
    /// objects together. For example, a mask of 9 (Logo | Title) shows only the logo and the title.
    /// </summary>
    public void SetHUDOptions(HudOption optionsMask)
    {
        _helpSpriteAnimator.gameObject.SetActive(HasFlag(optionsMask, HudOption.AnimatedHelp));
        _logoUI.SetActive(HasFlag(optionsMask, HudOption.Logo));
        _backButton.gameObject.SetActive(HasFlag(optionsMask, HudOption.Back));
        _explorationButton.gameObject.SetActive(HasFlag(optionsMask, HudOption.ModeSwitcher));
        _driveButton.gameObject.SetActive(HasFlag(optionsMask, HudOption.ModeSwitcher));
        _carModeSwitch.gameObject.SetActive(HasFlag(optionsMask, HudOption.ModeSwitcher));
        _title.gameObject.SetActive(HasFlag(optionsMask, HudOption.Title));
    }

    public void SetTitle(string titleText)
    {
        _titleLabel.text = titleText;
    }

    public void SetHelpAnimation(int animationIndex)
    {
        _helpSpriteAnimator.Play(animationIndex);
    }

    public void EnableInteraction()
    {
        _backButton.onClick.AddListener(OnBackClicked);
        _driveButton.onClick.AddListener(OnDriveClicked);
        _explorationButton.onClick.AddListener(OnExploreClicked);

        // Runtime setting of interactability because of problems with the initialization of UI at the start.
        _explorationButton.interactable = true;
        _driveButton.interactable = true;
    }

    public void DisableInteraction()
    {
        _backButton.onClick.RemoveListener(OnBackClicked);
        _driveButton.onClick.RemoveListener(OnDriveClicked);
        _explorationButton.onClick.RemoveListener(OnExploreClicked);

        _explorationButton.interactable = false;
        _driveButton.interactable = false;
    }

    private void OnBackClicked()
    {
        // Only a warning is logged; the restore is still attempted.
        if (!UIScreenController.Instance.HasPreviousScreenToRestore())
        {
            Debug.LogWarning("Presing back button without previous screen to restore");
        }

        UIScreenController.Instance.RestorePreviousScreen();
    }

    protected override void OnEscapePressed()
    {
        base.OnEscapePressed();

        // Escape goes back only while the back button is active, so screens whose HUD mask omits
        // Back ignore it here.
        if (_backButton.isActiveAndEnabled)
        {
            UIScreenController.Instance.RestorePreviousScreen();
        }
    }

    private void OnDriveClicked()
    {
        // Returns early when already in Drive, so settings, UI and mode are switched only once.
        if (CarModeController.Instance.GetCurrentMode() == CarModeController.CarModeState.Drive)
        {
            return;
        }

        _currentCarDriveModeSettings.Enable();
        _carModeSwitch.RefreshUI(false);
        _switchMode.SwitchToNewMode(CarModeController.CarModeState.Drive);
        UIScreenController.Instance.SetScreen(UIScreenController.ScreenState.Drive, false);
    }

    private void OnExploreClicked()
    {
        if (CarModeController.Instance.GetCurrentMode() != CarModeController.CarModeState.Drive)
        {
            return;
        }

        _currentCarDriveModeSettings.Disable();
        _carModeSwitch.RefreshUI(true);
        _switchMode.RestoreToOldMode();
        UIScreenController.Instance.SetScreen(UIScreenController.ScreenState.Explore, false);
    }

    /// <summary>
    /// Public entry to the explore path, which does nothing unless the current mode is Drive.
    /// </summary>
    public void ForceBackToExplore()
    {
        OnExploreClicked();
    }

    /// <summary>
    /// True only when every bit of b is set in a; with b equal to None it is always true.
    /// </summary>
    private static bool HasFlag(HudOption a, HudOption b)
    {
        return (a & b) == b;
    }
}
