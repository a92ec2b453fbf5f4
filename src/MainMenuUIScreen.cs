/*
 * Main menu screen that activates itself, relocalizes and fires optional animator triggers around
 * the base fade. The language button, the imprint button and the start button's OnTrigger event
 * are handled only between the end of Show and the start of Hide. Each handler opens its screen
 * pushed onto the stack, and escape quits the application.
 */
using System.Collections;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;

public class MainMenuUIScreen : CanvasFadeUIScreen
{
    [SerializeField] private Animator _screenAnimator;
    [SerializeField] private string _animatorShowTrigger;
    [SerializeField] private string _animatorHideTrigger;

    [SerializeField] private Button _languageButton;
    [SerializeField] private Button _imprintButton;
    [SerializeField] StartButtonUI _startButton;

    public override IEnumerator Show()
    {
        // Activation comes first so that the localization and the animator trigger below act on an
        // active object.
        gameObject.SetActive(true);
        LocalizationManager.LocalizeAll(true);

        // The animator and the trigger name are both optional; if either is missing the animation
        // is skipped and the fade still runs.
        if (_screenAnimator != null && !string.IsNullOrEmpty(_animatorShowTrigger))
        {
            _screenAnimator.SetTrigger(_animatorShowTrigger);
        }

        yield return base.Show();
        EnableInteraction();
    }

    public override IEnumerator Hide()
    {
        DisableInteraction();

        if (_screenAnimator != null && !string.IsNullOrEmpty(_animatorHideTrigger))
        {
            _screenAnimator.SetTrigger(_animatorHideTrigger);
        }

        yield return base.Hide();
    }

    private void EnableInteraction()
    {
        _languageButton.onClick.AddListener(OnLanguageClicked);
        _imprintButton.onClick.AddListener(OnImprintClicked);
        _startButton.OnTrigger += OnStartTriggered;
    }

    private void DisableInteraction()
    {
        _languageButton.onClick.RemoveListener(OnLanguageClicked);
        _imprintButton.onClick.RemoveListener(OnImprintClicked);
        // The event is unsubscribed with the same method it was subscribed with, so the handler is
        // removed cleanly.
        _startButton.OnTrigger -= OnStartTriggered;
    }

    private void OnLanguageClicked()
    {
        UIScreenController.Instance.SetScreen(UIScreenController.ScreenState.Language, true);
    }

    private void OnImprintClicked()
    {
        UIScreenController.Instance.SetScreen(UIScreenController.ScreenState.Imprint, true);
    }

    private void OnStartTriggered()
    {
        UIScreenController.Instance.SetScreen(UIScreenController.ScreenState.IntroScan, true);
    }

    protected override void OnEscapePressed()
    {
        base.OnEscapePressed();
        Application.Quit();
    }
}
