/*
 * Builds a ring menu by reflection and checks how its highlight, rail and labels follow a viewer,
 * driven either by an angle sensor or by manual calls. Ring fills the private nested
 * AreaTextureInfo array with one entry per state and places a layer 8 trigger item for each, so
 * the placement tests can reuse it. Rig adds a camera as the viewer and an optional sensor at the
 * ring's centre that splits angles into near and far halves. It also adds the dynamic label
 * hierarchy whose colours and font styles the tests read.
 */
using System;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using S = CarModeController.CarModeState;

public class RingMenuTests : World
{
    /// <summary>
    /// Red is the colour the highlight bar takes; Grey is every renderer's starting colour, which
    /// the bar returns to when cleared.
    /// </summary>
    static readonly Color Grey = Color.grey, Red = Color.red, Yellow = Color.yellow;

    /// <summary>
    /// Creates a renderer on a new object with its own shaderless material of the given colour, so
    /// no two renderers share a material.
    /// </summary>
    static MeshRenderer Mesh(string name, Color color)
    {
        MeshRenderer r = Add<MeshRenderer>(name);
        r.sharedMaterial = new Material((Shader)null) { color = color };
        return r;
    }

    /// <summary>
    /// Makes a tap target on layer 8 with a box collider and its private target state set by name,
    /// so a ray masked to MenuInput can hit it.
    /// </summary>
    static RaycastToTrigger Item(S state, Vector3 at)
    {
        RaycastToTrigger t = Add<RaycastToTrigger>("Item" + state);
        t.transform.position = at;
        t.gameObject.layer = 8;
        t.gameObject.AddComponent<BoxCollider>();
        Engine.Set(t, "_targetCarModeState", state);
        return t;
    }

    // The ring at (0,0,5) facing a viewer at the origin, one area per state: texture offset i/4+0.25, rail angle 90*i.
    public static MenuRailHighlightFollowAndSelect Ring(Transform target, TargetLocationSensor sensor, params S[] states)
    {
        Engine.SetLayer(8, "MenuInput");
        // AreaTextureInfo is non-public, so the array is created through reflection with that
        // element type, matching the private field it is assigned to.
        Type info = typeof(MenuRailHighlightFollowAndSelect).GetNestedType("AreaTextureInfo", System.Reflection.BindingFlags.NonPublic);
        Array areas = Array.CreateInstance(info, states.Length);
        for (int i = 0; i < states.Length; i++)
        {
            // Passing true lets Activator use a non-public parameterless constructor.
            object a = Activator.CreateInstance(info, true);
            // Items sit at z = 5, each 3 units above the last, so the first is on the ring's
            // centre, straight ahead of a viewer at the origin.
            RaycastToTrigger item = Item(states[i], new Vector3(0, 3 * i, 5));
            // With three states the offsets are 0.25, 0.5 and 0.75 and the rail angles 0, 90 and
            // 180; each item serves as both highlight and input trigger.
            foreach (var (f, v) in new (string, object)[] { ("LocationAreaName", states[i].ToString()), ("TextureOffset", 0.25f + i / 4f), ("RailAngle", 90f * i), ("RaycastingTriggerHighlight", item), ("RaycastingTriggerInput", item) })
                Engine.Set(a, f, v);
            areas.SetValue(a, i);
        }
        MenuHighlightBar bar = Mesh("Highlight", Grey).gameObject.AddComponent<MenuHighlightBar>();
        bar._railHighlight = bar.transform;
        bar._rail = Mesh("Rail", Grey).transform;
        bar._colorHighlight = Red;
        MenuRailHighlightFollowAndSelect ring = Add<MenuRailHighlightFollowAndSelect>("Ring");
        ring.transform.position = new Vector3(0, 0, 5);
        ring._target = target;
        ring._materialRail = new Material((Shader)null);
        ring._gameObjectTextBack = Mesh("TextBack", Grey).gameObject;
        ring._highlightBar = bar;
        // Sensor use follows whether a sensor is passed, so with null the ring is driven only by
        // OnHighlightChange and taps.
        Engine.Set(ring, "_useLocatorSensor", sensor != null);
        Engine.Set(ring, "_locationSensor", sensor);
        Engine.Set(ring, "_areasSwitchInfo", areas);
        return ring;
    }

    Text _dna, _interior;
    Transform _viewer;
    MenuRailHighlightFollowAndSelect _ring;

    // The sensor's areas are named after near (seen from the origin) and far (from z = 10); the ring has those two, or the given states.
    void Rig(bool sensed, S near = S.DesignDNA, S far = S.Interior, params S[] states)
    {
        Engine.Build(() =>
        {
            Camera cam = Add<Camera>("Cam");
            cam.tag = "MainCamera";
            _viewer = cam.transform;
            TargetLocationAngleSensor sensor = null;
            if (sensed)
            {
                sensor = Add<TargetLocationAngleSensor>("Sensor");
                sensor.transform.position = new Vector3(0, 0, 5);
                Engine.Set(sensor, "_target", _viewer);
                // Near covers 90 to 270 degrees and far wraps from 270 through 0 to 90; the box
                // collider under the sensor gives it an inside volume.
                Engine.Set(sensor, "_areas", new[] { new AngleAreaDefinition { Name = near.ToString(), MinAngle = 90, MaxAngle = 270 }, new AngleAreaDefinition { Name = far.ToString(), MinAngle = 270, MaxAngle = 90 } });
                Add<BoxCollider>("Inside", sensor.transform);
            }
            // Without explicit states the ring holds just near then far, giving texture offsets
            // 0.25 and 0.5.
            _ring = Ring(_viewer, sensor, states.Length > 0 ? states : new[] { near, far });
            Transform items = Add<DynamicMenuSettings>("Items", Add<MenuRailDynamicText>("RailText").transform).transform;
            items.GetComponent<DynamicMenuSettings>()._menuSettings = new DynamicMenuSettings.MenuSettings
            {
                _normal = new DynamicMenuSettings.ColorSettings { _text = Color.white },
                _highlight = new DynamicMenuSettings.ColorSettings { _text = Yellow },
            };
            // The label parents are named bgcolor_ plus a state; the tests expect the DesignDNA
            // and Interior labels to be styled under those names.
            _dna = Add<Text>("Label", Add<Image>("bgcolor_DesignDNA", items).transform);
            _interior = Add<Text>("Label", Add<Image>("bgcolor_Interior", items).transform);
        });
    }

    [Fact]
    public void J13_ring_highlights_the_sensed_area_follows_the_viewer_and_a_tap_on_an_item_asks_for_its_mode()
    {
        Rig(true);
        S asked = S.None;
        Engine.FindAny("ItemDesignDNA").GetComponent<RaycastToTrigger>().OnInputStateChange.AddListener(s => asked = s);
        // After half a second the viewer at the origin is in the near area, so the text back
        // should sit at DesignDNA's offset 0.25 and the rail material at 0.5.
        Engine.Wait(0.5f);
        Assert.Equal(0.25f, _ring._gameObjectTextBack.GetComponent<MeshRenderer>().material.mainTextureOffset.y, 3);
        Assert.True(_dna.transform.root.gameObject.activeSelf);
        Assert.Equal(FontStyle.Bold, _dna.fontStyle);
        Assert.Equal(Yellow, _dna.color);
        Assert.Equal(FontStyle.Normal, _interior.fontStyle);
        Assert.Equal(0.5f, _ring._materialRail.mainTextureOffset.y, 3);

        // The screen tap is expected to hit the DesignDNA item at the ring's centre and raise its
        // input event with that state.
        _ring.OnTapEvent(new Vector2(540, 1200));
        Assert.Equal(S.DesignDNA, asked);

        // At z = 10 the viewer is behind the ring, in the far area, so Interior's offset 0.5 and
        // bold style are expected and DesignDNA's label returns to white.
        _viewer.position = new Vector3(0, 0, 10);
        Engine.Wait(0.5f);
        Assert.Equal(0.5f, _ring._gameObjectTextBack.GetComponent<MeshRenderer>().material.mainTextureOffset.y, 3);
        Assert.Equal(FontStyle.Bold, _interior.fontStyle);
        Assert.Equal(Color.white, _dna.color);
        Assert.Equal(1f, _ring._materialRail.mainTextureOffset.y, 3);
    }

    [Fact]
    public void Highlight_slides_past_1_to_an_area_beyond_the_wrap_and_ignores_the_sensor_collider()
    {
        // Texture offsets 0.25, 0.5, 0.75, 1.0, 1.25: from Aerodynamics (0.75) to ElectricDrive (1.25).
        Rig(true, S.Aerodynamics, S.ElectricDrive, S.DesignDNA, S.Interior, S.Aerodynamics, S.Charging, S.ElectricDrive);
        // Reading material gives this renderer's own instance, so the same reference shows every
        // later offset change.
        Material back = _ring._gameObjectTextBack.GetComponent<MeshRenderer>().material;
        Engine.Wait(0.5f);
        Assert.Equal(0.75f, back.mainTextureOffset.y, 3);
        _viewer.position = new Vector3(0, 0, 10);
        Engine.Wait(0.5f);
        Assert.Equal(1.25f, back.mainTextureOffset.y, 3);
        // Standing at the sensor's centre, inside its collider, must leave the highlight where it
        // was and log no exception.
        _viewer.position = new Vector3(0, 0, 5);
        Engine.Wait(0.5f);
        Assert.Equal(1.25f, back.mainTextureOffset.y, 3);
        Assert.False(Engine.Logged("Exception"));
    }

    [Fact]
    public void Manual_highlight_lights_the_item_angle_and_a_state_without_rail_entry_clears_the_bar()
    {
        Rig(false);
        Renderer bar = _ring._highlightBar.GetComponent<Renderer>();
        // Interior is the second area, with rail angle 90, so the bar turns red and rotates to 90
        // about y.
        _ring.OnHighlightChange(S.Interior);
        Assert.Equal(Red, bar.material.color);
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 90, 0), bar.transform.localRotation) < 0.01f);
        // Drive has no area in this ring, so the bar is expected back at grey.
        _ring.OnHighlightChange(S.Drive);
        Assert.Equal(Grey, bar.material.color);
    }
}
