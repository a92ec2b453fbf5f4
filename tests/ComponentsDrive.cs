/*
 * Tests drive-mode visuals and relocalizing on the Parts base, each in a scene built through
 * StandIn.Engine and stepped with frames or waits. It covers a wheel tracking its collider, lights
 * keyed to entering and leaving drive mode, a screen arrow and a target marker reacting to
 * positions, and a focus pointer whose search range follows TouchScale. It also checks the
 * relocalizing overlay, which reloads the scene once it has been shown for about a minute.
 */
using static StandIn.Engine;
using UnityARInterface;
using UnityEngine;
using Xunit;
using static Xunit.Assert;

public class J20_DriveVisuals : Parts
{
    [Fact]
    public void Wheel_follows_its_collider_and_rests_when_the_collider_is_off()
    {
        CarWheel w = null;
        WheelCollider wc = null;
        Build(() =>
        {
            wc = Add<WheelCollider>("WheelCollider");
            wc.center = new Vector3(0, 0.1f, 0);
            w = Add<CarWheel>("Wheel");
            w.targetWheel = wc;
        });
        Frame();
        wc.transform.position = new Vector3(0, 0, 0.3f);
        Frames(2);
        // The wheel takes the collider's position plus its centre offset of 0.1 in y.
        Near(new Vector3(0, 0.1f, 0.3f), w.transform.position);
        // Rolling 0.3 over 0.5 gives 0.6 rad, about 34.4 degrees, with a tolerance of 0.1.
        Near(0.3f / 0.5f * Mathf.Rad2Deg, Quaternion.Angle(Quaternion.identity, w.transform.rotation), 0.1f);
        wc.enabled = false;
        Frame();
        // With the collider disabled, the wheel's local rotation goes back to identity.
        True(w.transform.localRotation == Quaternion.identity);
    }

    [Fact]
    public void J20_lights_on_a_frame_after_entering_and_off_when_leaving()
    {
        DriveModeEnterLeave d = null;
        Build(() =>
        {
            d = Add<DriveModeEnterLeave>("Car");
            d._headlight = new[] { Add<Animator>("Head") };
            d._backlight = new[] { Add<Animator>("Back") };
            d._missionRearLogo = new[] { Add<Animator>("Logo") };
        });
        string Lights() { return $"{d._headlight[0].GetBool("par_headlight")} {d._backlight[0].GetBool("par_backlight")} {d._missionRearLogo[0].GetBool("par_logo_glow")}"; }
        // Entering sets nothing at once; the lights and logo switch on during the next frame,
        // while leaving turns them off immediately.
        d.OnEnterMode();
        Equal("False False False", Lights());
        Frame();
        Equal("True True True", Lights());
        d.OnLeaveMode();
        Equal("False False False", Lights());
    }

    [Fact]
    public void Arrow_eases_toward_the_target_on_screen()
    {
        RotateTowardsTargetUI arrow = null;
        Build(() =>
        {
            Camera cam = MainCam();
            arrow = Add<RotateTowardsTargetUI>("Arrow");
            Set(arrow, "_centralCamera", cam);
            Set(arrow, "_targetTransform", Go("Target").transform);
            Set(arrow, "_rotationSpeed", 10f);
        });
        FindAny("Target").transform.position = new Vector3(0, 2, 10);
        Frame();
        // With the target above the view centre the goal is 90 degrees. One frame at speed 10
        // reaches 30, and a second of waiting settles it within 0.01.
        Near(30f, arrow.transform.eulerAngles.z, 0.1f);
        Wait(1f);
        Near(90f, arrow.transform.eulerAngles.z, 0.01f);
    }

    [Fact]
    public void Focus_pointer_finds_the_floor_within_the_scaled_distance_range()
    {
        DrivingFocusPointer p = null;
        GameObject finding = null, found = null;
        BoxCollider floor = null;
        Build(() =>
        {
            ARController ar = Add<ARController>("AR Root");
            ar.m_ARCamera = Add<Camera>("AR Camera", ar.transform);
            TouchScale scale = Add<TouchScale>("Scale");
            scale._ARController = ar;
            scale._cursor = Go("Cursor");
            Go("Ring", (found = Go("Found")).transform);
            Go("Tilt", found.transform);
            p = Add<DrivingFocusPointer>("Pointer");
            // Only layer 8 is hit, which is why the floor is moved to that layer.
            p._collisionLayerMask = 1 << 8;
            Set(p, "_arRoot", ar.gameObject);
            Set(p, "_findingPointer", finding = Go("Finding"));
            Set(p, "_foundPointer", found);
            floor = Add<BoxCollider>("Floor");
            floor.gameObject.layer = 8;
            floor.size = new Vector3(20, 20, 0.1f);
        });
        string states = "";
        void At(float z)
        {
            floor.transform.position = new Vector3(0, 0, z);
            Frame();
            states += p.SquareState + " ";
        }
        At(100);
        // The box is 0.1 thick, so its near face with the centre at 100 lies at 99.95, and that is
        // where the found marker sits.
        Near(new Vector3(0, 0, 99.95f), found.transform.position);
        At(400);
        At(5);
        TouchScale.Instance.SetScale(0);
        At(100);
        At(30);
        floor.gameObject.SetActive(false);
        At(30);
        // At scale 1, floors at 100 and 5 are found and one at 400 is not. At scale 0, 100 is lost
        // while 30 is found, and an inactive floor is never found.
        Equal("Found Finding Found Finding Found Finding ", states);
        True(finding.activeSelf && !found.activeSelf);
    }

    [Fact]
    public void Marker_scales_with_distance_and_turns_to_the_camera_direction()
    {
        DriveTargerMarker m = null;
        Build(() =>
        {
            Camera cam = MainCam();
            m = Add<DriveTargerMarker>("Marker");
            m.transform.rotation = Quaternion.Euler(0, 90, 0);
            Set(m, "_camera", cam);
            Set(m, "_lookAtCamera", false);
        });
        // Each step expects a uniform scale equal to the distance, while the yaw falls from the
        // starting 90 to 0 as the distance grows from 10 to 100.
        foreach ((float z, float yaw) in new[] { (10f, 90f), (37.5f, 45f), (100f, 0f) })
        {
            m.transform.position = new Vector3(0, 0, z);
            Frame();
            Near(z, m.transform.localScale.x);
            Near(yaw, m.transform.eulerAngles.y, 0.01f);
        }
        Set(m, "_lookAtCamera", true);
        Frame();
        // Facing the camera turns the marker round to a yaw of 180.
        Near(180f, m.transform.eulerAngles.y, 0.01f);
    }
}

public class J29_Relocalizing : Parts
{
    [Fact]
    public void J29_overlay_shown_over_60_s_while_AR_runs_reloads_the_scene()
    {
        int loads = 0;
        CustomRelocalizingOverlay reloc = null;
        RegisterScene("Main", () =>
        {
            loads++;
            Add<ARExperienceController>("AR Experience");
            reloc = Add<CustomRelocalizingOverlay>("Relocalizing");
            reloc.m_relocalizationOverlay = Go("Overlay");
            reloc.m_relocalizationOverlay.SetActive(false);
            // The overlay's enable event starts the timer, so activating the overlay begins the
            // countdown.
            reloc.m_relocalizationOverlay.AddComponent<OnEnableDisableEvent>()._onEnable.AddListener(reloc.StartTimer);
        });
        LoadSceneNow("Main");
        reloc.m_relocalizationOverlay.SetActive(true);
        // One load after 59 s and two after 61 s place the reload between those two times.
        Wait(59f);
        Equal(1, loads);
        Wait(2f);
        Equal(2, loads);
    }
}
