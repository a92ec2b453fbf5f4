/*
 * Holds the shared Parts test helpers, the location sensor tests and the menu mesh and text tests.
 * Each sensor test records OnAreaChanged events as names, moves a target through fixed positions,
 * lets frames pass, and compares the joined names. Repeated positions inside one area must not
 * produce a second event. The menu tests check the ring and disc meshes built from the number of
 * sensor areas, and how the highlighted mode is coloured and underlined.
 */
using System.Collections.Generic;
using System.Linq;
using static StandIn.Engine;
using TMPro;
using UnityEngine;
using Xunit;
using static Xunit.Assert;

// Helpers of the component tests.
public abstract class Parts : World
{
    /// <summary>
    /// Creates a GameObject with the given component types. It is parented with worldPositionStays
    /// false, so its local transform is kept rather than its world placement.
    /// </summary>
    protected static GameObject Go(string name, Transform parent = null, params System.Type[] parts)
    {
        GameObject go = new GameObject(name, parts);
        if (parent != null) go.transform.SetParent(parent, false);
        return go;
    }

    /// <summary>
    /// The material has a null shader and exists only to hold the given colour.
    /// </summary>
    protected static Material Mat(Color c) { return new Material((Shader)null) { color = c }; }

    protected static Camera MainCam()
    {
        Camera cam = Add<Camera>("Main Camera");
        // The tag is set so code that looks up the main camera finds this one.
        cam.tag = "MainCamera";
        return cam;
    }

    /// <summary>
    /// Checks that actual lies within eps of expected, with a default tolerance of 0.001.
    /// </summary>
    protected static void Near(float expected, float actual, float eps = 1e-3f) { InRange(actual, expected - eps, expected + eps); }

    /// <summary>
    /// Passes when the two vectors are less than 0.001 apart, and prints the actual vector when the
    /// check fails.
    /// </summary>
    protected static void Near(Vector3 expected, Vector3 actual) { True((expected - actual).magnitude < 1e-3f, actual.ToString()); }
}

public class J12_LocationSensors : Parts
{
    /// <summary>
    /// Builds an angle area from its name and its minimum and maximum angle; Front uses 315 to 45,
    /// an area that wraps past 0.
    /// </summary>
    static AngleAreaDefinition A(string n, float min, float max) { return new AngleAreaDefinition { Name = n, MinAngle = min, MaxAngle = max }; }

    static List<string> Watch(TargetLocationSensor s)
    {
        List<string> seen = new List<string>();
        // A null area is recorded as the text "null", so leaving every area shows up in the joined
        // result.
        s.OnAreaChanged += a => seen.Add(a == null ? "null" : a.Name);
        return seen;
    }

    [Fact]
    public void J12_angle_sensor_reports_each_area_change_once_wrapping_past_0()
    {
        Transform car = null;
        TargetLocationAngleSensor s = null;
        Build(() =>
        {
            car = Go("Car").transform;
            s = Add<TargetLocationAngleSensor>("Sensor");
            Set(s, "_target", car);
            // Four 90 degree areas around the sensor, with Front spanning 315 to 45 degrees.
            Set(s, "_areas", new[] { A("Front", 315, 45), A("Right", 45, 135), A("Back", 135, 225), A("Left", 225, 315) });
        });
        List<string> seen = Watch(s);
        // 3, 357 (higher up), 90, 180, 270, 320 degrees
        foreach (Vector3 p in new[] { new Vector3(0.1f, 0, 2), new Vector3(-0.1f, 3, 2), new Vector3(2, 0, 0), new Vector3(0, 0, -2), new Vector3(-2, 0, 0), new Vector3(-1, 0, 1.2f) })
        {
            car.position = p;
            // Two frames per position give the sensor time to report before the next move.
            Frames(2);
        }
        // Turning the sensor 180 degrees moves the last target from 320 to 140 degrees relative to
        // it, which is Back.
        s.transform.rotation = Quaternion.Euler(0, 180, 0);
        Frame();
        // The 357 degree point, though higher, is still Front and adds no event, so Front appears
        // only once at the start.
        Equal("Front Right Back Left Front Back", string.Join(" ", seen));
    }

    [Fact]
    public void Bounds_sensor_takes_first_listed_area_and_null_once_in_own_collider()
    {
        Transform car = null;
        TargetLocationBoundsSensor s = null;
        Build(() =>
        {
            car = Go("Car").transform;
            // The target starts inside both triggers, before any event is being watched.
            car.position = new Vector3(0, 0, 6.5f);
            s = Add<TargetLocationBoundsSensor>("Sensor");
            // The sensor's own 2 unit box spans z from -1 to 1, and being inside it must report
            // null.
            s.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 2;
            Set(s, "_target", car);
            TriggerAreaDefinition T(string n, float z)
            {
                BoxCollider c = Add<BoxCollider>(n);
                c.size = Vector3.one * 4;
                c.isTrigger = true;
                c.transform.position = new Vector3(0, 0, z);
                return new TriggerAreaDefinition { Name = n, Trigger = c };
            }
            // A spans z 3 to 7 and B spans z 4 to 8, so they overlap.
            Set(s, "_areas", new[] { T("A", 5), T("B", 6) });
        });
        List<string> seen = Watch(s);
        // At 6.5 both triggers hold the target and A wins as the first listed. At 7.5 only B does,
        // and 0 and 0.5 are in the own collider. At 20 no change is reported, and 5 is back in A.
        foreach (float z in new[] { 6.5f, 7.5f, 0f, 0.5f, 20f, 5f })
        {
            car.position = new Vector3(0, 0, z);
            Frames(2);
        }
        Equal("A B null A", string.Join(" ", seen));
    }
}

public class J14_MenuMeshesAndText : Parts
{
    [Fact]
    public void J14_selection_circle_builds_platform_disc_and_ring_from_sensor_areas()
    {
        MeshSelectionCircle c = null;
        Material podest = Mat(Color.gray), menu = Mat(Color.white);
        Build(() =>
        {
            TargetLocationAngleSensor s = Add<TargetLocationAngleSensor>("Sensor");
            // Four empty area definitions; only their count matters to the meshes.
            Set(s, "_areas", Enumerable.Range(0, 4).Select(i => new AngleAreaDefinition()).ToArray());
            c = Add<MeshSelectionCircle>("Circle");
            c._sensor = s;
            c._podestMaterial = podest;
            c._menuMaterial = menu;
        });
        Frame();
        Mesh disc = FindAny("Platform").GetComponent<MeshFilter>().sharedMesh, ring = FindAny("Menu").GetComponent<MeshFilter>().sharedMesh;
        Same(podest, FindAny("Platform").GetComponent<MeshRenderer>().sharedMaterial);
        // 192 triangle indices mean 64 triangles for the disc.
        Equal(64 * 3, disc.triangles.Length);
        Near(2.5f, disc.vertices.Max(v => v.magnitude));
        // 4 areas of floor(64/4+1) = 17 quads plus one contrast quad each; one text row per area
        Equal((4 * 17 + 4) * 6, ring.vertices.Length);
        // Every ring vertex lies on the inner radius 2.5 or the outer radius 2.75.
        All(ring.vertices, v => True(Mathf.Abs(v.magnitude - 2.5f) < 1e-3f || Mathf.Abs(v.magnitude - 2.75f) < 1e-3f));
        // The highest v coordinate is 0.1 plus 0.15 for each of the four text rows, which is 0.7.
        Near(0.1f + 4 * 0.15f, ring.uv.Max(u => u.y));
    }

    [Fact]
    public void Menu_text_colours_and_underlines_the_highlighted_mode()
    {
        DynamicMenuText text = null;
        TextMeshPro a = null, b = null;
        MeshRenderer R(string n, Transform p = null)
        {
            MeshRenderer r = Add<MeshRenderer>(n, p);
            r.sharedMaterial = Mat(Color.black);
            return r;
        }
        Build(() =>
        {
            text = Add<DynamicMenuText>("MenuText");
            // The settings object sits under the menu text, and its children text_A and text_B
            // each have a bg renderer below them.
            DynamicMenuSettings modes = Add<DynamicMenuSettings>("Modes", text.transform);
            Go("Intro", text.transform);
            modes._menuSettings._normal = new DynamicMenuSettings.ColorSettings { _text = Color.white, _background = Color.gray };
            modes._menuSettings._highlight = new DynamicMenuSettings.ColorSettings { _text = Color.yellow, _background = Color.red };
            a = Add<TextMeshPro>("text_A", modes.transform);
            b = Add<TextMeshPro>("text_B", modes.transform);
            R("bg", a.transform);
            R("bg", b.transform);
            // text_A starts bold and underlined, so the test can see the underline being removed
            // when it is not the highlighted mode.
            a.fontStyle = FontStyles.Bold | FontStyles.Underline;
            text._materialMenuDots = text._materialMenuDotsIntro = R("Dots");
            text._materialMenuHighlight = R("Bar");
        });
        Frames(3);
        // Before any mode is shown, the menu text has hidden itself after three frames.
        False(text.gameObject.activeSelf);

        text.ShowCarModes("B");
        Color tint = Color.yellow;
        // The expected background tint is the highlight text colour with alpha 0.
        tint.a = 0;
        // After ShowCarModes("B") the menu is active and Intro is hidden. The non-highlighted A
        // gets the normal text colour and keeps only Bold.
        Equal((true, false, Color.white, FontStyles.Bold), (text.gameObject.activeSelf, FindAny("Intro").activeSelf, a.color, a.fontStyle));
        // The highlighted B gets the highlight text colour and only Underline.
        Equal((Color.yellow, FontStyles.Underline, tint), (b.color, b.fontStyle, b.transform.GetChild(0).GetComponent<Renderer>().material.GetColor("_TintColor")));
        // The dots renderer takes the normal background colour, and the bar takes the highlight
        // background colour.
        Equal((Color.gray, Color.red), (text._materialMenuDots.material.color, text._materialMenuHighlight.material.color));
        Frames(3);
        // Once modes have been shown, the menu stays active through later frames.
        True(text.gameObject.activeSelf);
    }
}
