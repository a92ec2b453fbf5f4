using System.Collections.Generic;
using System.Linq;
using StandIn;
using TMPro;
using UnityEngine;
using Xunit;

// Shared helpers of the component tests (J12..J29).
public abstract class Parts : World
{
    protected static GameObject Go(string name, Transform parent = null, params System.Type[] parts)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        foreach (System.Type t in parts) go.AddComponent(t);
        return go;
    }

    protected static Material Mat(Color c) { return new Material((Shader)null) { color = c }; }

    protected static Camera MainCam()
    {
        Camera cam = Add<Camera>("Main Camera");
        cam.tag = "MainCamera";
        return cam;
    }

    protected static void Near(float expected, float actual, float eps = 1e-3f) { Assert.True(Mathf.Abs(expected - actual) < eps, expected + " != " + actual); }
    protected static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 1e-3f, expected + " != " + actual); }
}

public class J12_LocationSensors : Parts
{
    static AngleAreaDefinition A(string n, float min, float max) { return new AngleAreaDefinition { Name = n, MinAngle = min, MaxAngle = max }; }

    static List<string> Watch(TargetLocationSensor s)
    {
        List<string> seen = new List<string>();
        s.OnAreaChanged += a => seen.Add(a == null ? "null" : a.Name);
        return seen;
    }

    [Fact]
    public void J12_angle_sensor_reports_each_area_change_once_wrapping_past_0()
    {
        Transform car = null;
        TargetLocationAngleSensor s = null;
        Engine.Build(() =>
        {
            car = Go("Car").transform;
            s = Add<TargetLocationAngleSensor>("Sensor");
            Engine.Set(s, "_target", car);
            Engine.Set(s, "_areas", new[] { A("Front", 315, 45), A("Right", 45, 135), A("Back", 135, 225), A("Left", 225, 315) });
        });
        List<string> seen = Watch(s);
        // 3 deg, 357 deg (higher up), 90, 180, 270, 320 deg
        foreach (Vector3 p in new[] { new Vector3(0.1f, 0, 2), new Vector3(-0.1f, 3, 2), new Vector3(2, 0, 0), new Vector3(0, 0, -2), new Vector3(-2, 0, 0), new Vector3(-1, 0, 1.2f) })
        {
            car.position = p;
            Engine.Frames(2);
        }
        s.transform.rotation = Quaternion.Euler(0, 180, 0);
        Engine.Frame();
        Assert.Equal("Front Right Back Left Front Back", string.Join(" ", seen));
        Assert.Equal("Back", s.GetCurrentArea().Name);
    }

    [Fact]
    public void Bounds_sensor_takes_first_listed_area_and_reports_null_once_inside_own_collider()
    {
        Transform car = null;
        TargetLocationBoundsSensor s = null;
        Engine.Build(() =>
        {
            car = Go("Car").transform;
            car.position = new Vector3(0, 0, 6.5f);
            s = Add<TargetLocationBoundsSensor>("Sensor");
            s.gameObject.AddComponent<BoxCollider>().size = Vector3.one * 2;
            BoxCollider a = Add<BoxCollider>("A"), b = Add<BoxCollider>("B");
            a.size = b.size = Vector3.one * 4;
            a.isTrigger = b.isTrigger = true;
            a.transform.position = new Vector3(0, 0, 5);
            b.transform.position = new Vector3(0, 0, 6);
            Engine.Set(s, "_target", car);
            Engine.Set(s, "_areas", new[] { new TriggerAreaDefinition { Name = "A", Trigger = a }, new TriggerAreaDefinition { Name = "B", Trigger = b } });
        });
        List<string> seen = Watch(s);
        foreach (float z in new[] { 6.5f, 7.5f, 0f, 0.5f, 20f, 5f })
        {
            car.position = new Vector3(0, 0, z);
            Engine.Frames(2);
        }
        Assert.Equal("A B null A", string.Join(" ", seen));
    }
}

public class J14_MenuMeshesAndText : Parts
{
    [Fact]
    public void J14_selection_circle_builds_platform_disc_and_ring_from_sensor_areas()
    {
        MeshSelectionCircle c = null;
        Material podest = Mat(Color.gray), menu = Mat(Color.white);
        Engine.Build(() =>
        {
            TargetLocationAngleSensor s = Add<TargetLocationAngleSensor>("Sensor");
            Engine.Set(s, "_areas", Enumerable.Range(0, 4).Select(i => new AngleAreaDefinition()).ToArray());
            c = Add<MeshSelectionCircle>("Circle");
            c._sensor = s;
            c._podestMaterial = podest;
            c._menuMaterial = menu;
        });
        Engine.Frame();
        Mesh disc = c.transform.Find("Platform").GetComponent<MeshFilter>().sharedMesh;
        Mesh ring = c.transform.Find("Menu").GetComponent<MeshFilter>().sharedMesh;
        Assert.Same(podest, c.transform.Find("Platform").GetComponent<MeshRenderer>().sharedMaterial);
        Assert.Equal(64 * 3, disc.triangles.Length);
        Near(2.5f, disc.vertices.Max(v => v.magnitude));
        // 4 areas of floor(64/4+1) = 17 quads plus one contrast quad each; one text row per area
        Assert.Equal((4 * 17 + 4) * 6, ring.vertices.Length);
        Assert.All(ring.vertices, v => Assert.True(Mathf.Abs(v.magnitude - 2.5f) < 1e-3f || Mathf.Abs(v.magnitude - 2.75f) < 1e-3f));
        Near(0.1f + 4 * 0.15f, ring.uv.Max(u => u.y));
    }

    [Fact]
    public void J14_menu_text_colours_and_underlines_the_highlighted_mode()
    {
        DynamicMenuText text = null;
        TextMeshPro a = null, b = null;
        Engine.Build(() =>
        {
            text = Add<DynamicMenuText>("MenuText");
            GameObject modes = Go("Modes", text.transform, typeof(DynamicMenuSettings));
            Go("Intro", text.transform);
            DynamicMenuSettings.MenuSettings m = modes.GetComponent<DynamicMenuSettings>()._menuSettings;
            m._normal = new DynamicMenuSettings.ColorSettings { _text = Color.white, _background = Color.gray };
            m._highlight = new DynamicMenuSettings.ColorSettings { _text = Color.yellow, _background = Color.red };
            a = Go("text_A", modes.transform, typeof(TextMeshPro)).GetComponent<TextMeshPro>();
            b = Go("text_B", modes.transform, typeof(TextMeshPro)).GetComponent<TextMeshPro>();
            a.fontStyle = FontStyles.Bold | FontStyles.Underline;
            foreach (TextMeshPro t in new[] { a, b }) Go("bg", t.transform, typeof(MeshRenderer)).GetComponent<MeshRenderer>().sharedMaterial = Mat(Color.black);
            text._materialMenuDots = Add<MeshRenderer>("Dots");
            text._materialMenuDotsIntro = Add<MeshRenderer>("DotsIntro");
            text._materialMenuHighlight = Add<MeshRenderer>("Highlight");
            foreach (MeshRenderer r in new[] { text._materialMenuDots, text._materialMenuDotsIntro, text._materialMenuHighlight }) r.sharedMaterial = Mat(Color.black);
        });
        Engine.Frames(3);
        Assert.False(text.gameObject.activeSelf);

        text.ShowCarModes("B");
        Assert.True(text.gameObject.activeSelf);
        Assert.False(text.transform.GetChild(1).gameObject.activeSelf);
        Assert.Equal((Color.white, FontStyles.Bold), (a.color, a.fontStyle));
        Assert.Equal((Color.yellow, FontStyles.Underline), (b.color, b.fontStyle));
        Color tint = Color.yellow;
        tint.a = 0;
        Assert.Equal(tint, b.transform.GetChild(0).GetComponent<Renderer>().material.GetColor("_TintColor"));
        Assert.Equal(Color.gray, text._materialMenuDotsIntro.material.color);
        Assert.Equal(Color.red, text._materialMenuHighlight.material.color);
    }
}
