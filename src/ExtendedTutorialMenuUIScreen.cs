/*
 * Tutorial menu screen whose buttons either advance to a screen chosen in the inspector or jump to
 * one of four tool screens. Show wires listeners after the base fade, and Hide removes them before
 * fading out. The navigate buttons also have their interactable flag toggled together with their
 * listeners. Each tool button first replaces the navigation stack with a fixed sequence ending at
 * Explore, then opens its target with push set to false. That leaves the written stack as the
 * history instead of this tutorial.
 */
using System.Collections;
using WelsaLor.UtilityKit;
using UnityEngine;
using UnityEngine.UI;

public class ExtendedTutorialMenuUIScreen : CanvasFadeUIScreen
{
    /// <summary>
    /// All buttons in this array share one handler and one target, so any of them advances the same
    /// way.
    /// </summary>
    [SerializeField] private Button[] _navigateToNextButtons;
    [SerializeField] private Button _colorButton;
    [SerializeField] private Button _resizeButton;
    [SerializeField] private Button _shareButton;
    [SerializeField] private Button _settingsButton;
    /// <summary>
    /// Together with the target below, this is set per instance in the inspector, letting separate
    /// instances lead to different screens.
    /// </summary>
    [SerializeField] private bool _pushScreenToStack;
    [SerializeField] private UIScreenController.ScreenState _screenNavigationTarget;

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

    private void EnableInteraction()
    {
        // An empty array is valid; the tool buttons are still wired.
        foreach (var navigateToNextButton in _navigateToNextButtons)
        {
            navigateToNextButton.onClick.AddListener(OnNavigateClicked);
            navigateToNextButton.interactable = true;
        }

        _colorButton.onClick.AddListener(OnColorPickerClick);
        _resizeButton.onClick.AddListener(OnResizeClick);
        _shareButton.onClick.AddListener(OnShareClick);
        _settingsButton.onClick.AddListener(OnSettingsClick);
    }

    private void DisableInteraction()
    {
        foreach (var navigateToNextButton in _navigateToNextButtons)
        {
            navigateToNextButton.onClick.RemoveListener(OnNavigateClicked);
            navigateToNextButton.interactable = false;
        }

        _colorButton.onClick.RemoveListener(OnColorPickerClick);
        _resizeButton.onClick.RemoveListener(OnResizeClick);
        _shareButton.onClick.RemoveListener(OnShareClick);
        _settingsButton.onClick.RemoveListener(OnSettingsClick);
    }

    private void OnNavigateClicked()
    {
        UIScreenController.Instance.SetScreen(_screenNavigationTarget, _pushScreenToStack);
    }

    private void OnColorPickerClick()
    {
        // The same five-screen sequence is repeated in all four tool handlers, so change them
        // together.
        UIScreenController.Instance.OverrideScreensStack(
            UIScreenController.ScreenState.Main,
            UIScreenController.ScreenState.IntroScan,
            UIScreenController.ScreenState.IntroPlace,
            UIScreenController.ScreenState.IntroResize,
            UIScreenController.ScreenState.Explore
        );
        // Push is false, so the target opens over the stack just written rather than adding this
        // screen to it.
        UIScreenController.Instance.SetScreen(UIScreenController.ScreenState.ColorPicker, false);
    }

    private void OnResizeClick()
    {
        UIScreenController.Instance.OverrideScreensStack(
            UIScreenController.ScreenState.Main,
            UIScreenController.ScreenState.IntroScan,
            UIScreenController.ScreenState.IntroPlace,
            UIScreenController.ScreenState.IntroResize,
            UIScreenController.ScreenState.Explore
        );
        UIScreenController.Instance.SetScreen(UIScreenController.ScreenState.Resize, false);
    }

    private void OnShareClick()
    {
        UIScreenController.Instance.OverrideScreensStack(
            UIScreenController.ScreenState.Main,
            UIScreenController.ScreenState.IntroScan,
            UIScreenController.ScreenState.IntroPlace,
            UIScreenController.ScreenState.IntroResize,
            UIScreenController.ScreenState.Explore
        );
        UIScreenController.Instance.SetScreen(UIScreenController.ScreenState.SharePreview, false);
    }

    private void OnSettingsClick()
    {
        UIScreenController.Instance.OverrideScreensStack(
            UIScreenController.ScreenState.Main,
            UIScreenController.ScreenState.IntroScan,
            UIScreenController.ScreenState.IntroPlace,
            UIScreenController.ScreenState.IntroResize,
            UIScreenController.ScreenState.Explore
        );
        UIScreenController.Instance.SetScreen(UIScreenController.ScreenState.Settings, false);
    }
}
