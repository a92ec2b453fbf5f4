/*
 * Drives the two car-placement components against a simulated AR camera and floor plane. Each test
 * calls Rig to build the scene with either the camera-centre placer or the tap placer. It then
 * advances frames or sends taps through Engine and checks the car's pose, its ARAnchor and whether
 * the planes are visible. Miss measures how far the car sits from where the viewport centre ray
 * hits layer 9, so aiming is checked without repeating the placer's maths. The ring test reuses
 * RingMenuTests.Ring so that taps go through the menu instead of Engine.Tap.
 */
using StandIn;
using UnityARInterface;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;

public class PlacementTests : World
{
    /// <summary>
    /// OverUi is the point the tests expect to land on the centred button image, so placement must
    /// ignore it; Away is expected to miss all UI and hit the floor.
    /// </summary>
    static readonly Vector2 OverUi = new Vector2(540, 1200), Away = new Vector2(100, 300);
    Camera _cam;
    GameObject _car, _drive;
    BELVIRIA_ARPlaneVisualizer _vis;
    PlaceCarOnPlaneByCam _byCam;

    // AR root with a camera 1.5 above the floor looking 45 degrees down, a plane visualizer, a UI button in the centre.
    void Rig(bool byCam)
    {
        // Layer 9 is the one Miss and the ray casts mask with 1 << 9, and the visualizer is told
        // to use it, so the planes must be on it for any hit.
        Engine.SetLayer(9, "ARGameObject");
        Engine.Build(() =>
        {
            BELVIRIA_ARController ar = Add<BELVIRIA_ARController>("AR");
            _cam = Add<Camera>("Cam", ar.transform);
            _cam.tag = "MainCamera";
            ar.m_ARCamera = _cam;
            Add<EventSystem>("Events");
            Add<Image>("Button", Add<Canvas>("UI").transform);
            _car = new GameObject("Car");
            _drive = new GameObject("DrivePlane");
            // The drive plane starts inactive; the drive-mode test expects it to become active
            // only while isDriveMode is true.
            _drive.SetActive(false);
            _vis = Add<BELVIRIA_ARPlaneVisualizer>("Planes");
            _vis.planeLayer = 9;
            // The camera placer keeps the car active for aiming and gets its private targets set
            // by name; the tap placer below hides the car until the first valid tap.
            if (byCam)
            {
                _byCam = _vis.gameObject.AddComponent<PlaceCarOnPlaneByCam>();
                _byCam._arPlaneVisualizer = _vis;
                Engine.Set(_byCam, "_ObjectToPlace", _car);
                Engine.Set(_byCam, "_drivePlane", _drive);
                return;
            }
            _car.SetActive(false);
            PlaceCarOnPlane tap = Add<PlaceCarOnPlane>("Tap");
            tap.arCntrl = ar;
            tap.arPlaneVisualizer = _vis;
            Engine.Set(tap, "m_ObjectToPlace", _car);
        });
        // With the camera 1.5 above the floor and pitched 45 degrees down, the centre ray meets
        // the floor plane at (0, 0, 1.5).
        ARDevice.SetCameraPose(new Vector3(0, 1.5f, 0), Quaternion.Euler(45, 0, 0));
        ARDevice.AddPlane("floor", Vector3.zero, new Vector2(10, 10), Quaternion.identity);
    }

    /// <summary>
    /// Returns the distance from the car to the point where the viewport centre ray hits layer 9
    /// within 100 units, failing the test if nothing is hit; near zero means the car follows the
    /// aim.
    /// </summary>
    float Miss()
    {
        Assert.True(Physics.Raycast(_cam.ViewportPointToRay(new Vector3(.5f, .5f)), out RaycastHit hit, 100f, 1 << 9));
        return Vector3.Distance(hit.point, _car.transform.position);
    }

    [Fact]
    public void J05_centre_ray_aims_the_car_and_a_release_places_and_anchors_it()
    {
        Rig(true);
        Engine.Frame();
        Assert.True(Miss() < 1e-3f);
        // Aiming alone does not place; only a tap off the UI does, and placing also anchors the
        // car and hides the planes.
        Assert.False(_byCam.IsPlaced());
        Engine.Tap(Away);
        Assert.True(_byCam.IsPlaced());
        Assert.NotNull(_car.GetComponent<ARAnchor>());
        Assert.False(_vis.ArePlanesVisible);
    }

    [Fact]
    public void Centre_placement_ignores_a_tap_over_ui()
    {
        Rig(true);
        Engine.Tap(OverUi);
        Assert.False(_byCam.IsPlaced());
    }

    [Fact]
    public void Centre_placement_stops_aiming_when_placed_and_resumes_after_reset()
    {
        Rig(true);
        Engine.Tap(Away);
        // Pitching to 60 degrees moves the centre hit to about z = 0.87, so a placed car left near
        // z = 1.5 misses by well over 0.1.
        ARDevice.SetCameraPose(new Vector3(0, 1.5f, 0), Quaternion.Euler(60, 0, 0));
        Engine.Frame();
        Assert.True(Miss() > 0.1f);

        // After the reset the car loses its anchor and follows the centre ray again on the next
        // frame.
        _byCam.ResetPlacementState();
        Engine.Frame();
        Assert.Null(_car.GetComponent<ARAnchor>());
        Assert.False(_byCam.IsPlaced());
        Assert.True(Miss() < 1e-3f);
    }

    [Fact]
    public void Drive_mode_levels_lifts_and_unanchors_the_car_and_leaving_reanchors_it()
    {
        Rig(true);
        Engine.Tap(Away);
        // The car is pushed below the floor and tilted so the test can show that drive mode keeps
        // only the 30 degree yaw and sets height to the drive plane's y plus 0.01.
        _car.transform.position = new Vector3(0, -0.2f, 0);
        _car.transform.rotation = Quaternion.Euler(10, 30, 5);
        _byCam.isDriveMode = true;
        Engine.Frame();
        Assert.True(_drive.activeSelf);
        Assert.Null(_car.GetComponent<ARAnchor>());
        Assert.True(Quaternion.Angle(Quaternion.Euler(0, 30, 0), _car.transform.rotation) < 0.01f);
        Assert.Equal(_drive.transform.position.y + 0.01f, _car.transform.position.y, 4);

        _byCam.isDriveMode = false;
        Engine.Frame();
        Assert.False(_drive.activeSelf);
        Assert.NotNull(_car.GetComponent<ARAnchor>());
    }

    [Fact]
    public void J06_a_tap_on_a_plane_grows_it_keeps_it_as_main_and_places_the_car_above_once()
    {
        Rig(false);
        // A tap on the UI must not reveal the car; only the following tap off it does.
        Engine.Tap(OverUi);
        Assert.False(_car.activeSelf);
        Engine.Tap(Away);
        Assert.True(_car.activeSelf);
        Transform plane = Engine.FindAny("ARPlane floor").transform;
        // After the first placement the tapped plane's x scale is expected to be 1010, the car
        // 0.205 above the floor, and plane detection off.
        Assert.Equal(1010f, plane.localScale.x);
        Assert.Equal(0.205f, _car.transform.position.y, 3);
        Assert.False(ARDevice.PlaneDetection);
        Vector3 placed = _car.transform.position;

        // Moving the device plane up by one must not move the kept main plane, and a second tap
        // must leave the car where it was, so placement happens once.
        ARDevice.UpdatePlane("floor", Vector3.up, new Vector2(10, 10), Quaternion.identity);
        Assert.Equal(Vector3.zero, plane.localPosition);
        Engine.Tap(new Vector2(540, 2000));
        Assert.Equal(placed, _car.transform.position);
    }
    [Fact]
    public void Ring_tap_off_the_menu_places_the_car_moves_a_placed_one_and_is_ignored_in_drive_mode()
    {
        Rig(true);
        MenuRailHighlightFollowAndSelect ring = null;
        // The ring gets no sensor and no states, so it has no rail areas and the test expects its
        // taps to reach placement.
        Engine.Build(() => ring = RingMenuTests.Ring(_cam.transform, null));
        Engine.Frame();
        // The expected spot comes from the same screen ray and layer mask the ring's tap is
        // expected to use.
        Physics.Raycast(_cam.ScreenPointToRay(Away), out RaycastHit hit, 100f, 1 << 9);
        ring.OnTapEvent(Away);
        Assert.True(Vector3.Distance(hit.point, _car.transform.position) < 1e-4f);
        Assert.NotNull(_car.GetComponent<ARAnchor>());

        // After a further tap, a ring tap at far is expected to move the placed car to the new hit
        // and show the planes, which must be hidden again within 2.1 seconds.
        Engine.Tap(Away);
        Vector2 far = new Vector2(540, 2000);
        ring.OnTapEvent(far);
        Physics.Raycast(_cam.ScreenPointToRay(far), out hit, 100f, 1 << 9);
        Assert.True(Vector3.Distance(hit.point, _car.transform.position) < 1e-3f);
        Assert.True(_vis.ArePlanesVisible);
        Engine.Wait(2.1f);
        Assert.False(_vis.ArePlanesVisible);

        // In drive mode a ring tap must not show the planes again.
        _byCam.isDriveMode = true;
        ring.OnTapEvent(Away);
        Assert.False(_vis.ArePlanesVisible);
    }
}
