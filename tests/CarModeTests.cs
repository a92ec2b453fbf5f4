/*
 * Checks CarModeController switching in a scene that Modes builds: one inactive GameObject per
 * mode slot, a TouchScale with an AR controller, and an optional starting state. A new mode may be
 * entered only after the old one is left a frame later. A newer request made during that gap must
 * win, and input requests must be dropped in Intro or when the controller is not interactable.
 * SwitchCarMode must restore its first saved mode only once, and the ring tutorial arrows may
 * appear below scale one only until they have been seen.
 */
using System.Collections.Generic;
using StandIn;
using UnityARInterface;
using UnityEngine;
using Xunit;
using S = CarModeController.CarModeState;

public class CarModeTests : World
{
    /// <summary>
    /// These are private field names on the controller; each gets a fresh inactive object, so On
    /// can tell which mode is showing from activeSelf.
    /// </summary>
    static readonly string[] Slots = { "_defaultMode", "_lineModelMode", "_introMode", "_driveMode", "_hiddenMode", "_ringMenuTutorialArrows", "_ringMenu" };
    CarModeController _c;

    CarModeController Modes(S start = S.None)
    {
        Engine.Build(() =>
        {
            TouchScale ts = Add<TouchScale>("Scale");
            ts._ARController = Add<ARController>("AR");
            ts._cursor = new GameObject("Cursor");
            _c = Add<CarModeController>("Modes");
            // The controller gets its own new event object, so listeners attached by a test are
            // the only ones on it.
            Engine.Set(_c, "_onStateChange", new CarModeController.CarModeStateEvent());
            Engine.Set(_c, "_defaultScreenState", start);
            foreach (string f in Slots)
            {
                GameObject go = new GameObject(f);
                go.SetActive(false);
                Engine.Set(_c, f, go);
            }
        });
        return _c;
    }

    bool On(string slot) { return ((GameObject)Engine.Get(_c, slot)).activeSelf; }

    [Fact]
    public void J10_set_mode_leaves_the_old_mode_a_frame_later_then_enters_the_new()
    {
        CarModeController c = Modes();
        List<S> events = new List<S>();
        int changed = 0;
        ((CarModeController.CarModeStateEvent)Engine.Get(c, "_onStateChange")).AddListener(events.Add);
        c.OnStateChanged += () => changed++;

        c.SetMode(S.Default);
        Assert.True(On("_defaultMode"));
        // A change right after another one is deferred: Default stays current and visible until
        // later frames.
        c.SetMode(S.LineModel);
        Assert.Equal(S.Default, c.GetCurrentMode());
        Assert.True(On("_defaultMode"));
        Engine.Frames(3);
        Assert.Equal(S.LineModel, c.GetCurrentMode());
        Assert.False(On("_defaultMode"));
        Assert.True(On("_lineModelMode"));
        // Each entered state is reported once on the event and once through OnStateChanged, so two
        // entered modes give two events and a count of 2.
        Assert.Equal(new[] { S.Default, S.LineModel }, events);
        Assert.Equal(2, changed);
    }

    [Fact]
    public void Safe_change_during_a_pending_exit_enters_only_the_newest_state()
    {
        CarModeController c = Modes();
        c.SetMode(S.Default);
        List<S> entered = new List<S>();
        c.OnStateChanged += () => entered.Add(c.GetCurrentMode());
        c.SetMode(S.LineModel);
        // Hidden, requested while the exit from Default is still pending, replaces LineModel, so
        // LineModel is never entered or shown.
        c.SetMode(S.Hidden);
        Engine.Frames(4);
        Assert.Equal(new[] { S.Hidden }, entered);
        Assert.False(On("_lineModelMode"));
        Assert.True(On("_hiddenMode"));
        Assert.False(On("_defaultMode"));
    }

    [Fact]
    public void Input_set_mode_is_ignored_in_intro_and_when_not_interactable()
    {
        CarModeController c = Modes(S.Intro);
        Assert.True(On("_introMode"));
        c.Interactable = true;
        Engine.Frame();
        // In Intro even an interactable controller keeps its mode; the same request after leaving
        // Intro goes through.
        c.InputSetMode(S.Hidden);
        Engine.Frames(3);
        Assert.Equal(S.Intro, c.GetCurrentMode());

        c.SetMode(S.Default);
        Assert.False(On("_introMode"));
        Engine.Frame();
        c.InputSetMode(S.Hidden);
        Engine.Frames(3);
        Assert.Equal(S.Hidden, c.GetCurrentMode());

        c.Interactable = false;
        c.InputSetMode(S.Default);
        Engine.Frames(3);
        Assert.Equal(S.Hidden, c.GetCurrentMode());
    }

    [Fact]
    public void Temporary_switch_keeps_the_first_saved_mode_and_restores_it_once()
    {
        CarModeController c = Modes();
        SwitchCarMode s = Add<SwitchCarMode>("Switch");
        c.SetMode(S.Default);
        // The first switch saves Default. A second switch made while already in Drive must leave
        // the mode unchanged.
        s.SwitchToNewMode(S.Drive);
        Engine.Frames(3);
        Assert.True(On("_driveMode"));
        s.SwitchToNewMode(S.Hidden);
        Engine.Frames(3);
        Assert.Equal(S.Drive, c.GetCurrentMode());
        s.RestoreToOldMode();
        Engine.Frames(3);
        Assert.Equal(S.Default, c.GetCurrentMode());
        Assert.False(On("_driveMode"));
        c.SetMode(S.Hidden);
        Engine.Frames(3);
        // The saved mode is used up by the first restore, so restoring again leaves Hidden in
        // place.
        s.RestoreToOldMode();
        Engine.Frames(3);
        Assert.Equal(S.Hidden, c.GetCurrentMode());
    }

    [Fact]
    public void Ring_tutorial_arrows_show_below_scale_one_once_per_install_and_hide_each_frame_at_one()
    {
        CarModeController c = Modes();
        TouchScale ts = TouchScale.Instance;
        c.SetMode(S.Default);
        Assert.False(On("_ringMenuTutorialArrows"));
        ts.SetScale(0);
        Engine.Frame();
        Assert.True(On("_ringMenuTutorialArrows"));
        ts.SetScale(1);
        Engine.Frame();
        Assert.False(On("_ringMenuTutorialArrows"));

        Engine.SetPaths(Application.persistentDataPath, null);
        // Showing the arrows once stores 1 under SeenRingMenuTutorial in PlayerPrefs.
        Assert.Equal(1, PlayerPrefs.GetInt("SeenRingMenuTutorial"));
        ts.SetScale(0);
        c.SetMode(S.Hidden);
        Engine.Frames(3);
        c.SetMode(S.Default);
        Engine.Frames(3);
        // With the flag stored, scale 0 no longer brings the arrows back after Default is entered
        // again.
        Assert.False(On("_ringMenuTutorialArrows"));
    }
}
