/*
 * Checks small object and UI helpers on the Parts base: transforms that hold a rotation, follow a
 * target or reset, objects switched by sets, toggles, touches or names, and UI that reflects
 * battery, toggles, platform, safe area and pointer hits. Each test builds its scene with Build,
 * drives it with frames, waits, touches or device and screen settings from StandIn.Engine, and
 * checks only the visible result.
 */
using static StandIn.Engine;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using static Xunit.Assert;

public class J27_ObjectHelpers : Parts
{
    [Fact]
    public void J27_fixed_rotation_ignores_the_parent_turning()
    {
        Transform t = null;
        Build(() => t = Add<FixedRotation>("Label", Go("Car").transform).transform);
        Frame();
        t.parent.rotation = Quaternion.Euler(0, 90, 0);
        Frame();
        // The label keeps an identity rotation in world space even after its parent turns 90
        // degrees.
        True(t.rotation == Quaternion.identity);
    }

    [Fact]
    public void J27_follow_object_keeps_its_offset_to_the_target()
    {
        FollowObject f = null;
        Build(() =>
        {
            f = Add<FollowObject>("Shadow");
            Set(f, "_followMe", Go("Car").transform);
            Set(f, "_offset", Vector3.up);
        });
        FindAny("Car").transform.position = new Vector3(1, 0, 2);
        Frame();
        // The shadow sits at the target's (1, 0, 2) plus the up offset.
        Near(new Vector3(1, 1, 2), f.transform.position);
    }

    [Fact]
    public void J27_trail_clear_puts_its_parent_back_when_enabled_again()
    {
        TrailClear t = null;
        Build(() =>
        {
            t = Add<TrailClear>("Trail", Go("Wheel").transform);
            t.transform.localPosition = Vector3.forward;
        });
        // Moving the parent while the trail is inactive and then enabling it puts the parent back
        // at the zero local position it started with.
        t.gameObject.SetActive(false);
        t.transform.parent.localPosition = new Vector3(5, 0, 0);
        t.gameObject.SetActive(true);
        Equal(Vector3.zero, t.transform.parent.localPosition);
    }

    [Fact]
    public void J27_game_object_set_applies_its_states_and_reverts_them_on_disable()
    {
        GameObjectSet s = null;
        GameObject on = null, off = null;
        Build(() =>
        {
            s = Add<GameObjectSet>("Set");
            s._set = new[] { new GameObjectSet.Set { _go = on = Go("On") }, new GameObjectSet.Set { _go = off = Go("Off"), _active = false } };
        });
        Equal((true, false), (on.activeSelf, off.activeSelf));
        // Disabling the set inverts each state rather than restoring the one before: On, active
        // since creation, ends inactive and Off ends active.
        s.enabled = false;
        Equal((false, true), (on.activeSelf, off.activeSelf));
    }

    [Fact]
    public void J27_toggle_game_object_flips_it_and_colours_the_button()
    {
        ToggleGameObject t = Add<ToggleGameObject>("Panel");
        Image b = Add<Image>("Button");
        // The panel starts active, so the first toggle hides it and tints the button magenta, and
        // the second shows it again with white.
        t.ToggleActive(b);
        Equal((false, Color.magenta), (t.gameObject.activeSelf, b.color));
        t.ToggleActive(b);
        Equal((true, Color.white), (t.gameObject.activeSelf, b.color));
    }

    [Fact]
    public void J27_enable_disable_event_fires_its_events()
    {
        string seen = "";
        OnEnableDisableEvent e = null;
        Build(() =>
        {
            e = Add<OnEnableDisableEvent>("Hint");
            Listen(e, "_onEnable", () => seen += "+");
            Listen(e, "_onDisable", () => seen += "-");
        });
        // Build gives the first "+". Deactivating gives "-", enabling an already enabled component
        // adds nothing, and reactivating gives the last "+".
        e.gameObject.SetActive(false);
        e.enabled = true;
        e.gameObject.SetActive(true);
        Equal("+-+", seen);
    }

    [Fact]
    public void J27_activate_by_touch_steps_scales_once_per_touch_with_matching_fingers()
    {
        ActivateByTouch a = null;
        Build(() =>
        {
            a = Add<ActivateByTouch>("Debug");
            a._gameObjects = new[] { Go("Car") };
            a._scales = new[] { Vector3.one, Vector3.one * 2 };
        });
        Transform car = a._gameObjects[0].transform;
        // Scale 5 survives a frame with no touch, so nothing is written without a touch.
        car.localScale = Vector3.one * 5;
        Frame();
        Equal(Vector3.one * 5, car.localScale);
        TouchDown(0, new Vector2(10, 10));
        Frame();
        Equal(Vector3.one, car.localScale);
        // A finger still held down does not step again, so the reset scale of 5 stays.
        car.localScale = Vector3.one * 5;
        Frame();
        Equal(Vector3.one * 5, car.localScale);
        TouchUp(0);
        Frames(2);
        TouchDown(0, new Vector2(10, 10));
        Frame();
        // A new press after release applies the next entry of _scales, stepping once per touch.
        Equal(Vector3.one * 2, car.localScale);
    }

    [Fact]
    public void J27_child_selector_shows_one_named_child()
    {
        ChildSelectorTouch c = null;
        Build(() =>
        {
            c = Add<ChildSelectorTouch>("Cars");
            c.__text = Add<Text>("Label");
            Go("A", c.transform);
            Go("B", c.transform);
        });
        Frame();
        // After the first frame only B is checked, and it is hidden.
        False(FindAny("B").activeSelf);
        c.ActivateChild("A");
        c.ActivateChild("B");
        // An unknown name changes nothing, so B, the last valid choice, stays the only child
        // showing.
        c.ActivateChild("None");
        Frame();
        Equal((false, true), (FindAny("A").activeSelf, FindAny("B").activeSelf));
        // The label is refreshed with the selection B followed by a frame-rate reading.
        StartsWith("0 B fps:", c.__text.text);
    }
}

public class J28_UIHelpers : Parts
{
    /// <summary>
    /// Only the battery level and status change between calls; every other device setting passed
    /// here stays fixed.
    /// </summary>
    static void Battery(float level, BatteryStatus status) { SetDevice(4096, level, status, SystemLanguage.English, NetworkReachability.ReachableViaLocalAreaNetwork); }

    static Image OnCanvas(string name)
    {
        Add<EventSystem>("EventSystem");
        // The image is placed under a new canvas next to an EventSystem, so a pointer can hit it.
        return Go(name, Add<Canvas>("Canvas").transform, typeof(RectTransform), typeof(Image)).GetComponent<Image>();
    }

    // A 1000x2000 screen whose safe area is 90% of it in each direction.
    static void Notched() { SetScreen(1000, 2000, new Rect(50, 100, 900, 1800)); }

    [Fact]
    public void J28_battery_shows_charging_at_once_and_refreshes_the_level_every_2_s()
    {
        Battery(0.57f, BatteryStatus.Discharging);
        BatteryStatusUI ui = null;
        Build(() =>
        {
            ui = Add<BatteryStatusUI>("Battery");
            Set(ui, "_chargingImage", Add<Image>("Charging"));
            Set(ui, "_levelImage", Add<Image>("Level"));
            Set(ui, "_levelLabel", Add<Text>("Label"));
        });
        Image level = FindAny("Level").GetComponent<Image>();
        Text label = FindAny("Label").GetComponent<Text>();
        GameObject charging = FindAny("Charging");
        // On build the level 0.57 shows at once as fill 0.57 and label 57, with the charging image
        // hidden.
        Equal((true, false, 0.57f, "57"), (level.gameObject.activeSelf, charging.activeSelf, level.fillAmount, label.text));
        Battery(0.4f, BatteryStatus.Discharging);
        Wait(1.5f);
        // The level is polled every 2 s: after 1.5 s the label still reads 57, and by 2.1 s it
        // reads 40.
        Equal("57", label.text);
        Wait(0.6f);
        Equal("40", label.text);
        Battery(0.4f, BatteryStatus.Charging);
        // A switch to charging shows within one frame instead of waiting for the 2 s poll.
        Frame();
        Equal((false, true), (level.gameObject.activeSelf, charging.activeSelf));
    }

    [Fact]
    public void J28_text_colour_follows_the_toggle()
    {
        ChangeTextColorOnToggle c = null;
        Build(() =>
        {
            Toggle t = Add<Toggle>("Toggle");
            t.isOn = true;
            c = Add<ChangeTextColorOnToggle>("Label");
            Set(c, "_targetToggle", t);
            Set(c, "_toggleOnColor", (Color32)Color.red);
            Set(c, "_toggleOffColor", (Color32)Color.blue);
        });
        // The colour is taken from the toggle's on state as soon as the scene is built.
        Equal(Color.red, c.GetComponent<Text>().color);
        c.RefreshColorState(false);
        Equal(Color.blue, c.GetComponent<Text>().color);
    }

    [Fact]
    public void J28_custom_toggle_shows_option_a_when_on_and_b_when_off()
    {
        CustomToggle c = Add<CustomToggle>("Switch");
        c.m_toggle = Add<Toggle>("Toggle");
        c.m_toggleBackground = Add<Image>("Background");
        c.m_optionA = new Sprite();
        c.m_optionB = new Sprite();
        c.m_toggle.isOn = true;
        c.ChangeBackground();
        Same(c.m_optionA, c.m_toggleBackground.sprite);
        c.m_toggle.isOn = false;
        c.ChangeBackground();
        Same(c.m_optionB, c.m_toggleBackground.sprite);
    }

    [Fact]
    public void J28_pointer_enter_is_forwarded_with_the_toggle()
    {
        Toggle entered = null, toggle = null;
        Build(() =>
        {
            ToggleUIPointerEnterEventForward f = OnCanvas("Item").gameObject.AddComponent<ToggleUIPointerEnterEventForward>();
            Set(f, "_toggle", toggle = Add<Toggle>("Toggle"));
            f.OnPointerEnter += t => entered = t;
        });
        // A touch on the item raises OnPointerEnter carrying the toggle set in _toggle, not the
        // item itself.
        TouchDown(0, new Vector2(540, 1200));
        Frame();
        Same(toggle, entered);
    }

    [Fact]
    public void J28_browser_button_opens_the_url_of_the_platform()
    {
        OpenBrowserButtonUI b = Add<OpenBrowserButtonUI>("Imprint");
        Set(b, "_urlAndroid", "http://a/");
        Set(b, "_urliOS", "http://i/");
        Set(b, "_urlFallback", "http://f/");
        foreach ((RuntimePlatform p, string url) in new[] { (RuntimePlatform.Android, "a"), (RuntimePlatform.IPhonePlayer, "i"), (RuntimePlatform.WindowsEditor, "f") })
        {
            SetPlatform(p);
            b.OpenBrowser();
            // Each platform must log an OpenURL of its own address, and the Windows editor uses
            // _urlFallback.
            EndsWith("OpenURL: http://" + url + "/", Logs[Logs.Count - 1]);
        }
    }

    [Fact]
    public void J28_canvas_safe_area_sets_the_reference_resolution_to_the_design_resolution()
    {
        Notched();
        Build(() => Go("Safe", null, typeof(CanvasScaler), typeof(CanvasScreenSafeArea)));
        Frame();
        // The reference stays the 1080 by 1920 design resolution whatever the 1000 by 2000 screen.
        Equal(new Vector2(1080, 1920), FindAny("Safe").GetComponent<CanvasScaler>().referenceResolution);
    }

    [Fact]
    public void J28_safe_area_margins_inset_each_side_by_half_the_missing_fraction_of_the_reference()
    {
        Notched();
        RectTransform inset = null;
        Build(() =>
        {
            CanvasScaler scaler = Add<CanvasScaler>("Canvas");
            scaler.referenceResolution = new Vector2(1080, 1920);
            inset = (RectTransform)Go("Panel", scaler.transform, typeof(RectTransform), typeof(RectTransformWithSafeAreaMargings)).transform;
        });
        // Each side loses 5% of the screen: 0.05 × 1080 = 54 and 0.05 × 1920 = 96, so the min
        // offset is (54, 96) and the max offset is (-54, -96).
        Equal((new Vector2(54, 96), new Vector2(-54, -96)), (inset.offsetMin, inset.offsetMax));
    }

    [Fact]
    public void J28_pointer_over_ui_only_where_a_graphic_is()
    {
        Build(() => OnCanvas("Button"));
        True(EventSystemExt.IsPointerOverUIObject(new Vector2(540, 1200)));
        // A point near the screen corner is over no graphic, so it does not count as over UI.
        False(EventSystemExt.IsPointerOverUIObject(new Vector2(5, 5)));
    }
}
