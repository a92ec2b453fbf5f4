/*
 * Drives the car through its UI in simulated time: each test reaches Explore through the inherited
 * setup, switches to Drive, then presses and releases the pedal buttons and checks the car's
 * speed, mode and screen state. ToDrive must run first in every test because the pedal timing
 * below is measured from the start of the door wait. Hold wraps a pointer down, a wait and a
 * pointer up on one named button.
 */
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Mode = CarModeController.CarModeState;
using State = UIScreenController.ScreenState;

public class FlowDriveTests : InExplore
{
    /// <summary>
    /// Looked up again on every access, so it always reads the CarEngine currently in the scene.
    /// </summary>
    static CarEngine Car => Object.FindObjectOfType<CarEngine>();

    static void ToDrive()
    {
        ToExplore();
        Engine.Click(F("Overlay/DriveButton"));
        // Passing true includes inactive children, so the screen is found even before it is shown.
        DriveUIScreen drive = UIScreenController.Instance.GetComponentInChildren<DriveUIScreen>(true);
        // Waits up to 3 s for the private _doorsStillOpen flag, so every test starts inside the
        // door wait.
        Until(() => (bool)Engine.Get(drive, "_doorsStillOpen"), 3f);
    }

    static void Hold(string button, float seconds)
    {
        Engine.PointerDown(F(button));
        Engine.Wait(seconds);
        Engine.PointerUp(F(button));
    }

    [Fact]
    public void J19_drive_enables_the_engine_pedals_direction_hints_and_leaving_stops()
    {
        ToDrive();
        Assert.True(Car.enabled);
        Assert.Equal(Mode.Drive, CarModeController.Instance.GetCurrentMode());
        Assert.True(F("FocusPointer").activeSelf);
        Engine.PointerDown(F("Drive/AccelerateButton"));
        Engine.Frame();
        // One frame in, the door wait is still running and the held pedal has not moved the car
        // yet; because it is still held when the wait ends, it then applies.
        Assert.Equal(0f, Car.currentSpeed);
        Engine.Wait(1f);
        Engine.PointerUp(F("Drive/AccelerateButton"));
        Assert.True(Car.currentSpeed > 0.3f, "speed " + Car.currentSpeed);
        Engine.Wait(1.5f);
        // After 1.5 s without input the direction hint is fully visible; the last argument
        // compares to 2 decimal places.
        Assert.Equal(1f, C<CanvasGroup>("Drive/HintDirection").alpha, 2);
        // The direction toggle makes the accelerator drive backwards, which is why speed below
        // -0.3 is expected after the brake has brought it back to zero.
        Click("Drive/DirectionToggle", 0.1f);
        Hold("Drive/BrakeButton", 1f);
        Assert.Equal(0f, Car.currentSpeed);
        Hold("Drive/AccelerateButton", 1f);
        Assert.True(Car.currentSpeed < -0.3f, "speed " + Car.currentSpeed);
        // Leaving Drive resets the car: disabled, speed zero, Rigidbody kinematic and mode back to
        // Default.
        Click("Overlay/ExploreButton");
        Assert.Equal(State.Explore, UIScreenController.Instance.CurrentState);
        Assert.Equal(Mode.Default, CarModeController.Instance.GetCurrentMode());
        Assert.False(Car.enabled);
        Assert.Equal(0f, Car.currentSpeed);
        Assert.True(Car.GetComponent<Rigidbody>().isKinematic);
    }

    [Fact]
    public void Pedals_during_the_door_wait_apply_after_it_unless_released_and_escape_leaves()
    {
        ToDrive();
        // A click is a press and release, so this input ends inside the door wait and is never
        // applied.
        Engine.Click(F("Drive/AccelerateButton"));
        Engine.PointerDown(F("Drive/BrakeButton"));
        Engine.Wait(0.6f);
        Assert.Equal(0f, Car.currentSpeed);
        // The brake progress image shows while the brake is held during the wait and is hidden
        // after release, with speed zero both times.
        Assert.True(C<Image>("Drive/BrakeProgress").enabled);
        Engine.PointerUp(F("Drive/BrakeButton"));
        Engine.Wait(0.5f);
        Assert.False(C<Image>("Drive/BrakeProgress").enabled);
        Assert.Equal(0f, Car.currentSpeed);
        Engine.Press(KeyCode.Escape);
        Engine.Wait(1.5f);
        Assert.Equal(State.Explore, UIScreenController.Instance.CurrentState);
    }
}
