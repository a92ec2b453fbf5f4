/*
 * Checks the material, particle and animation helper components by their visible effect. Each test
 * creates objects and sets public or private fields inside Build, then moves time forward with
 * Frame, Frames or Wait. It then asserts on material colours, particle modules, animator
 * parameters, transforms or UI images. Many tests also switch a component off at the end to check
 * that it puts back the values it changed. The expected numbers come from simple linear blends and
 * rates, which the comments below work out.
 */
using System.Collections.Generic;
using System.Linq;
using static StandIn.Engine;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using static Xunit.Assert;

public class J25_MaterialAndParticleHelpers : Parts
{
    [Fact]
    public void J25_colour_lerp_tints_on_change_and_restores_when_disabled()
    {
        // The material starts red, so red is the colour to restore and the 0 end of the blend
        // toward blue.
        Material m = Mat(Color.red);
        MaterialColorLerp l = null;
        Build(() =>
        {
            l = Add<MaterialColorLerp>("Lerp");
            l._materials = new[] { m };
            l._color = Color.blue;
        });
        // At the default lerp of 0 one frame must leave the colour untouched.
        Frame();
        Equal(Color.red, m.color);
        l._lerp = 0.5f;
        Frame();
        // Half way from red (1,0,0) to blue (0,0,1) gives (0.5,0,0.5).
        Equal(new Color(0.5f, 0, 0.5f), m.color);
        l.enabled = false;
        // No Frame runs before this check, so turning the component off must restore the colour
        // right away.
        Equal(Color.red, m.color);
    }

    [Fact]
    public void J25_two_colour_lerp_paints_every_material_and_restores_each()
    {
        Material a = Mat(Color.red), b = Mat(Color.green);
        MaterialTwoColorLerp l = null;
        Build(() =>
        {
            l = Add<MaterialTwoColorLerp>("Lerp");
            l._materials = new[] { a, b };
            l._colorFrom = Color.white;
            l._colorTo = Color.black;
        });
        // A quarter of the way from white to black gives 0.75 on each channel, and both materials
        // get this even though they started in different colours.
        l._lerp = 0.25f;
        Frame();
        Equal((new Color(0.75f, 0.75f, 0.75f), new Color(0.75f, 0.75f, 0.75f)), (a.color, b.color));
        l.gameObject.SetActive(false);
        // Deactivating the GameObject, not just the component, must also restore each material's
        // own original colour.
        Equal((Color.red, Color.green), (a.color, b.color));
    }

    [Fact]
    public void J25_particle_colour_lerp_moves_the_start_colour()
    {
        ParticleSystemColorLerp l = null;
        ParticleSystem ps = null;
        Build(() =>
        {
            l = Add<ParticleSystemColorLerp>("Lerp");
            l._particleSystems = new[] { ps = Add<ParticleSystem>("Sparks") };
            l._color = Color.blue;
        });
        ParticleSystem.MainModule main = ps.main;
        // The start colour is set after Build, and the frame that follows comes before the lerp
        // changes; the blend is expected to start from red.
        main.startColor = Color.red;
        Frame();
        l._lerp = 0.5f;
        Frame();
        Equal(new Color(0.5f, 0, 0.5f), ps.main.startColor.color);
    }

    [Fact]
    public void J25_particle_curve_lerp_moves_one_velocity_key()
    {
        ParticleSystemCurveLerp l = null;
        ParticleSystem ps = null;
        Build(() =>
        {
            l = Add<ParticleSystemCurveLerp>("Lerp");
            l._particleSystems = new[] { ps = Add<ParticleSystem>("Smoke") };
            // Only key 1 is targeted, so key 0 must keep its value.
            l._keyIndex = 1;
            l._keyValueY = 4;
        });
        ParticleSystem.VelocityOverLifetimeModule v = ps.velocityOverLifetime;
        v.y = new ParticleSystem.MinMaxCurve(1, new AnimationCurve(new Keyframe(0, 1), new Keyframe(1, 2)));
        Frame();
        l._lerp = 0.5f;
        Frame();
        // Key 1 goes from 2 toward 4 at half weight, giving 3, and key 0 stays at 1.
        Equal(new[] { 1f, 3f }, ps.velocityOverLifetime.y.curve.keys.Select(k => k.value));
    }

    [Fact]
    public void J25_blend_alpha_fades_out_after_its_delay_then_hides()
    {
        Material m = Mat(Color.white);
        BlendColorAlpha b = null;
        Build(() =>
        {
            b = Add<BlendColorAlpha>("Fade");
            b._material = m;
            b._delay = 0.5f;
        });
        // Wait(0.4) is still inside the 0.5 s delay, so alpha stays 1.
        Wait(0.4f);
        Equal(1f, m.color.a);
        Wait(0.6f);
        // About 1 s has passed, roughly half way through the fade, so a wide band is accepted
        // instead of an exact alpha.
        InRange(m.color.a, 0.3f, 0.7f);
        Wait(1f);
        // About 2 s in, the fade has ended, alpha is 0 and the object has switched itself off.
        Equal((0f, false), (m.color.a, b.gameObject.activeSelf));
    }

    [Fact]
    public void J25_shader_values_are_pushed_on_enable()
    {
        Material m = Mat(Color.white);
        // OFF starts enabled so the test can see the component turn it off.
        m.EnableKeyword("OFF");
        Build(() =>
        {
            ShaderValues v = Add<ShaderValues>("Values");
            v._material = m;
            v._keywordSet = new[] { new ShaderValues.KeywordSet { _name = "ON" }, new ShaderValues.KeywordSet { _name = "OFF", _active = false } };
            v._floatSet = new[] { new ShaderValues.FloatSet { _name = "_F", _value = 7 } };
            v._colorSet = new[] { new ShaderValues.ColorSet { _name = "_C", _value = Color.green } };
        });
        // No Frame runs after Build, so the keywords, float and colour must already be on the
        // material when Build returns.
        Equal((true, false, 7f, Color.green), (m.IsKeywordEnabled("ON"), m.IsKeywordEnabled("OFF"), m.GetFloat("_F"), m.GetColor("_C")));
    }

    [Fact]
    public void J25_render_queue_goes_to_instances_of_child_materials()
    {
        Material shared = Mat(Color.white);
        MeshRenderer r = null;
        Build(() =>
        {
            RenderQueue q = Add<RenderQueue>("Glass");
            // The component sits on the parent, and the renderer it must affect is on a child.
            q.renderQueue = 3000;
            (r = Add<MeshRenderer>("Pane", q.transform)).sharedMaterial = shared;
        });
        // The renderer's material must now be a separate instance at 3000, while the shared
        // material keeps the 2000 it started with.
        Equal((3000, 2000), (r.sharedMaterial.renderQueue, shared.renderQueue));
    }

    [Fact]
    public void J25_rim_colour_switches_between_picked_and_default_paint()
    {
        Material paint = Mat(Color.white), picked = Mat(Color.red);
        SwitchRimColor s = null;
        Build(() =>
        {
            s = Add<SwitchRimColor>("Rims");
            s._renderers = new[] { Add<MeshRenderer>("Rim") };
            s._defaultMaterial = paint;
            s._coloredMaterial = picked;
        });
        // While enabled, the rim renderers show the picked material, and Same checks it is that
        // exact object, not a copy.
        Same(picked, s._renderers[0].sharedMaterial);
        s.enabled = false;
        Same(paint, s._renderers[0].sharedMaterial);
    }

    [Fact]
    public void J25_fix_render_bug_grows_the_bounds_of_every_always_rendered_mesh()
    {
        MeshFilter f = null;
        Build(() =>
        {
            f = Add<MeshFilter>("Ground");
            f.sharedMesh = new Mesh();
            f.gameObject.AddComponent<AlwaysRenderMesh>();
            Add<FixRenderBug>("Fix");
        });
        // The empty mesh gets bounds 10000 wide on every axis because its object carries
        // AlwaysRenderMesh.
        Equal(Vector3.one * 10000, f.sharedMesh.bounds.size);
    }
}

public class J26_AnimationHelpers : Parts
{
    /// <summary>
    /// Each call creates a new Animator on its own GameObject.
    /// </summary>
    static Animator Anim() { return Add<Animator>("Animator"); }

    [Fact]
    public void J26_parameter_loop_writes_the_bool_when_toggled()
    {
        AnimatorParameterLoop l = null;
        Build(() =>
        {
            l = Add<AnimatorParameterLoop>("Loop");
            l._animatorParam = new[] { new AnimatorParameterLoop.AnimatorParameter { animator = Anim(), parameter = "open" } };
        });
        // The animator is read back from the parameter entry because it was only created inside
        // Build.
        Animator a = l._animatorParam[0].animator;
        l._toggle = true;
        Frame();
        True(a.GetBool("open"));
        l._toggle = false;
        Frame();
        False(a.GetBool("open"));
    }

    [Fact]
    public void J26_timed_loop_waits_its_delay_and_keeps_marked_bools_on_when_stopped()
    {
        AnimatorTimedParameterLoop l = null;
        Animator a = null;
        Build(() =>
        {
            l = Add<AnimatorTimedParameterLoop>("Loop");
            l._animatorParam = new[] { new AnimatorTimedParameterLoop.AnimatorParameter { animator = a = Anim(), parameter = "on", delayOn = 0.5f, dontDisableOnStopped = true } };
        });
        l._toggle = true;
        // 0.4 s is still short of delayOn 0.5, so the bool is still false.
        Wait(0.4f);
        False(a.GetBool("on"));
        Wait(0.2f);
        True(a.GetBool("on"));
        l._toggle = false;
        Frame();
        // dontDisableOnStopped keeps the bool true after the toggle is switched off.
        True(a.GetBool("on"));
        // With _running forced on before toggling again, the next stop is expected to clear the
        // bool.
        l._running = true;
        l._toggle = true;
        Wait(0.6f);
        l._toggle = false;
        Frame();
        False(a.GetBool("on"));
    }

    [Fact]
    public void J26_multiplier_loop_alternates_open_and_close()
    {
        AnimatorParameterMultiplierLoop l = null;
        Animator a = null;
        Build(() =>
        {
            l = Add<AnimatorParameterMultiplierLoop>("Loop");
            AnimationMultiplier m = Add<AnimationMultiplier>("Door");
            m._animator = a = Anim();
            m._valueName = "speed";
            l._animMultipliers = new[] { m };
            l._durationOpen = l._durationClose = 0.5f;
        });
        // The animator time starts at 0.5 for the loop's open and close timing.
        SetAnimatorTime(a, 0.5f);
        List<float> seen = new List<float>();
        for (int i = 0; i < 40; i++)
        {
            Frame();
            // Only changes are recorded, so the list shows the sequence of distinct speed values
            // and not one entry per frame.
            if (seen.Count == 0 || seen[seen.Count - 1] != a.GetFloat("speed")) seen.Add(a.GetFloat("speed"));
        }
        // Over 40 frames the speed must go open, close, open again.
        Equal(new[] { 1f, -1f, 1f }, seen);
        l.enabled = false;
        // Disabling the loop leaves the last written value, -1, on the animator.
        Equal(-1f, a.GetFloat("speed"));
    }

    [Fact]
    public void J26_animation_multiplier_clears_at_the_clip_end_in_its_direction()
    {
        AnimationMultiplier m = null;
        Build(() =>
        {
            m = Add<AnimationMultiplier>("Door");
            m._animator = Anim();
            m._valueName = "speed";
        });
        // Each row is a multiplier, the clip time and the speed expected afterwards. Forward play
        // at time 1, or reverse play at time 0, has reached its end, so the speed is cleared to 0.
        // At 0.5 it keeps its sign.
        foreach ((float value, float time, float left) in new[] { (1f, 0.5f, 1f), (1f, 1f, 0f), (-1f, 0.5f, -1f), (-1f, 0f, 0f) })
        {
            m.SetValue(value);
            SetAnimatorTime(m._animator, time);
            Frame();
            Equal(left, m._animator.GetFloat("speed"));
        }
    }

    [Fact]
    public void J26_animate_rotation_turns_at_its_speed()
    {
        Transform t = null;
        Build(() =>
        {
            AnimateRotation r = Add<AnimateRotation>("Spin");
            r._speed = 90;
            r._axis = AnimateRotation.Axis.Y;
            r._animateTransforms = new[] { t = Go("Fan").transform };
        });
        Wait(0.5f);
        // 90 degrees per second for 0.5 s gives 45 degrees about Y.
        Near(45f, t.eulerAngles.y, 0.01f);
    }

    [Fact]
    public void J26_sprite_animator_ping_pongs_through_its_frames()
    {
        SpriteAnimation anim = ScriptableObject.CreateInstance<SpriteAnimation>();
        anim.fps = 10;
        anim.loopType = SpriteAnimation.LoopType.PingPong;
        // Four frames named 0 to 3 at 10 fps; ping-pong plays 0 1 2 3 2 1 0 1.
        anim.spriteFrames = Enumerable.Range(0, 4).Select(i => new Sprite { name = i.ToString() }).ToArray();
        // Its fps is not positive: playing it logs an error and leaves the running playback alone.
        SpriteAnimation broken = ScriptableObject.CreateInstance<SpriteAnimation>();
        broken.loopType = SpriteAnimation.LoopType.Loop;
        broken.spriteFrames = "abcd".Select(c => new Sprite { name = c.ToString() }).ToArray();
        Image image = null;
        SpriteAnimator s = null;
        Build(() =>
        {
            s = (image = Add<Image>("Icon")).gameObject.AddComponent<SpriteAnimator>();
            // The private fields are set by reflection, so playback starts on its own with the
            // first animation in the list.
            Set(s, "_playOnAwake", true);
            ((List<SpriteAnimation>)Get(s, "_animations")).AddRange(new[] { anim, broken });
        });
        string seen = image.sprite.name;
        for (int i = 0; i < 30; i++)
        {
            Frame();
            // A name is added only when it differs from the last one added, so repeated frames
            // collapse into one character.
            if (!seen.EndsWith(image.sprite.name)) seen += image.sprite.name;
        }
        StartsWith("01232101", seen);
        // Index 1 is the broken animation, and afterwards the sprite must still be one of the
        // first animation's frames, never a to d.
        s.Play(1);
        Frames(5);
        Contains(image.sprite.name, "0123");
    }

    [Fact]
    public void J26_offsetting_image_scrolls_its_uv_rect()
    {
        RawImage image = null;
        Build(() =>
        {
            OffsetingImageUI o = Add<OffsetingImageUI>("Stripes");
            Set(o, "_offsetSpeed", new Vector2(0.1f, 0.2f));
            image = o.GetComponent<RawImage>();
        });
        Wait(1f);
        // One second at an offset speed of (0.1, 0.2) moves the uv rect by the same amounts.
        Near(0.1f, image.uvRect.x);
        Near(0.2f, image.uvRect.y);
    }
}
