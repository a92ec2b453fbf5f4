/*
 * Checks a left/right visual mode driven by an angle sensor. Rig places a viewer at x = -2 so the
 * sensor first reports Left. It gives the mode enter and exit transitions for a shown object, plus
 * per-area transitions for an inactive part, an Animator bool and an AnimationValue float. Tests
 * then move the viewer and advance time, checking that transitions fire only after their delays
 * and that Left's ExitTime holds back Right's entry.
 */
using System.Collections.Generic;
using StandIn;
using UnityEngine;
using Xunit;
using D = CarVisualMode.StateDefinition;
using T = VisualModeTransition;

public class VisualModeTests : World
{
    Transform _target;
    GameObject _shown, _left;
    Animator _anim;
    LeftRightVisualMode _mode;

    LeftRightVisualMode Rig()
    {
        Engine.Build(() =>
        {
            _target = new GameObject("Viewer").transform;
            _target.position = new Vector3(-2, 0, 0);
            TargetLocationAngleSensor sensor = Add<TargetLocationAngleSensor>("Sensor");
            Engine.Set(sensor, "_target", _target);
            // Right spans 0 to 180 degrees and Left 180 to 360; from x = -2 the viewer falls in
            // Left.
            Engine.Set(sensor, "_areas", new[] { new AngleAreaDefinition { Name = "Right", MinAngle = 0, MaxAngle = 180 }, new AngleAreaDefinition { Name = "Left", MinAngle = 180, MaxAngle = 360 } });
            _shown = new GameObject("Shown");
            _left = new GameObject("LeftPart");
            _left.SetActive(false);
            _anim = Add<Animator>("Anim");
            // The AnimationValue writes the float parameter Open on the same Animator whose Door
            // bool the Right area sets.
            AnimationValue value = Add<AnimationValue>("Value");
            value._animator = _anim;
            value._valueName = "Open";
            _mode = Add<LeftRightVisualMode>("Mode");
            Engine.Set(_mode, "_locationSensor", sensor);
            Engine.Set(_mode, "_activateGameObject", new GameObject("Common"));
            Engine.Set(_mode, "_enterMode", new List<T> { new T { TargetGameObject = _shown, BoolState = true } });
            Engine.Set(_mode, "_exitMode", new List<T> { new T { TargetGameObject = _shown, BoolState = false } });
            // Left shows LeftPart after 0.3 s, hides it at once on exit and then holds the switch
            // for its 0.5 s ExitTime; Right sets Door and writes 0.7 through the AnimationValue.
            Engine.Set(_mode, "_states", new List<D>
            {
                new D { Name = "Left", ExitTime = 0.5f,
                    EnterTransitions = { new T { TargetGameObject = _left, BoolState = true, Delay = 0.3f } },
                    ExitTransitions = { new T { TargetGameObject = _left, BoolState = false } } },
                new D { Name = "Right",
                    EnterTransitions = { new T { Type = T.TransitionType.Animator, TargetAnimator = _anim, AnimatorParamenter = "Door", BoolState = true },
                        new T { Type = T.TransitionType.AnimationValue, TargetAnimationValue = value, FloatValue = 0.7f } } },
            });
        });
        return _mode;
    }

    [Fact]
    public void J11_sensor_areas_switch_sub_states_and_run_their_transitions_after_the_delays()
    {
        LeftRightVisualMode mode = Rig();
        _shown.SetActive(false);
        // Entering the mode runs its enter list at once, so Shown is active before any frame.
        mode.EnterState();
        Assert.True(_shown.activeSelf);

        // LeftPart is still hidden at 0.2 s and shown by 0.4 s, across its 0.3 s delay.
        Engine.Wait(0.2f);
        Assert.False(_left.activeSelf);
        Engine.Wait(0.2f);
        Assert.True(_left.activeSelf);

        // At x = 2 the viewer is in Right: LeftPart hides within 0.2 s, but Door stays false until
        // Left's 0.5 s exit time has passed, so it is set by 0.6 s.
        _target.position = new Vector3(2, 0, 0);
        Engine.Wait(0.2f);
        Assert.False(_left.activeSelf);
        Assert.False(_anim.GetBool("Door"));
        Engine.Wait(0.4f);
        Assert.True(_anim.GetBool("Door"));
        Assert.Equal(0.7f, _anim.GetFloat("Open"));

        mode.ExitState();
        Assert.False(_shown.activeSelf);
    }

    [Fact]
    public void Entering_the_sensor_collider_resets_the_sub_state_of_each_area_mode()
    {
        Rig();
        Engine.Build(() =>
        {
            Transform sensor = Engine.FindAny("Sensor").transform;
            // The box collider gives the sensor an inside volume; moving the viewer to its centre
            // should reset the sub state and hide LeftPart, even with a second area mode present,
            // without an exception.
            Add<BoxCollider>("Inside", sensor);
            FrontMiddleRearVisualMode thirds = Add<FrontMiddleRearVisualMode>("Thirds");
            Engine.Set(thirds, "_locationSensor", sensor.GetComponent<TargetLocationSensor>());
            Engine.Set(thirds, "_activateGameObject", new GameObject("ThirdsCommon"));
        });
        Engine.Wait(0.5f);
        Assert.True(_left.activeSelf);
        _target.position = Vector3.zero;
        Engine.Wait(0.2f);
        Assert.False(_left.activeSelf);
        Assert.False(Engine.Logged("Exception"));
    }

    [Fact]
    public void Reset_overwrites_a_pending_exit_so_the_next_area_enters_at_once()
    {
        Rig();
        Engine.Wait(0.5f);
        _target.position = new Vector3(2, 0, 0);
        Engine.Frame();
        // A reset right after the area change is expected to drop Left's pending exit wait, so
        // Right's Door bool is set within three frames.
        _mode.ResetState();
        Engine.Frames(3);
        Assert.True(_anim.GetBool("Door"));
    }
}
