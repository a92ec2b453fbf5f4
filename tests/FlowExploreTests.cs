/*
 * Exercises the Explore screen: preset toggles, pinch and scroll setting the AR scale, touch drag,
 * fling and tap handling, the collapsing menu and cycling info panel, the colour picker and the
 * language screen. InExplore holds the steps that this file and the drive and screen tests build
 * on: ToMain builds the main scene, and ToExplore then holds Start, adds a floor plane, taps to
 * place the car and confirms the resize screen. F and C look objects up by name on every call, so
 * they always read the current scene. Click waits 1.5 s by default so a screen fade can finish
 * before the next assertion.
 */
using System.Linq;
using StandIn;
using UnityARInterface;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = UIScreenController.ScreenState;

// Builds the main scene as the host does and goes through start, scan, place and resize to Explore.
public abstract class InExplore : World
{
    protected static GameObject F(string name) => Engine.FindAny(name);
    protected static T C<T>(string name) => F(name).GetComponent<T>();
    protected static void Click(string name, float wait = 1.5f) { Engine.Click(F(name)); Engine.Wait(wait); }
    protected static State Screen => UIScreenController.Instance.CurrentState;
    protected static ARController AR => Object.FindObjectOfType<ARController>();

    protected static void ToMain()
    {
        Scenes.SetLayers();
        Scenes.BuildMain();
        // Gives the main screen time to finish appearing before any input is sent.
        Engine.Wait(1.5f);
    }

    protected static void ToExplore()
    {
        ToMain();
        // Start has to be held past its hold time, 3.2 s here, to open the scan screen; a shorter
        // hold starts over, as the screen tests show.
        Engine.PointerDown(F("Main/StartButton"));
        Engine.Wait(3.2f);
        Engine.PointerUp(F("Main/StartButton"));
        Engine.Wait(1.5f);
        // A 2 by 2 plane 1.5 ahead lets scanning finish; the tap at (540, 1200) then places the
        // car and opens the resize screen.
        ARDevice.AddPlane("floor", new Vector3(0, 0, 1.5f), new Vector2(2, 2), Quaternion.identity);
        Engine.Wait(2f);
        Engine.Tap(new Vector2(540, 1200));
        Engine.Wait(2f);
        Click("Resize/OkButton");
    }
}

public class FlowExploreTests : InExplore
{
    /// <summary>
    /// Centre point for the pinch gestures.
    /// </summary>
    static readonly Vector2 Mid = new Vector2(540, 1400);

    [Fact]
    public void J07_presets_pinch_and_scroll_set_the_AR_scale_and_the_menu_follows()
    {
        ToExplore();
        Click("Explore/ResizeButton");
        Assert.Equal(State.Resize, Screen);
        // Shown once, the screen listens once.
        Assert.Single(((System.Delegate)Engine.Get(F("Resize/Scale1").GetComponentInChildren<ToggleUIPointerEnterEventForward>(), "OnPointerEnter")).GetInvocationList());
        // Each preset sets AR.scale to exactly its value and the cursor's local scale follows as
        // 0.1 times it, so preset 5 gives 0.5.
        foreach (float s in TouchScale.AvailableModelScales)
        {
            Click("Resize/Scale" + s, 0.1f);
            Assert.Equal(s, AR.scale);
            Assert.Equal(0.1f * s, F("Cursor").transform.localScale.x, 3);
        }
        Click("Resize/Scale3", 0.1f);
        // Pinching from 700 to 300 pixels apart takes scale 3 to 10, and the menu's toggle follows
        // the gesture.
        Engine.Pinch(Mid, 700, 300, 0.5f);
        Assert.Equal(10f, AR.scale);
        Assert.True(C<Toggle>("Resize/Scale10").isOn);
        // A scroll of -0.6 drops the scale to 1, switching the Scale1 toggle on and Scale10 off.
        Engine.Scroll(-0.6f);
        Assert.Equal(1f, AR.scale);
        Assert.True(C<Toggle>("Resize/Scale1").isOn);
        Assert.False(C<Toggle>("Resize/Scale10").isOn);
    }

    [Fact]
    public void Pinch_picks_the_nearest_preset()
    {
        ToExplore();
        Click("Explore/ResizeButton");
        Click("Resize/Scale10", 0.1f);
        // A small pinch from 380 to 400 stays at preset 10 while 400 to 500 ends at 5, so the
        // result snaps to the nearest preset.
        Engine.Pinch(Mid, 380, 400, 0.3f);
        Assert.Equal(10f, AR.scale);
        Assert.True(C<Toggle>("Resize/Scale10").isOn);
        Engine.Pinch(Mid, 400, 500, 0.3f);
        Assert.Equal(5f, AR.scale);
        Assert.True(C<Toggle>("Resize/Scale5").isOn);
    }

    /// <summary>
    /// Screen position of the car, used as the anchor for drags and taps.
    /// </summary>
    static Vector2 CarOnScreen => Camera.main.WorldToScreenPoint(F("Car").transform.position);
    /// <summary>
    /// Angle between the AR rotation and identity, so a turn in either direction reads as a
    /// positive number of degrees.
    /// </summary>
    static float Turn => Quaternion.Angle(AR.rotation, Quaternion.identity);

    [Fact]
    public void J08_drag_turns_the_view_a_fling_slows_and_a_tap_raises_the_event()
    {
        ToExplore();
        int taps = 0;
        TouchKitSetup.Instance._onTapEvent.AddListener(p => taps++);
        Vector2 car = CarOnScreen;
        // A 0.3 s drag from right of the car to below it must turn the view more than 5 degrees on
        // release, then the fling adds over 5 more before it settles.
        Engine.Drag(car + new Vector2(300, 0), car + new Vector2(0, 300), 0.3f);
        float released = Turn;
        Assert.True(released > 5f, "turned " + released);
        Engine.Wait(0.3f);
        Assert.True(Turn > released + 5f, "fling " + Turn);
        Engine.Wait(2f);
        float stopped = Turn;
        Engine.Wait(0.5f);
        // Two readings 0.5 s apart that match to 3 decimals show the fling has stopped.
        Assert.Equal(stopped, Turn, 3);
        // A tap 400 pixels below the car, away from the UI, raises the tap event exactly once.
        Engine.Tap(car + new Vector2(0, 400));
        Assert.Equal(1, taps);
    }

    [Fact]
    public void Tap_is_dropped_after_a_swipe_over_UI_with_two_fingers_or_when_off_and_swipe_can_be_off()
    {
        ToExplore();
        int taps = 0;
        TouchKitSetup.Instance._onTapEvent.AddListener(p => taps++);
        Vector2 car = CarOnScreen, free = car + new Vector2(0, 400);
        // A tap on a UI button and a two-finger touch are both dropped, so taps stays zero through
        // them.
        Engine.Tap(F("Explore/MenuButton").transform.position);
        Engine.TouchDown(0, free);
        Engine.TouchDown(1, free + new Vector2(200, 0));
        Engine.Frame();
        Engine.TouchUp(0);
        Engine.TouchUp(1);
        Engine.Frame();
        // With tap disabled a tap is dropped; once it is enabled again the same tap counts.
        TouchKitSetup.Instance.EnableTap(false);
        Engine.Tap(free);
        Assert.Equal(0, taps);
        TouchKitSetup.Instance.EnableTap(true);
        Engine.Tap(free);
        Assert.Equal(1, taps);
        // A tap right after a drag is dropped, so the count stays 1.
        Engine.Drag(car + new Vector2(300, 0), car + new Vector2(0, 300), 0.3f);
        Engine.Tap(free);
        Assert.Equal(1, taps);
        // Waits 2.5 s so the fling from the previous drag has stopped before the next comparison,
        // which then sees only the new drag.
        Engine.Wait(2.5f);
        float turn = Turn;
        TouchKitSetup.Instance.EnableSwipe(false);
        Engine.Drag(car + new Vector2(300, 0), car + new Vector2(0, 300), 0.3f);
        Engine.Wait(0.5f);
        Assert.Equal(turn, Turn, 3);
    }

    /// <summary>
    /// Taps the screen point where the named scene object is drawn.
    /// </summary>
    static void TapWorld(string name) => Engine.Tap(Camera.main.WorldToScreenPoint(F(name).transform.position));

    [Fact]
    public void J09_menu_collapses_with_the_info_panel_opposite_tools_open_screens_modes_log()
    {
        ToExplore();
        CanvasGroup panel = C<CanvasGroup>("Explore/Info");
        Assert.True(F("Explore/ColorButton").activeSelf);
        // The info panel is hidden while the tool buttons show; toggling the menu hides the tools
        // and fades the panel in, and toggling again reverses both.
        Assert.Equal(0f, panel.alpha);
        Click("Explore/MenuButton");
        Assert.False(F("Explore/ColorButton").activeSelf);
        Assert.Equal(1f, panel.alpha, 2);
        Click("Explore/MenuButton");
        Assert.True(F("Explore/ColorButton").activeSelf);
        Assert.Equal(0f, panel.alpha, 2);
        // Each tool button opens its screen and Back returns to Explore, so every visit adds and
        // removes one stack entry.
        foreach ((string tool, State state) in new[] { ("Color", State.ColorPicker), ("Resize", State.Resize), ("Share", State.SharePreview),
            ("Tutorial", State.ExploreTutorial), ("Settings", State.Settings) })
        {
            Click("Explore/" + tool + "Button");
            Assert.Equal(state, Screen);
            Click("Overlay/BackButton");
            Assert.Equal(State.Explore, Screen);
        }
        // Tapping the interior ring point switches the visual mode: it logs an analytics event,
        // collapses the menu and titles the info panel.
        TapWorld("Ring/Interior");
        Engine.Wait(2f);
        Assert.Contains("explore_mode mode=interior", Analytics.Events);
        Assert.False(F("Explore/ColorButton").activeSelf);
        Assert.Equal("Interior", C<Text>("Explore/InfoTitle").text);
    }

    [Fact]
    public void Info_panel_cycles_its_texts_with_a_blank_between()
    {
        ToExplore();
        Click("Explore/MenuButton");
        // Builds an info entry whose title and description keys come from the mode name.
        CarVisualMode.StateInfo Info(string m) => new CarVisualMode.StateInfo { TitleKey = "Info_" + m + "_Title", DescriptionKey = "Info_" + m + "_Body" };
        UIScreenController.Instance.SetExplorationInfo(new[] { Info("Interior"), Info("Aerodynamics"), Info("Charging") });
        Text title = C<Text>("Explore/InfoTitle");
        var seen = new System.Collections.Generic.List<string> { title.text };
        // Steps 600 frames one by one and records each change of the title text, so every blank
        // and every title shows up in order.
        for (int i = 0; i < 600; i++)
        {
            Engine.Frame();
            if (title.text != seen[^1]) seen.Add(title.text);
        }
        // One step a cycle, from the first entry: the index moves on once per fade-out.
        Assert.Equal(new[] { "", seen[1], "", seen[3], "", seen[5], "", seen[1] }, seen.Take(8));
        // Titles follow the order the entries were given in.
        Assert.Equal(new[] { "Interior", "Aerodynamics", "Charging" }, new[] { seen[1], seen[3], seen[5] });
    }

    /// <summary>
    /// Read fresh on every access, so it shows the paint applied at that moment.
    /// </summary>
    static Material Paint => C<MeshRenderer>("Body").sharedMaterial;

    [Fact]
    public void J15_presets_paint_the_picker_previews_the_camera_and_leaving_restores()
    {
        ToExplore();
        Click("Explore/ColorButton");
        Assert.True(F("Color/Red").activeSelf);
        // While the picker is open the paint previews the camera image's colour, green 0.4 here,
        // after two frames.
        Engine.SetCameraImage(new Color(0.2f, 0.4f, 0.6f));
        Engine.Frames(2);
        Assert.Equal(0.4f, Paint.color.g, 2);
        Click("Color/Red", 0.5f);
        // A preset sets the paint exactly and logs its hex code with custom=False.
        Assert.Equal(Color.red, Paint.color);
        Assert.Contains("color_picked color=FF0000 custom=False", Analytics.Events);
        Click("Overlay/BackButton");
        Assert.False(F("Color/Red").activeSelf);
        // Reopening the picker resumes the camera preview, and leaving without confirming restores
        // the last preset chosen.
        Click("Explore/ColorButton");
        Assert.Equal(0.4f, Paint.color.g, 2);
        Assert.Equal(1f, F("Color/SelectButton").GetComponentInChildren<Graphic>().color.a);
        Click("Overlay/BackButton");
        Assert.Equal(Color.red, Paint.color);
    }

    [Fact]
    public void Confirmed_picker_colour_stays_after_leaving()
    {
        ToExplore();
        Click("Explore/ColorButton");
        Engine.SetCameraImage(new Color(0.2f, 0.4f, 0.6f));
        Engine.Frames(2);
        // Confirming logs the camera colour: 0.2, 0.4, 0.6 times 255 give 51, 102, 153, logged as
        // 336699 with custom=True, and that colour stays after Back.
        Click("Color/SelectButton", 0.5f);
        Assert.Contains("color_picked color=336699 custom=True", Analytics.Events);
        Click("Overlay/BackButton");
        Assert.Equal(0.6f, Paint.color.b, 2);
    }

    [Fact]
    public void J18_language_buttons_sorted_by_name_switch_translations_and_title()
    {
        ToMain();
        Click("Main/LanguageButton");
        // Language buttons are created at runtime, so they are picked by their (Clone) suffix;
        // their labels come sorted by name.
        Button[] buttons = Object.FindObjectsOfType<Button>().Where(b => b.name.EndsWith("(Clone)")).ToArray();
        Assert.Equal(new[] { "Deutsch", "English" }, buttons.Select(b => b.GetComponentInChildren<Text>().text));
        // buttons[0] is Deutsch, so German becomes current and the overlay title translates.
        Engine.Click(buttons[0].gameObject);
        Assert.Equal("German", I2.Loc.LocalizationManager.CurrentLanguage);
        Assert.Equal("Sprache", C<Text>("Overlay/TitleLabel").text);
        // Three other controls also set the language: a button, a dropdown whose index 1 is
        // German, and a toggle whose label switches between the two names shown.
        Click("Language/SetEnglish", 0.1f);
        Assert.Equal("English", I2.Loc.LocalizationManager.CurrentLanguage);
        C<Dropdown>("Language/Dropdown").value = 1;
        Assert.Equal("German", I2.Loc.LocalizationManager.CurrentLanguage);
        Click("Language/Toggle", 0.1f);
        Assert.Equal("Spanish", C<Text>("Language/Toggle/Label").text);
        Click("Language/Toggle", 0.1f);
        Assert.Equal("English", C<Text>("Language/Toggle/Label").text);
        Click("Overlay/BackButton");
        // After Back the main screen's German toggle shows the choice made.
        Assert.True(C<Toggle>("Main/LanguageGerman").isOn);
    }
}
