/*
 * Shows a hint dialog whose download and continue buttons both navigate to
 * _screenNavigationTarget, passing false to SetScreen. Listeners and interactability are switched
 * on only after the fade-in finishes and off before the fade-out starts, so a click cannot land
 * during either transition.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using UnityEngine.EventSystems;
using WelsaLor.UtilityKit;

public class DialogARVisualizerHintUIScreen : CanvasFadeUIScreen
{
    [SerializeField] private Button _downloadButton = null;
    [SerializeField] private Button _continueButton = null;
    [SerializeField] UIScreenController.ScreenState _screenNavigationTarget = UIScreenController.ScreenState.None;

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
        _downloadButton.onClick.AddListener(OnDownloadClicked);
        _downloadButton.interactable = true;
        _continueButton.onClick.AddListener(OnContinueClicked);
        _continueButton.interactable = true;
    }

    private void DisableInteraction()
    {
        _downloadButton.onClick.RemoveListener(OnDownloadClicked);
        _downloadButton.interactable = false;
        _continueButton.onClick.RemoveListener(OnContinueClicked);
        _continueButton.interactable = false;
    }

    /// <summary>
    /// Leads to exactly the same navigation as the continue button.
    /// </summary>
    private void OnDownloadClicked()
    {
        OnContinueClicked();
    }

    private void OnContinueClicked()
    {
        UIScreenController.Instance.SetScreen(_screenNavigationTarget, false);
    }
}
