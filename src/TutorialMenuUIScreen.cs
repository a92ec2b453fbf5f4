/*
 * Fades in, then lets a single OK button navigate to an inspector-chosen screen; the button is
 * live only between the end of the fade-in and the start of the fade-out.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// This UI Screen shows a guide on how to use the app's features.
/// </summary>
public class TutorialMenuUIScreen : CanvasFadeUIScreen
{
    #region Inspector Variables

    [SerializeField] private Button _okeyButton;
    /// <summary>
    /// Set per instance, so one screen class can lead to different next screens.
    /// </summary>
    [SerializeField] private UIScreenController.ScreenState _screenNavigationTarget;

    #endregion

    #region Overrides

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

    #endregion

    #region Private Methods

    private void EnableInteraction()
    {
        _okeyButton.onClick.AddListener(OnOkeyClicked);
        _okeyButton.interactable = true;
    }

    private void DisableInteraction()
    {
        _okeyButton.onClick.RemoveListener(OnOkeyClicked);
        // Greyed out as well as unhooked, so it looks inactive during fades.
        _okeyButton.interactable = false;
    }

    private void OnOkeyClicked()
    {
        UIScreenController.Instance.SetScreen(_screenNavigationTarget, true);
    }

    #endregion
}
