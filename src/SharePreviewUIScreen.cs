/*
 * Captures the current screen into a preview image and hands it to the native share sheet. Show
 * clears any earlier capture and hides the ring menu; Hide restores it and, after fading out,
 * destroys the captured texture. Sharing turns off AR interaction, waits for frame ends to capture
 * the screen without HUD or share button, then opens the share view, whose completion sends the
 * user back to IntroScan with Main as the only stack entry.
 */
using System.Collections;
using WelsaLor.UtilityKit;
using VoxelBusters.NativePlugins;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.UI;

public class SharePreviewUIScreen : CanvasFadeUIScreen
{
    #region Inspector Variables

    [SerializeField] private Button _shareButton;
    [SerializeField] private RawImage _screenshotImage;

    #endregion

    #region Member Variables

    private SwitchCarMode _switchMode;

    #endregion

    #region Overrides

    protected override void Awake()
    {
        base.Awake();
        _switchMode = GetComponent<SwitchCarMode>();
    }

    public override System.Collections.IEnumerator Show()
    {
        CleanupScreenshotImage();
        // The share button is hidden during capture, so it is shown again on each Show.
        _shareButton.gameObject.SetActive(true);

        CarModeController.Instance.ShowRingMenu(false);

        yield return base.Show();

        EnableInteraction();
    }

    public override System.Collections.IEnumerator Hide()
    {
        DisableInteraction();

        CarModeController.Instance.ShowRingMenu(true);

        yield return base.Hide();

        CleanupScreenshotImage();
    }
    #endregion

    #region Private Methods

    private void EnableInteraction()
    {
        _shareButton.onClick.AddListener(OnShareClicked);
        _shareButton.interactable = true;
    }

    private void DisableInteraction()
    {
        _shareButton.onClick.RemoveListener(OnShareClicked);
        _shareButton.interactable = false;
    }

    private void OnShareClicked()
    {
        FirebaseAnalytics.LogEvent("shared");

        StartCoroutine(ShareScreen());
    }

    private IEnumerator ShareScreen()
    {
        ARExperienceController.Instance.DisableInteraction();
        yield return StartCoroutine(CaptureScreenshotCoroutine());
        // Re-enabled as soon as the share view is opened, not when sharing finishes.
        ARExperienceController.Instance.EnableInteraction();
    }

    /// <summary>
    /// Runs for any share result, including a cancelled share.
    /// </summary>
    void OnFinishedSharing(eShareResult _result)
    {
        UIScreenController.Instance.SetScreen(UIScreenController.ScreenState.IntroScan);
        UIScreenController.Instance.OverrideScreensStack(new UIScreenController.ScreenState[] { 
            UIScreenController.ScreenState.Main
        });
    }

    private IEnumerator CaptureScreenshotCoroutine()
    {
        yield return new WaitForEndOfFrame();

        UIScreenController.Instance.OverrideOverlaySettings(OverlayUIScreen.HudOption.None);
        _shareButton.gameObject.SetActive(false);

        // A second frame end is needed so the frame being read is one rendered after the HUD and
        // button were hidden.
        yield return new WaitForEndOfFrame();
        Texture2D _screenshotTex = new Texture2D(Screen.width, Screen.height, TextureFormat.RGB24, false);
        _screenshotTex.ReadPixels(new Rect(0, 0, Screen.width, Screen.height), 0, 0);
        _screenshotTex.Apply();

        yield return 0;

        _screenshotImage.texture = _screenshotTex;
        _screenshotImage.enabled = true;

        ShareSheet _shareSheet = new ShareSheet();
        _shareSheet.AttachScreenShot();
        _shareSheet.Text = "Bravarex Mission E - concept study";

        NPBinding.UI.SetPopoverPointAtLastTouchPosition();
        NPBinding.Sharing.ShowView(_shareSheet, OnFinishedSharing);
    }
    
    private void CleanupScreenshotImage()
    {
        // Textures made at runtime are not freed by garbage collection, so each capture is
        // destroyed here.
        if (_screenshotImage.texture != null)
            Destroy(_screenshotImage.texture);

        _screenshotImage.enabled = false;
    }
    #endregion

}
