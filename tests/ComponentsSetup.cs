/*
 * Checks the settings file and the startup components that apply it to scenes, cameras, post
 * processing, render textures and screen resolution, then the light estimate, FPS overlay and
 * camera helpers. Settings is loaded from a json file in the persistent data path and cached in a
 * static field. Tests clear that cache by reflection and write the json they need before building,
 * so each one sees a fresh load. Dispose clears the cache again after every test. The camera tests
 * then check how clip planes, quads, copied cameras, culling and lens flares follow the camera and
 * the objects in view.
 */
using System.IO;
using System.Reflection;
using StandIn;
using static StandIn.Engine;
using UnityARInterface;
using UnityEngine;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using WelsaLor.UtilityKit;
using Xunit;
using static Xunit.Assert;

public class J22_SettingsAndRenderSetup : Parts, System.IDisposable
{
    /// <summary>
    /// xUnit calls Dispose after each test, so a cached Settings object never carries over into the
    /// next test.
    /// </summary>
    public void Dispose() { Settings(null); }

    static string File_ => Path.Combine(Application.persistentDataPath, "settings.json");

    // A fresh launch: no cached settings, the file holds json (or is missing).
    static void Settings(string json)
    {
        // The private static cache is set to null so the next read of Settings loads from the file
        // again.
        typeof(SetupJsonSettings).GetField("sjs", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
        // With null json the file is left as it is.
        if (json != null) File.WriteAllText(File_, json);
    }

    static PostProcessingBehaviour Post(string name)
    {
        PostProcessingBehaviour p = Add<PostProcessingBehaviour>(name);
        p.profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
        return p;
    }

    [Fact]
    public void J22_settings_defaults_written_when_missing_values_read_when_present()
    {
        Settings(null);
        Equal(1080, SetupJsonSettings.Settings.renderTextureHeight);
        SetupJsonSettings written = JsonUtility.FromJson<SetupJsonSettings>(File.ReadAllText(File_));
        // The file written on load must hold the full defaults, including the nested bloom
        // threshold.
        Equal((1080, 1, 0, 1.5f), (written.renderTextureHeight, written.enableVFX, written.multiCams, written.bloom.threshold));

        Settings("{\"multiCams\":1}");
        SetupJsonSettings s = SetupJsonSettings.Settings;
        // Fields missing from the json keep their defaults while multiCams comes from the file.
        Equal((1, 1080, 1.5f), (s.multiCams, s.renderTextureHeight, s.bloom.threshold));
        File.WriteAllText(File_, "{\"multiCams\":0}");
        // Once loaded, Settings returns the cached object and ignores later changes to the file.
        Same(s, SetupJsonSettings.Settings);
    }

    [Fact]
    public void J22_scene_setup_applies_fps_overlay_ambient_tint_and_light_estimate()
    {
        // lightTint gives only r, so the other colour channels read as 0.
        Settings("{\"showfps\":1,\"enableLightEstimation\":0,\"ambientIntensity\":0.7,\"lightTint\":{\"r\":1}}");
        ARDevice.SetLightEstimation(false);
        SetupScene setup = null;
        BELVIRIA_ARLightEstimate estimate = null;
        Build(() =>
        {
            setup = Add<SetupScene>("Setup");
            setup._showFPS = Go("FPS", null, typeof(ShowFPS));
            setup._showFPS.GetComponent<ShowFPS>().__text = Add<Text>("FPS Text");
            // The FPS object starts inactive so the test can see showfps switch it on.
            setup._showFPS.SetActive(false);
            setup._lightEstimantions = new[] { Add<GlobalLightEstimationTintColor>("Tint") };
            estimate = Add<BELVIRIA_ARLightEstimate>("Light Estimate");
            estimate._ARRoot = Go("AR Root");
            Add<Light>("Light", estimate._ARRoot.transform);
        });
        Frame();
        True(setup._showFPS.activeSelf);
        // With light estimation off, the tint component is disabled, and its colour is (1,0,0,0)
        // because g, b and a were missing from the json.
        Equal((false, new Color(1, 0, 0, 0)), (setup._lightEstimantions[0].enabled, setup._lightEstimantions[0]._tintColor));
        Near(0.7f, RenderSettings.ambientIntensity);
        True((bool)Get(estimate, "_isInitialized"));
    }

    [Theory]
    [InlineData(0)]
    [InlineData(1)]
    public void J22_camera_setup_picks_single_or_composited_rendering(int multi)
    {
        // One number drives both the camera mode and HDR, so each case checks either the single or
        // the composited setup.
        Settings("{\"multiCams\":" + multi + ",\"enableHDR\":" + multi + "}");
        SetupCamera setup = null;
        RenderTexture rt = new RenderTexture(8, 8, 0);
        Build(() =>
        {
            setup = Add<SetupCamera>("Setup");
            setup._cameraMain = Go("Main", null, typeof(Camera), typeof(GlobalLightEstimationTintColor), typeof(PostProcessingBehaviour)).GetComponent<Camera>();
            Add<Camera>("Child", setup._cameraMain.transform);
            setup._cameraCompositing = Add<Camera>("Compositing");
            setup._cameraGameObjectSet = Add<GameObjectSet>("Background");
            setup._cameraLayerMaskSingle = 8;
            setup._cameraMainRenderTexture = rt;
        });
        Frame();
        Camera main = setup._cameraMain;
        bool m = multi == 1;
        // In composited mode the main camera renders into the render texture, otherwise to the
        // screen.
        Same(m ? rt : null, main.targetTexture);
        // A mask of -1 lets the main camera draw every layer when composited; single mode uses the
        // configured mask of 8.
        Equal(m ? -1 : 8, main.cullingMask);
        // Compositing camera, background set and child HDR follow multi, while the main camera's
        // tint and post processing are on only in single mode.
        Equal((m, m, !m, !m, m), (setup._cameraCompositing.gameObject.activeSelf, setup._cameraGameObjectSet.enabled,
            main.GetComponent<GlobalLightEstimationTintColor>().enabled, main.GetComponent<PostProcessingBehaviour>().enabled,
            main.transform.GetChild(0).GetComponent<Camera>().allowHDR));
    }

    [Fact]
    public void J22_post_process_setup_copies_bloom_settings_to_both_profiles()
    {
        Settings("{\"bloom\":{\"enabled\":1,\"intensity\":2}}");
        SetupPostProcess setup = null;
        Build(() =>
        {
            setup = Add<SetupPostProcess>("Setup");
            setup._postBloom = Post("Bloom");
            setup._postAO = Post("AO");
        });
        Frame();
        BloomModel bloom = setup._postBloom.profile.bloom;
        True(bloom.enabled && setup._postBloom.enabled && setup._postAO.enabled);
        // Only intensity comes from the json; threshold 1.5, softKnee 0.25 and radius 5 are the
        // defaults.
        Equal(new BloomModel.BloomSettings { intensity = 2, threshold = 1.5f, softKnee = 0.25f, radius = 5 }, bloom.settings.bloom);
        Equal(bloom.settings, setup._postAO.profile.bloom.settings);
    }

    [Fact]
    public void J22_render_textures_and_quads_follow_the_screen_aspect()
    {
        Settings(null);
        RenderTexture rt = new RenderTexture(1, 1, 0);
        Transform quad = null;
        Build(() =>
        {
            SetupRenderTexture setup = Add<SetupRenderTexture>("Setup");
            setup._renderTextures = new[] { rt };
            setup._fullscreenQuad = new[] { quad = Go("Quad").transform };
        });
        // The height is the default 1080, and the width is 1080 × 0.45 = 486.
        Equal((486, 1080), (rt.width, rt.height));
        // The quad is scaled to the same 0.45 width-to-height ratio.
        Near(new Vector3(0.45f * 9, 9, 1), quad.localScale);
    }

    [Fact]
    public void J22_toggle_post_processing_edits_a_copy_of_the_profile()
    {
        PostProcessingProfile asset = ScriptableObject.CreateInstance<PostProcessingProfile>();
        TogglePostProcessing toggle = null;
        Build(() =>
        {
            toggle = Add<TogglePostProcessing>("Post");
            toggle.GetComponent<PostProcessingBehaviour>().profile = asset;
            toggle._keepRuntimeChanges = false;
        });
        Image button = Add<Image>("Button");
        toggle.ToggleBloom(button);
        // The behaviour's profile has bloom on while the original asset stays off, so the toggle
        // worked on a copy; the button turns white to show bloom is on.
        Equal((true, false, Color.white), (toggle.GetComponent<PostProcessingBehaviour>().profile.bloom.enabled, asset.bloom.enabled, button.color));
        toggle.ToggleBloom(button);
        // A second toggle turns bloom back off and the button turns magenta.
        Equal(Color.magenta, button.color);
    }

    [Fact]
    public void J22_device_utility_lowers_resolution_in_portrait_and_landscape()
    {
        foreach ((int w, int h, int tw, int th) in new[] { (1080, 2400, 720, 1600), (2400, 1080, 1600, 720) })
        {
            // The cached aspect ratio is reset by reflection before each case, so a case does not
            // reuse the value from the previous screen size.
            typeof(DeviceUtility).GetField("screenLandscapeAspectRatio", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, -1f);
            SetScreen(w, h);
            DeviceUtility.ChangeResolutionForPerformance(720);
            // The second call asks for 900, above the 720 already applied, and the test expects
            // the resolution to stay at 720.
            DeviceUtility.ChangeResolutionForPerformance(900);
            // The short side drops to 720 and the long side keeps the ratio: 2400 × 720 / 1080 =
            // 1600.
            Equal((tw, th), (Screen.width, Screen.height));
        }
    }
}

public class J23_LightEstimate : Parts
{
    static BELVIRIA_ARLightEstimate Estimate()
    {
        BELVIRIA_ARLightEstimate e = null;
        Build(() =>
        {
            e = Add<BELVIRIA_ARLightEstimate>("Light Estimate");
            e._ARRoot = Go("AR Root");
            // The light starts at intensity 2, the base the estimate scales.
            Add<Light>("Light", e._ARRoot.transform).intensity = 2;
            e._exteriorReflProbe = Add<ReflectionProbe>("Exterior");
            e._interiorReflProbe = Add<ReflectionProbe>("Interior");
        });
        // Initialize is called directly after Build so the test does not depend on a frame to set
        // it up.
        e.Initialize();
        return e;
    }

    [Fact]
    public void J23_light_estimate_sets_ambient_light_and_probe_intensity()
    {
        BELVIRIA_ARLightEstimate e = Estimate();
        ARDevice.SetLightEstimate(0.09f, 5000);
        Frame();
        Light light = e._ARRoot.GetComponentInChildren<Light>();
        Near(0.4f, RenderSettings.ambientIntensity);
        // The light ends at 0.4 × its starting 2 = 0.8, the same 0.4 factor given to the ambient
        // light and the interior probe.
        Near(0.8f, light.intensity);
        Near(0.4f, e._interiorReflProbe.intensity);
        Equal(5000f, light.colorTemperature);
    }

    [Fact]
    public void J23_fps_overlay_shows_rate_histogram_and_light_text()
    {
        ShowFPS fps = null;
        Build(() =>
        {
            fps = Add<ShowFPS>("FPS");
            fps.__text = Add<Text>("Text");
        });
        fps._showLighEstimate = true;
        ARDevice.SetLightEstimate(0.5f);
        // The three frame times give rates of 4, 32 and 64 fps.
        foreach (float dt in new[] { 0.25f, 1 / 32f, 1 / 64f }) Frame(dt);
        StartsWith("light intensity: 0.5\n", fps.__text.text);
        // The last rate is 64, and the minimum and maximum over the three frames are 4 and 64.
        EndsWith(" fps:64(min:4  max:64)\n count: 0 0 0 5 0 0 5 \n total: 3 0 0 3 0 0 3 ", fps.__text.text);
    }

    [Fact]
    public void J23_string_builder_appends_only_the_reported_light_values()
    {
        ARDevice.SetLightEstimate(0.25f);
        // The second call gives only a temperature and passes null for the intensity.
        ARDevice.SetLightEstimate(null, 5000);
        System.Text.StringBuilder sb = new System.Text.StringBuilder();
        sb.AppendLightEstimate();
        // The temperature line comes before the estimate line, and 0.25 from the earlier call is
        // still reported.
        Equal("light temperature: 5000\nlight estimate: 0.25\n", sb.ToString());
    }

    [Fact]
    public void J23_tint_colour_goes_to_the_image_effect_material()
    {
        GlobalLightEstimationTintColor tint = Add<Camera>("Camera").gameObject.AddComponent<GlobalLightEstimationTintColor>();
        tint._material = Mat(Color.white);
        tint._tintColor = Color.cyan;
        // One frame is enough for the tint colour to reach _TintColor on the material.
        Frame();
        Equal(Color.cyan, tint._material.GetColor("_TintColor"));
    }
}

public class J24_CameraHelpers : Parts
{
    static Camera Master()
    {
        Camera master = Add<Camera>("Master");
        master.fieldOfView = 40;
        master.nearClipPlane = 0.1f;
        master.farClipPlane = 50;
        return master;
    }

    [Fact]
    public void J24_frustum_fits_the_objects_in_view_unless_planes_show()
    {
        ARCameraAdjustFrustum fit = null;
        Camera cam = null;
        Build(() =>
        {
            cam = MainCam();
            fit = Add<ARCameraAdjustFrustum>("Fit");
            fit._planeVisualizer = Add<BELVIRIA_ARPlaneVisualizer>("Planes");
            fit._carEngine = Add<CarEngine>("Car");
            fit._carEngine.enabled = false;
            fit._objectsOfInterest = new[] { Go("Near"), Go("Far"), Go("Behind"), Go("Off") };
        });
        // Objects sit 3 and 8 units in front of the camera, one 2 units behind, and one at 50 that
        // is then made inactive.
        for (int i = 0; i < 4; i++) fit._objectsOfInterest[i].transform.position = new Vector3(1, 0, new[] { 3, 8, -2, 50 }[i]);
        fit._objectsOfInterest[3].SetActive(false);
        Frame();
        // While planes may be shown, the clip planes are 0.01 and 426 and do not depend on the
        // objects.
        Equal((0.01f, 426f), (cam.nearClipPlane, cam.farClipPlane));
        fit._planeVisualizer.HideAllPlanes();
        Frame();
        // With planes hidden, the planes close in to 2 and 18 around the visible objects in front;
        // the inactive one and the one behind are left out.
        Equal((2f, 18f), (cam.nearClipPlane, cam.farClipPlane));
        fit._carEngine.enabled = true;
        Frame();
        // Once the car engine is enabled, the clip planes become 0.01 and 20.
        Equal((0.01f, 20f), (cam.nearClipPlane, cam.farClipPlane));
    }

    [Fact]
    public void J24_full_screen_quad_fills_the_view_past_the_near_plane()
    {
        Transform quad = null;
        Build(() =>
        {
            Transform rig = Go("Rig").transform;
            rig.localScale = Vector3.one * 2;
            // The camera is under a rig scaled by 2.
            MainCam().transform.SetParent(rig, false);
            quad = Add<FullScreenQuadScaler>("Quad").transform;
        });
        Frame();
        // The default 60 degree field of view has a half angle of 30, so this is the view height
        // at 0.31 from the camera.
        float h = 2 * Mathf.Tan(30 * Mathf.Deg2Rad) * 0.31f;
        Near(new Vector3(0, 0, 0.31f), quad.position);
        // The expected scale is half that height, and half of 0.45 times it across.
        Near(new Vector3(h * 0.45f / 2, h / 2, 0), quad.localScale);
    }

    [Fact]
    public void J24_camera_copy_takes_the_master_fov_and_clip_planes_on_enable()
    {
        CameraCopy copy = null;
        Build(() =>
        {
            Camera master = Master();
            copy = Add<CameraCopy>("Copy");
            copy._master = master;
        });
        Camera c = copy.GetComponent<Camera>();
        // The copy's values must be there right after Build, with no Frame run.
        Equal((40f, 0.1f, 50f), (c.fieldOfView, c.nearClipPlane, c.farClipPlane));
    }

    [Fact]
    public void J24_camera_copy_matrix_takes_the_master_projection_on_enable()
    {
        Camera master = null;
        CameraCopyMatrix matrix = null;
        Build(() =>
        {
            master = Master();
            matrix = Add<CameraCopyMatrix>("Matrix");
            matrix._master = master;
        });
        Equal(master.projectionMatrix, matrix.GetComponent<Camera>().projectionMatrix);
    }

    [Fact]
    public void J24_frustum_culling_is_off_until_disabled()
    {
        Camera cam = null;
        DisableFrustumCulling off = null;
        Build(() =>
        {
            cam = MainCam();
            off = cam.gameObject.AddComponent<DisableFrustumCulling>();
        });
        Frame();
        Bounds behind = new Bounds(new Vector3(0, 0, -100), Vector3.one);
        // While the component is on, a box 100 units behind the camera still passes the culling
        // test.
        True(GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(cam.cullingMatrix), behind));
        off.enabled = false;
        // Disabling it puts back culling that rejects the box behind the camera.
        False(GeometryUtility.TestPlanesAABB(GeometryUtility.CalculateFrustumPlanes(cam.cullingMatrix), behind));
    }

    [Fact]
    public void J24_lens_flares_fade_with_distance_and_go_dark_when_hidden()
    {
        LensFlareAttenuation a = null;
        Build(() =>
        {
            a = Add<LensFlareAttenuation>("Flares");
            Add<LensFlare>("Flare", a.transform);
            a._camera = MainCam();
            a._arcontroller = Add<ARController>("AR");
            a._curve = new AnimationCurve(new Keyframe(0, 1), new Keyframe(10, 0));
            a._scaleBrightness = 2;
            a._brightness = 0.5f;
        });
        // At distance 5 the curve from 1 at 0 to 0 at 10 gives 0.5.
        a.transform.position = new Vector3(0, 0, 5);
        Frame();
        LensFlare flare = a.GetComponentInChildren<LensFlare>();
        // 0.5 from the curve × scale 2 × brightness 0.5 = 0.5.
        Near(0.5f, flare.brightness);
        a.gameObject.SetActive(false);
        // Deactivating the object sets the flare to 0 at once, with no frame run.
        Equal(0f, flare.brightness);
    }
}
