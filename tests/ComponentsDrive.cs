using System.Collections.Generic;
using StandIn;
using UnityARInterface;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using State = DrivingFocusPointer.FocusState;

public class J20_DriveVisuals : Parts
{
    [Fact]
    public void J20_wheel_follows_its_collider_and_rests_when_the_collider_is_off()
    {
        CarWheel w = null;
        WheelCollider wc = null;
        Engine.Build(() =>
        {
            wc = Add<WheelCollider>("WheelCollider");
            wc.center = new Vector3(0, 0.1f, 0);
            w = Add<CarWheel>("Wheel");
            w.targetWheel = wc;
        });
        Engine.Frame();
        wc.transform.position = new Vector3(0, 0, 0.3f);
        Engine.Frames(2);
        Near(new Vector3(0, 0.1f, 0.3f), w.transform.position);
        Near(0.3f / 0.5f * Mathf.Rad2Deg, Quaternion.Angle(Quaternion.identity, w.transform.rotation), 0.1f);
        wc.enabled = false;
        Engine.Frame();
        Assert.Equal(Quaternion.identity, w.transform.localRotation);
        Near(new Vector3(0, 0.1f, 0.3f), w.transform.position);
    }

    [Fact]
    public void J20_lights_go_on_a_frame_after_entering_and_off_at_once_when_leaving()
    {
        DriveModeEnterLeave d = null;
        Engine.Build(() =>
        {
            d = Add<DriveModeEnterLeave>("Car");
            d._headlight = new[] { Add<Animator>("Head") };
            d._backlight = new[] { Add<Animator>("Back") };
            d._missionRearLogo = new[] { Add<Animator>("Logo") };
        });
        bool[] Lights() { return new[] { d._headlight[0].GetBool("par_headlight"), d._backlight[0].GetBool("par_backlight"), d._missionRearLogo[0].GetBool("par_logo_glow") }; }
        d.OnEnterMode();
        Assert.Equal(new[] { false, false, false }, Lights());
        Engine.Frame();
        Assert.Equal(new[] { true, true, true }, Lights());
        d.OnLeaveMode();
        Assert.Equal(new[] { false, false, false }, Lights());
    }

    [Fact]
    public void J20_arrow_eases_toward_the_target_on_screen()
    {
        RotateTowardsTargetUI arrow = null;
        Sprite visible = new Sprite();
        Engine.Build(() =>
        {
            Camera cam = MainCam();
            arrow = Add<RotateTowardsTargetUI>("Arrow");
            Engine.Set(arrow, "_centralCamera", cam);
            Engine.Set(arrow, "_targetTransform", Go("Target").transform);
            Engine.Set(arrow, "_rotationSpeed", 10f);
            Engine.Set(arrow, "_targetVisibleSprite", visible);
        });
        Engine.Find("Target").transform.position = new Vector3(0, 2, 10);
        Engine.Frame();
        Near(30f, arrow.transform.eulerAngles.z, 0.1f);
        Engine.Wait(1f);
        Near(90f, arrow.transform.eulerAngles.z, 0.01f);
        arrow.SetTargetVisibility(true);
        Assert.Same(visible, arrow.GetComponent<Image>().sprite);
    }

    [Fact]
    public void J20_focus_pointer_finds_the_floor_within_the_scaled_distance_range()
    {
        DrivingFocusPointer p = null;
        GameObject finding = null, found = null;
        BoxCollider floor = null;
        Engine.Build(() =>
        {
            ARController ar = Add<ARController>("AR Root");
            ar.m_ARCamera = Add<Camera>("AR Camera", ar.transform);
            TouchScale scale = Add<TouchScale>("Scale");
            scale._ARController = ar;
            scale._cursor = Go("Cursor");
            finding = Go("Finding");
            found = Go("Found");
            Go("Ring", found.transform);
            Go("Tilt", found.transform);
            p = Add<DrivingFocusPointer>("Pointer");
            p._collisionLayerMask = 1 << 8;
            Engine.Set(p, "_arRoot", ar.gameObject);
            Engine.Set(p, "_findingPointer", finding);
            Engine.Set(p, "_foundPointer", found);
            floor = Add<BoxCollider>("Floor");
            floor.gameObject.layer = 8;
            floor.size = new Vector3(20, 20, 0.1f);
        });
        List<State> states = new List<State>();
        void At(float z) { floor.transform.position = new Vector3(0, 0, z); Engine.Frame(); states.Add(p.SquareState); }
        At(100);
        Near(new Vector3(0, 0, 99.95f), found.transform.position);
        At(400);
        At(5);
        TouchScale.Instance.SetScale(0);
        At(100);
        At(30);
        floor.gameObject.SetActive(false);
        Engine.Frame();
        states.Add(p.SquareState);
        Assert.Equal(new[] { State.Found, State.Finding, State.Found, State.Finding, State.Found, State.Finding }, states);
        Assert.True(finding.activeSelf && !found.activeSelf);
    }

    [Fact]
    public void J20_marker_scales_with_distance_and_turns_to_the_camera_direction()
    {
        DriveTargerMarker m = null;
        Engine.Build(() =>
        {
            Camera cam = MainCam();
            m = Add<DriveTargerMarker>("Marker");
            m.transform.rotation = Quaternion.Euler(0, 90, 0);
            Engine.Set(m, "_camera", cam);
            Engine.Set(m, "_lookAtCamera", false);
        });
        foreach ((float z, float yaw) in new[] { (10f, 90f), (37.5f, 45f), (100f, 0f) })
        {
            m.transform.position = new Vector3(0, 0, z);
            Engine.Frame();
            Near(z, m.transform.localScale.x);
            Near(yaw, m.transform.eulerAngles.y, 0.01f);
        }
        Engine.Set(m, "_lookAtCamera", true);
        Engine.Frame();
        Near(180f, m.transform.eulerAngles.y, 0.01f);
    }
}

public class J29_Relocalizing : Parts
{
    int _loads;
    CustomRelocalizingOverlay _reloc;

    void Load()
    {
        Engine.RegisterScene("Main", () =>
        {
            _loads++;
            Add<ARExperienceController>("AR Experience");
            _reloc = Add<CustomRelocalizingOverlay>("Relocalizing");
            _reloc.m_relocalizationOverlay = Go("Overlay");
        });
        Engine.LoadScene("Main");
        _reloc.StartTimer();
    }

    [Fact]
    public void J29_overlay_shown_over_60_s_while_AR_runs_reloads_the_scene_once()
    {
        Load();
        Engine.Wait(59f);
        Assert.Equal(1, _loads);
        Engine.Wait(2f);
        Assert.Equal(2, _loads);
        Engine.Wait(62f);
        Assert.Equal(2, _loads);
    }

    [Fact]
    public void Relocalizing_waits_while_the_overlay_is_hidden_or_AR_is_stopped()
    {
        Load();
        _reloc.m_relocalizationOverlay.SetActive(false);
        Engine.Wait(61f);
        ARDevice.SetRunning(false);
        _reloc.m_relocalizationOverlay.SetActive(true);
        Engine.Frame();
        Assert.Equal(1, _loads);
        ARDevice.SetRunning(true);
        Engine.Frame();
        Assert.Equal(2, _loads);
    }
}
