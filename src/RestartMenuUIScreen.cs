/*
 * Holds a menu of five buttons that navigate through UIScreenController or, for more info, open a
 * native alert with localized OK and cancel labels. Button listeners exist only between the end of
 * the fade-in and the start of the fade-out. Choosing OK in the alert opens a localized URL and
 * logs an analytics event with that URL; any other choice does nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using I2.Loc;
using VoxelBusters.NativePlugins;
using Firebase.Analytics;

public class RestartMenuUIScreen : CanvasFadeUIScreen
{
    [SerializeField] private Button _repositionCarButton;
    [SerializeField] private Button _moreInfoButton;
    [SerializeField] private Button _languageButton;
    [SerializeField] private Button _imprintButton;
    [SerializeField] private Button _restartButton;

    /// <summary>
    /// Localization term keys picked in the inspector; each is translated when used, so the texts
    /// follow the language active at click time.
    /// </summary>
    [SerializeField, TermsPopup] private string _callToActionURLTerm;
    [SerializeField, TermsPopup] private string _callToActionAlertTitleTerm;
    [SerializeField, TermsPopup] private string _callToActionAlertBodyTerm;
    [SerializeField, TermsPopup] private string _cancelAlertTerm;
    [SerializeField, TermsPopup] private string _OKAlertTerm;

    /// <summary>
    /// Kept between opening the alert and its callback, because the dialog reports the pressed
    /// button by its label, not by index.
    /// </summary>
    private string[] _alertButtons;

    public override System.Collections.IEnumerator Show()
    {
        yield return base.Show();

        EnableInteraction();
    }

    public override System.Collections.IEnumerator Hide()
    {
        DisableInteraction();

        yield return base.Hide();
    }

    private void EnableInteraction()
    {
        _repositionCarButton.onClick.AddListener(OnRepositionClicked);
        _moreInfoButton.onClick.AddListener(OnMoreInfoClicked);
        _languageButton.onClick.AddListener(OnLanguageClicked);
        _imprintButton.onClick.AddListener(OnImprintClicked);
        _restartButton.onClick.AddListener(OnRestartClicked);
    }

    private void DisableInteraction()
    {
        _repositionCarButton.onClick.RemoveListener(OnRepositionClicked);
        _moreInfoButton.onClick.RemoveListener(OnMoreInfoClicked);
        _languageButton.onClick.RemoveListener(OnLanguageClicked);
        _imprintButton.onClick.RemoveListener(OnImprintClicked);
        _restartButton.onClick.RemoveListener(OnRestartClicked);
    }

    #region Button callbacks

    private void OnMoreInfoClicked()
    {
        // Built anew on each click so the labels match the current language.
        _alertButtons = new string[]
        {
            LocalizationManager.GetTranslation(_OKAlertTerm),
            LocalizationManager.GetTranslation(_cancelAlertTerm)
        };

        NPBinding.UI.ShowAlertDialogWithMultipleButtons(
            LocalizationManager.GetTranslation(_callToActionAlertTitleTerm),
            LocalizationManager.GetTranslation(_callToActionAlertBodyTerm),
            _alertButtons,
            CallToActionAlertClosed);
    }

    private void CallToActionAlertClosed(string buttonPressed)
    {
        // Index 0 holds the translated OK label, so a match means OK was chosen.
        if(buttonPressed == _alertButtons[0])
        {
            Application.OpenURL(LocalizationManager.GetTranslation(_callToActionURLTerm));
            
            // The URL term is translated again here, giving the same address that was just opened.
            FirebaseAnalytics.LogEvent(
                "call_to_action",
                "url", LocalizationManager.GetTranslation(_callToActionURLTerm));
        }
    }

	private void OnRepositionClicked()
    {
        // Switches to IntroScan, then replaces the screen stack with only Main; the override comes
        // second so it is what remains after SetScreen.
        UIScreenController.Instance.SetScreen(UIScreenController.ScreenState.IntroScan);
        UIScreenController.Instance.OverrideScreensStack(new UIScreenController.ScreenState[] { 
            UIScreenController.ScreenState.Main
        });
    }
    
	private void OnLanguageClicked()
    {
        UIScreenController.Instance.SetScreen(UIScreenController.ScreenState.Language, true);
    }

	private void OnImprintClicked()
    {
        UIScreenController.Instance.SetScreen(UIScreenController.ScreenState.Imprint, true);
    }
    
	private void OnRestartClicked()
    {
        UIScreenController.Instance.SetScreen(
            UIScreenController.ScreenState.ReturnToMain,
            true);
    }
    #endregion
}
