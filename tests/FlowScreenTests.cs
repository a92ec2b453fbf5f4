/*
 * Drives UIScreenController directly and through named buttons to check screen fades, the back
 * stack and the intro from Main through Scan, Place and Resize to Explore. SetScreen with true
 * pushes the current screen so RestorePreviousScreen or Escape can return to it. The waits follow
 * the fade: the old screen stays shown until between 0.4 and 0.6 s, then the new one takes over.
 * Some actions such as share, reposition and restart rewrite the stack instead of pushing, so
 * tests end by checking HasPreviousScreenToRestore.
 */
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;
using Xunit;
using State = UIScreenController.ScreenState;

// The main scene as the host builds it, driven through its named UI objects.
public class FlowScreenTests : InExplore
{
    static UIScreenController _ui => UIScreenController.Instance;

    /// <summary>
    /// Uses activeInHierarchy, so a screen counts as shown only when its parents are active too.
    /// </summary>
    static bool Shown(string name) => F(name).activeInHierarchy;

    static void HoldStart(float seconds)
    {
        Engine.PointerDown(F("Main/StartButton"));
        Engine.Wait(seconds);
        Engine.PointerUp(F("Main/StartButton"));
    }

    [Fact]
    public void J02_set_screen_fades_pushes_and_back_restores()
    {
        ToMain();
        Assert.True(Shown("Main"));
        // Pushes Main; the old screen is still shown at 0.4 s, the new one at 0.6 s, and it
        // reaches full alpha by 1.1 s.
        _ui.SetScreen(State.Language, true);
        Engine.Wait(0.4f);
        Assert.True(Shown("Main") && !Shown("Language"));
        Engine.Wait(0.2f);
        Assert.True(!Shown("Main") && Shown("Language"));
        Engine.Wait(0.5f);
        Assert.Equal(1f, F("Language").GetComponent<CanvasGroup>().alpha, 2);
        Assert.Equal("Language", F("Overlay/TitleLabel").GetComponent<Text>().text);
        // A pushed screen shows Back in the overlay instead of the logo.
        Assert.True(Shown("Overlay/BackButton") && !Shown("Overlay/Logo"));
        Assert.True(_ui.HasPreviousScreenToRestore());
        // Escape pops back to Main and leaves the stack empty, so the logo returns.
        Engine.Press(KeyCode.Escape);
        Engine.Wait(1.1f);
        Assert.Equal(State.Main, _ui.CurrentState);
        Assert.True(Shown("Main") && !Shown("Language") && Shown("Overlay/Logo") && !Shown("Overlay/BackButton"));
        Assert.False(_ui.HasPreviousScreenToRestore());
    }

    [Fact]
    public void Back_stack_rules_empty_restore_override_and_switch_during_fade()
    {
        ToMain();
        // Restoring with an empty stack leaves Main in place.
        _ui.RestorePreviousScreen();
        Engine.Wait(1.1f);
        Assert.Equal(State.Main, _ui.CurrentState);
        Assert.True(Shown("Main"));
        _ui.SetScreen(State.Language, true);
        Engine.Wait(0.2f);
        // Switching to Imprint during the Language fade still pushes Language, so the restore
        // returns there and not to Main.
        _ui.SetScreen(State.Imprint, true);
        Engine.Wait(2.2f);
        Assert.True(Shown("Imprint") && !Shown("Language") && !Shown("Main"));
        _ui.RestorePreviousScreen();
        Engine.Wait(1.1f);
        Assert.Equal(State.Language, _ui.CurrentState);
        // OverrideScreensStack replaces the stack; the restore goes straight to Explore, the last
        // state given, and null empties the stack.
        _ui.OverrideScreensStack(State.Main, State.Explore);
        _ui.RestorePreviousScreen();
        Assert.Equal(State.Explore, _ui.CurrentState);
        _ui.OverrideScreensStack(null);
        Assert.False(_ui.HasPreviousScreenToRestore());
    }

    [Fact]
    public void J03_start_held_3s_opens_scan_and_early_release_starts_over()
    {
        ToMain();
        Image progress = F("Main/StartProgress").GetComponent<Image>();
        // A 2 s hold is released before the 3 s needed, so progress resets to 0.
        HoldStart(2f);
        Assert.Equal(0f, progress.fillAmount);
        Engine.PointerDown(F("Main/StartButton"));
        Engine.Wait(2.5f);
        // At 2.5 s of a new hold the fill is between 0.8 and 0.9, matching 2.5 / 3 ≈ 0.83, and the
        // state changes only once the hold passes 3 s, even before release.
        Assert.InRange(progress.fillAmount, 0.8f, 0.9f);
        Assert.Equal(State.Main, _ui.CurrentState);
        Engine.Wait(0.6f);
        Assert.Equal(State.IntroScan, _ui.CurrentState);
        Engine.PointerUp(F("Main/StartButton"));
        Engine.Wait(1.1f);
        Assert.True(Shown("Scan") && !Shown("Main"));
    }

    [Fact]
    public void Main_menu_opens_language_and_imprint_and_escape_quits()
    {
        ToMain();
        Click("Main/LanguageButton");
        Assert.Equal(State.Language, _ui.CurrentState);
        Click("Overlay/BackButton");
        Click("Main/ImprintButton");
        Assert.Equal(State.Imprint, _ui.CurrentState);
        Click("Overlay/BackButton");
        // Escape on Main with an empty stack requests quitting instead of navigating.
        Assert.False(Engine.QuitRequested);
        Engine.Press(KeyCode.Escape);
        Assert.True(Engine.QuitRequested);
    }

    [Fact]
    public void J04_scan_tip_plane_place_resize_ok_to_explore()
    {
        ToMain();
        HoldStart(3.1f);
        CanvasGroup tip = F("Scan/Tip").GetComponent<CanvasGroup>();
        // The scan tip stays hidden for 6 s and is fully shown by 7 s.
        Engine.Wait(6f);
        Assert.Equal(0f, tip.alpha);
        Engine.Wait(1f);
        Assert.Equal(1f, tip.alpha, 2);
        // A detected plane switches the state to IntroPlace at once, while Scan stays shown until
        // its fade ends.
        ARDevice.AddPlane("floor", new Vector3(0, 0, 1.5f), new Vector2(2, 2), Quaternion.identity);
        Engine.Wait(1f);
        Assert.Equal(State.IntroPlace, _ui.CurrentState);
        Assert.True(Shown("Scan"));
        Engine.Wait(1.5f);
        Assert.True(Shown("Place") && !Shown("Scan"));
        Engine.Tap(new Vector2(540, 1200));
        Engine.Wait(1.1f);
        Assert.Equal(State.IntroResize, _ui.CurrentState);
        // During the intro the car is in Intro mode and not interactable; OK on resize makes it
        // interactable, enables the scale gesture and sets Default mode.
        Assert.Equal(CarModeController.CarModeState.Intro, CarModeController.Instance.GetCurrentMode());
        Assert.False(CarModeController.Instance.Interactable);
        Click("Resize/OkButton");
        Assert.Equal(State.Explore, _ui.CurrentState);
        Assert.True(CarModeController.Instance.Interactable && TouchScale.Instance.enabled);
        Assert.Equal(CarModeController.CarModeState.Default, CarModeController.Instance.GetCurrentMode());
    }

    [Fact]
    public void J16_share_captures_opens_sheet_and_returns_to_scan()
    {
        ToExplore();
        Click("Explore/ShareButton");
        Assert.Equal(State.SharePreview, _ui.CurrentState);
        // The ring is hidden during the share preview and shown again after returning to Main.
        Assert.False(Shown("Ring"));
        Click("Share/ShareButton", 0.3f);
        Assert.Contains("shared", Analytics.Events);
        Assert.True(NativeUI.Share.HasScreenShot);
        RawImage preview = F("Share/Preview").GetComponent<RawImage>();
        Assert.True(preview.enabled && preview.texture != null);
        // While the share sheet is up the captured preview shows and the share and overlay
        // controls are hidden.
        Assert.False(Shown("Share/ShareButton") || Shown("Overlay/BackButton") || Shown("Overlay/TitleLabel"));
        // Closing the sheet goes to IntroScan with only Main beneath it, so one restore empties
        // the stack.
        NativeUI.FinishShare(eShareResult.CLOSED);
        Assert.Equal(State.IntroScan, _ui.CurrentState);
        _ui.RestorePreviousScreen();
        Assert.Equal(State.Main, _ui.CurrentState);
        Assert.False(_ui.HasPreviousScreenToRestore());
        Engine.Wait(1.1f);
        Assert.True(Shown("Ring"));
    }

    [Fact]
    public void J17_settings_more_info_language_imprint_and_restart_dialog()
    {
        ToExplore();
        // Escape in Explore opens Settings instead of going back.
        Engine.Press(KeyCode.Escape);
        Engine.Wait(1.1f);
        Assert.Equal(State.Settings, _ui.CurrentState);
        Click("Settings/MoreInfoButton", 0.1f);
        // More Info asks for confirmation; OK opens the translated call-to-action URL and logs it.
        Assert.True(NativeUI.Press("OK"));
        string url = I2.Loc.LocalizationManager.GetTranslation("CallToAction_URL");
        Assert.True(Engine.Logged("OpenURL: " + url));
        Assert.Contains("call_to_action url=" + url, Analytics.Events);
        Click("Settings/LanguageButton");
        Assert.Equal(State.Language, _ui.CurrentState);
        Click("Overlay/BackButton");
        Click("Settings/ImprintButton");
        Assert.Equal(State.Imprint, _ui.CurrentState);
        Click("Overlay/BackButton");
        Click("Settings/RestartButton");
        // Restart opens a confirm screen: Cancel returns to Settings, OK goes to Main with the
        // stack cleared.
        Assert.Equal(State.ReturnToMain, _ui.CurrentState);
        Click("Restart/CancelButton");
        Assert.Equal(State.Settings, _ui.CurrentState);
        Click("Settings/RestartButton");
        Click("Restart/OkButton");
        Assert.Equal(State.Main, _ui.CurrentState);
        Assert.False(_ui.HasPreviousScreenToRestore());
    }

    [Fact]
    public void Tutorial_shortcut_and_reposition_rewrite_the_back_stack()
    {
        ToExplore();
        Click("Explore/TutorialButton");
        // The tutorial's colour shortcut leaves Explore under the picker, so Back lands in Explore
        // and IntroResize is still beneath it.
        Click("Tutorial/ColorButton");
        Assert.Equal(State.ColorPicker, _ui.CurrentState);
        Click("Overlay/BackButton");
        Assert.Equal(State.Explore, _ui.CurrentState);
        _ui.RestorePreviousScreen();
        Assert.Equal(State.IntroResize, _ui.CurrentState);
        _ui.SetScreen(State.Settings, true);
        Engine.Wait(1.1f);
        // Reposition switches to IntroScan with only Main beneath it.
        Engine.Click(F("Settings/RepositionButton"));
        Assert.Equal(State.IntroScan, _ui.CurrentState);
        _ui.RestorePreviousScreen();
        Assert.Equal(State.Main, _ui.CurrentState);
        Assert.False(_ui.HasPreviousScreenToRestore());
    }

    [Fact]
    public void Restart_leads_to_main_and_the_intro_starts_again()
    {
        ToExplore();
        _ui.SetScreen(State.ReturnToMain, true);
        Engine.Wait(1.1f);
        Click("Restart/OkButton");
        // After the restart the intro runs again and reaches IntroPlace without a new plane being
        // added, with the car still not interactable.
        HoldStart(3.1f);
        Engine.Wait(2.5f);
        Assert.Equal(State.IntroPlace, _ui.CurrentState);
        Assert.False(CarModeController.Instance.Interactable);
    }

    [Fact]
    public void Hint_dialog_and_tutorial_go_to_their_target_once_shown()
    {
        ToMain();
        Button download = null, ok = null;
        // Builds a hint dialog and a tutorial screen, sets their private buttons and navigation
        // targets by field name, and puts them into the private _screens table in place of the
        // ReturnToMain and ExploreTutorial entries.
        Engine.Build(() =>
        {
            UIScreenController.ScreenSetup[] screens = (UIScreenController.ScreenSetup[])Engine.Get(_ui, "_screens");
            var hint = Add<DialogARVisualizerHintUIScreen>("Hint", _ui.transform);
            var tutorial = Add<TutorialMenuUIScreen>("Tip", _ui.transform);
            Engine.Set(hint, "_downloadButton", download = Add<Button>("Hint/Download", hint.transform));
            Engine.Set(hint, "_continueButton", Add<Button>("Hint/Continue", hint.transform));
            Engine.Set(hint, "_screenNavigationTarget", State.Main);
            Engine.Set(tutorial, "_okeyButton", ok = Add<Button>("Tip/Ok", tutorial.transform));
            Engine.Set(tutorial, "_screenNavigationTarget", State.Explore);
            System.Array.Find(screens, x => x.State == State.ReturnToMain).Screen = hint;
            System.Array.Find(screens, x => x.State == State.ExploreTutorial).Screen = tutorial;
        });
        _ui.SetScreen(State.ReturnToMain, true);
        Engine.Wait(0.7f);
        // A click 0.7 s after showing is ignored; by 1.1 s the dialog is fully shown and the same
        // click goes to its target, Main.
        Engine.Click(download.gameObject);
        Assert.Equal(State.ReturnToMain, _ui.CurrentState);
        Engine.Wait(0.4f);
        Engine.Click(download.gameObject);
        Assert.Equal(State.Main, _ui.CurrentState);
        Engine.Wait(1.1f);
        _ui.SetScreen(State.ExploreTutorial);
        Engine.Wait(1.1f);
        // OK goes to Explore with the tutorial pushed, so the restore returns to the tutorial.
        Engine.Click(ok.gameObject);
        Assert.Equal(State.Explore, _ui.CurrentState);
        _ui.RestorePreviousScreen();
        Assert.Equal(State.ExploreTutorial, _ui.CurrentState);
    }
}
