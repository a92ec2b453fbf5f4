/*
 * Shows a confirm dialog in which OK navigates to _screenNavigationTarget and then passes null to
 * OverrideScreensStack, while Cancel returns through RestorePreviousScreen. Both buttons respond
 * only between the end of the fade-in and the start of the fade-out.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using WelsaLor.UtilityKit;

public class DialogMenuUIScreen : CanvasFadeUIScreen
{
    [SerializeField] private Button _okeyButton = null;
    [SerializeField] private Button _cancelButton = null;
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

    /// <summary>
    /// Listeners are added per Show and removed per Hide, so repeated visits never attach one
    /// twice.
    /// </summary>
    private void EnableInteraction()
    {
        _okeyButton.onClick.AddListener(OnOkeyClicked);
        _okeyButton.interactable = true;
        _cancelButton.onClick.AddListener(OnCancelClicked);
        _cancelButton.interactable = true;
    }

    private void DisableInteraction()
    {
        _okeyButton.onClick.RemoveListener(OnOkeyClicked);
        _okeyButton.interactable = false;
        _cancelButton.onClick.RemoveListener(OnCancelClicked);
        _cancelButton.interactable = false;
    }

    private void OnOkeyClicked()
    {
        UIScreenController.Instance.SetScreen(_screenNavigationTarget, false);

        UIScreenController.Instance.OverrideScreensStack(null);
    }

    private void OnCancelClicked()
    {
        UIScreenController.Instance.RestorePreviousScreen();
    }
}
