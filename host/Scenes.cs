// Host: the launcher and main scenes built in code from the app's classes, serialized fields wired as the scene files would be; art is blank.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using StandIn;
using UnityARInterface;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.PostProcessing;
using UnityEngine.UI;
using Hud = OverlayUIScreen.HudOption;
using Mode = CarModeController.CarModeState;
using State = UIScreenController.ScreenState;

public static class Scenes
{
    /// <summary>
    /// The menu ring items sit on layer 8, and planes, including the drive plane, on layer 10; the
    /// focus pointer's mask 1 &lt;&lt; 10 = 1024 lets it hit only planes.
    /// </summary>
    public const int MenuInputLayer = 8, ARGameObjectLayer = 9, PlaneLayer = 10;
    /// <summary>
    /// The order matters: mode i gets ring angle i * 60, sensor area and texture offset i / 6; each
    /// name has to parse as a CarModeState and build a controller field name.
    /// </summary>
    public static readonly string[] Modes = { "DesignDNA", "Interior", "Aerodynamics", "Charging", "ElectricDrive", "Layout" };
    /// <summary>
    /// Counts the Box slots already used on each screen; it is cleared with every new canvas.
    /// </summary>
    static readonly Dictionary<Transform, int> s_slots = new Dictionary<Transform, int>();
    /// <summary>
    /// Holds the overlay screen only while it is being built, so that Box lays its controls out
    /// from the top; it is null the rest of the time.
    /// </summary>
    static Transform s_top;

    public static void SetLayers()
    {
        Engine.SetLayer(MenuInputLayer, "MenuInput");
        Engine.SetLayer(ARGameObjectLayer, "ARGameObject");
        Engine.SetLayer(PlaneLayer, "ARPlane");
    }

    public static void Register()
    {
        SetLayers();
        Engine.RegisterScene("Launcher", BuildLauncher);
        Engine.RegisterScene("Main", BuildMain);
    }

    public static void BuildLauncher() => Engine.Build(Launcher);
    public static void BuildMain() => Engine.Build(MainScene);

    /// <summary>
    /// Builds one canvas with the splash screen, its logo and loading text, and a full-screen black
    /// image, then sets LauncherController's fields by name, including the localization terms for
    /// its alerts and its download and loading texts.
    /// </summary>
    static void Launcher()
    {
        Transform c = NewCanvas();
        var splash = Scr<CanvasFadeUIScreen>(c, "Splash");
        Image logo = G<Image>("Splash/Logo", splash.transform, 540, 1300, 600, 600);
        logo.material = Mat("SplashLogo");
        // Centred at (540, 1200) and 1080 by 2400, the black image covers the whole reference
        // screen.
        Image black = G<Image>("BlackScreen", c, 540, 1200, 1080, 2400);
        black.color = Color.black;
        W(Add<LauncherController>("Launcher"), "_splashScreen", splash, "_loadingLogo", logo,
            "_loadingText", G<Text>("Splash/LoadingText", splash.transform, 540, 700, 900), "_preloadingBlackScreen", black.gameObject,
            "_titleMemoryAlertTerm", "MemoryAlert_Title", "_descriptionMemoryAlertTerm", "MemoryAlert_Description",
            "_cancelMemoryAlertTerm", "Cancel", "_settingsMemoryAlertTerm", "Settings", "_downloadFormatTerm", "Download_Format",
            "_loadingFormatTerm", "Loading_Format", "_titleARKitAlertTerm", "ARKitAlert_Title",
            "_descriptionARKitAlertTerm", "ARKitAlert_Description", "_buttonARKitAlertTerm", "OK");
    }

    static void MainScene()
    {
        // The UI cannot receive pointer or click input without an EventSystem.
        Add<EventSystem>("EventSystem");

        // AR root: the camera is its first child (DrivingFocusPointer reads child 0).
        GameObject root = Go("ARRoot");
        Camera cam = Add<Camera>("ARCamera", root.transform);
        // The MainCamera tag is what Camera.main finds, which the host uses to place taps on world
        // objects.
        cam.tag = "MainCamera";
        // The camera stands 1.6 units up and looks 45 degrees down.
        cam.transform.localPosition = new Vector3(0, 1.6f, 0);
        cam.transform.localRotation = Quaternion.Euler(45, 0, 0);
        var tint = cam.gameObject.AddComponent<GlobalLightEstimationTintColor>();
        tint._material = Mat("Tint");
        var bloom = Post(cam.gameObject);
        var camSet = cam.gameObject.AddComponent<GameObjectSet>();
        // The camera's object set holds the video panel under the camera.
        camSet._set = new[] { new GameObjectSet.Set { _go = Go("VideoPanel", cam.transform) } };
        Add<Light>("Light", root.transform);
        var ar = root.AddComponent<BELVIRIA_ARController>();
        ar.m_ARCamera = cam;
        var estimate = root.AddComponent<BELVIRIA_ARLightEstimate>();
        GameObject placement = Go("Placement", root.transform);
        var planes = placement.AddComponent<BELVIRIA_ARPlaneVisualizer>();
        planes.planeLayer = PlaneLayer;
        var placer = placement.AddComponent<PlaceCarOnPlaneByCam>();
        placer._arPlaneVisualizer = planes;
        // The drive plane starts inactive; on the plane layer, its 1000 by 1000 flat collider
        // gives the focus pointer's ray a floor to hit.
        GameObject drivePlane = Go("DrivePlane", root.transform, false);
        drivePlane.layer = PlaneLayer;
        drivePlane.AddComponent<BoxCollider>().size = new Vector3(1000, 0.01f, 1000);
        W(Add<ARExperienceController>("ARExperience"), "_carPlacer", placer);
        // The AR device shows its relocalization overlay while tracking is lost; showing it starts the restart timer.
        var relocalizer = Add<CustomRelocalizingOverlay>("Relocalizer");
        // The overlay has no parent and starts hidden; the host's "device relocalizing on|off"
        // command toggles it.
        relocalizer.m_relocalizationOverlay = Go("RelocalizingOverlay", null, false);
        var shown = relocalizer.m_relocalizationOverlay.AddComponent<OnEnableDisableEvent>();
        Engine.Listen(shown, "_onEnable", relocalizer.StartTimer);
        Engine.Listen(shown, "_onDisable", relocalizer.ResetTimer);

        // The car: body, wheels, tires, config, drive parts, modes and the ring menu.
        GameObject car = Go("Car");
        W(placer, "_ObjectToPlace", car, "_drivePlane", drivePlane);
        Material paint = Mat("Paint");
        // The body and the color picker share this one material, so a picked color shows on the
        // body.
        Add<MeshRenderer>("Body", car.transform).sharedMaterial = paint;
        var rb = car.AddComponent<Rigidbody>();
        // Kinematic: physics does not move the body.
        rb.isKinematic = true;
        var box = Add<BoxCollider>("BodyCollider", car.transform);
        box.size = new Vector3(2, 1.4f, 4.6f);
        // The 1.4 high box is raised by half its height, so its bottom sits at the car's origin.
        box.center = new Vector3(0, 0.7f, 0);
        GameObject wheels = Go("WheelColliders", car.transform), tires = Go("Tires", car.transform), driveWheels = Go("DriveWheels", car.transform, false);
        var wc = new WheelCollider[4];
        var full = new Transform[4];
        var rims = new Transform[4];
        for (int i = 0; i < 4; i++)
        {
            string n = new[] { "FL", "FR", "RL", "RR" }[i];
            // Even indices are on the left (x -0.8) and the first two at the front (z 1.4), so i =
            // 2 gives RL at (-0.8, 0.35, -1.4); the height equals the wheel radius.
            Vector3 p = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0.35f, i < 2 ? 1.4f : -1.4f);
            wc[i] = Add<WheelCollider>("Wheel" + n, wheels.transform);
            wc[i].transform.localPosition = p;
            wc[i].radius = 0.35f;
            // The tire transforms mirror the collider positions, and each rim is a child of its
            // tire.
            full[i] = Go("Tire" + n, tires.transform).transform;
            full[i].localPosition = p;
            rims[i] = Go("Rim" + n, full[i]).transform;
            // Each drive wheel is tied to the collider at the same index; their group starts
            // inactive.
            Add<CarWheel>("DriveWheel" + n, driveWheels.transform).targetWheel = wc[i];
        }
        var audio = car.AddComponent<AudioSource>();
        var engine = car.AddComponent<CarEngine>();
        engine.wheelFL = wc[0]; engine.wheelFR = wc[1]; engine.wheelRL = wc[2]; engine.wheelRR = wc[3];
        // W returns the engine, which then starts disabled.
        W(engine, "_mainAudioSource", audio).enabled = false;
        estimate._ARRoot = root;
        estimate._exteriorReflProbe = car.AddComponent<ReflectionProbe>();
        estimate._interiorReflProbe = car.AddComponent<ReflectionProbe>();
        GameObject cursor = Go("Cursor", car.transform);
        var picker = Add<ColorPickerRT>("ColorPicker", car.transform);
        picker._materials = new[] { paint };
        // The picker exists but starts inactive.
        picker.gameObject.SetActive(false);

        // One JsonIO object serves both the tire configurator and the pose setup, so both work on
        // the same configuration.
        var json = Add<JsonIO>("CarConfig");
        var tc = car.AddComponent<TireConfigurator>();
        tc.m_configIO = json;
        tc.m_fullTireTransforms_FL = full[0]; tc.m_fullTireTransforms_FR = full[1]; tc.m_fullTireTransforms_RL = full[2]; tc.m_fullTireTransforms_RR = full[3];
        tc.m_tireTransforms_FL = rims[0]; tc.m_tireTransforms_FR = rims[1]; tc.m_tireTransforms_RL = rims[2]; tc.m_tireTransforms_RR = rims[3];
        var pose = car.AddComponent<CarPoseSetup>();
        pose.m_configIO = json;
        W(pose, "m_tireConfigurator", tc);

        // Drive-only objects: the floor pointer and the target marker.
        var focus = Add<DrivingFocusPointer>("FocusPointer");
        GameObject found = Go("Found", focus.transform);
        Go("Frame", found.transform);
        Go("Tilt", found.transform);
        focus._collisionLayerMask = 1 << PlaneLayer;
        // Both pointer objects are parented under the focus pointer, which starts inactive and is
        // listed with the drive-only objects.
        W(focus, "_arRoot", root, "_findingPointer", Go("Finding", focus.transform), "_foundPointer", found).gameObject.SetActive(false);
        var marker = Add<DriveTargerMarker>("DriveTarget");
        // The marker is placed six units ahead along z and starts inactive.
        marker.transform.position = new Vector3(0, 0, 6);
        W(marker, "_camera", cam).gameObject.SetActive(false);
        var dms = car.AddComponent<DriveModeSettings>();
        dms._rigidbody = rb; dms._carEngine = engine; dms._defaultTransform = car.transform; dms._carPlacer = placer;
        dms._boxCollider = box.gameObject; dms._wheelColliderGroup = wheels;
        // These are the drive-only objects handed to DriveModeSettings: the drive wheels, the
        // focus pointer and the target marker.
        dms.allObjects = new List<GameObject> { driveWheels, focus.gameObject, marker.gameObject };

        // Car modes: the ring sensor reports where the viewer (the camera) stands around the car.
        GameObject modes = Go("Modes", car.transform);
        var cmc = modes.AddComponent<CarModeController>();
        // Each mode gets a 60-degree area centred on i * 60: i = 0 spans 330 to 30, wrapping
        // through 0, and i = 1 spans 30 to 90, matching where its ring item is placed.
        var ringSensor = Angle(car.transform, "RingSensor", cam.transform, Modes.Select((m, i) => (m, (i * 60f + 330f) % 360, (i * 60f + 30f) % 360)).ToArray());
        // Lower-cases only the first letter, so "DesignDNA" sets _designDNAMode and
        // "ElectricDrive" sets _electricDriveMode.
        foreach (string m in Modes) Engine.Set(cmc, "_" + char.ToLower(m[0]) + m.Substring(1) + "Mode", VisualMode(m, modes.transform, cam.transform));
        GameObject driveMode = Go("Drive", modes.transform, false);
        var lights = driveMode.AddComponent<DriveModeEnterLeave>();
        // Headlights, backlights and the rear logo each get one blank animator for the drive
        // enter/leave effect.
        lights._headlight = new[] { Add<Animator>("Headlights", driveMode.transform) };
        lights._backlight = new[] { Add<Animator>("Backlights", driveMode.transform) };
        lights._missionRearLogo = new[] { Add<Animator>("RearLogo", driveMode.transform) };

        GameObject ring = Go("Ring", car.transform);
        var rail = ring.AddComponent<MenuRailHighlightFollowAndSelect>();
        MeshRenderer railR = Part("Rail", ring.transform), highlight = Part("RailHighlight", ring.transform);
        var bar = ring.AddComponent<MenuHighlightBar>();
        bar._rail = railR.transform; bar._railHighlight = highlight.transform; bar._colorHighlight = Color.cyan;
        // The rail follows the camera; its plain material is the one on the rail part, and
        // selection swaps in a separate one.
        rail._target = cam.transform; rail._materialRail = railR.sharedMaterial; rail._materialRailSelect = Mat("RailSelect");
        rail._gameObjectTextBack = Part("TextBack", ring.transform).gameObject; rail._gameObjectTextReference = Go("TextReference", ring.transform);
        rail._highlightBar = bar;
        // AreaTextureInfo is a non-public nested type, so the array and its elements are made by
        // reflection and filled by field name.
        Type infoType = typeof(MenuRailHighlightFollowAndSelect).GetNestedType("AreaTextureInfo", BindingFlags.NonPublic);
        Array infos = Array.CreateInstance(infoType, Modes.Length);
        GameObject texts = Go("RailText", ring.transform), items = Go("RailTextItems", texts.transform);
        items.AddComponent<DynamicMenuSettings>()._menuSettings = new DynamicMenuSettings.MenuSettings
        {
            _normal = new DynamicMenuSettings.ColorSettings { _text = Color.white, _background = Color.gray },
            _highlight = new DynamicMenuSettings.ColorSettings { _text = Color.cyan, _background = Color.white }
        };
        for (int i = 0; i < Modes.Length; i++)
        {
            // One menu item per mode on the MenuInput layer, placed at its area's angle around the car.
            var item = Add<RaycastToTrigger>("Ring/" + Modes[i], ring.transform);
            item.gameObject.layer = MenuInputLayer;
            // Each item is 2.2 units out, turned i * 60 degrees about y; i = 1 gives about (1.91,
            // 0, 1.1).
            item.transform.localPosition = Quaternion.Euler(0, i * 60, 0) * Vector3.forward * 2.2f;
            item.gameObject.AddComponent<BoxCollider>().size = new Vector3(0.8f, 0.1f, 0.8f);
            // An input on the item asks the mode controller to switch to that item's mode.
            W(item, "_targetCarModeState", Enum.Parse<Mode>(Modes[i])).OnInputStateChange.AddListener(cmc.InputSetMode);
            // Texture offsets 0, 1/6 through 5/6 split the texture into six equal bands; the same
            // item serves as both highlight and input trigger.
            infos.SetValue(W(Activator.CreateInstance(infoType, true), "LocationAreaName", Modes[i], "TextureOffset", i / 6f,
                "RailAngle", i * 60f, "RaycastingTriggerHighlight", item, "RaycastingTriggerInput", item), i);
            // Each mode's label sits inside a background image named bgcolor_ plus the mode, under
            // the items object that holds the color settings.
            G<Text>("RailText/" + Modes[i], G<Image>("bgcolor_" + Modes[i], items.transform, 0, 0).transform, 0, 0).text = Modes[i];
        }
        texts.AddComponent<MenuRailDynamicText>();
        W(rail, "_areasSwitchInfo", infos, "_locationSensor", ringSensor);
        var circle = Add<MeshSelectionCircle>("Circle", ring.transform);
        circle._sensor = ringSensor; circle._podestMaterial = Mat("Podest"); circle._menuMaterial = Mat("Menu");
        var onState = new CarModeController.CarModeStateEvent();
        // Mode changes reported by the controller reach the rail.
        onState.AddListener(rail.OnStateChange);
        var carSet = modes.AddComponent<GameObjectSet>();
        // The default car setup has an empty object set.
        carSet._set = new GameObjectSet.Set[0];
        W(cmc, "_locationSensor", ringSensor, "_driveMode", driveMode, "_introMode", Go("Intro", modes.transform, false),
            "_hiddenMode", Go("Hidden", modes.transform, false), "_defaultMode", Go("Default", modes.transform, false),
            "_lineModelMode", Go("LineModel", modes.transform, false), "_ringMenu", ring,
            "_ringMenuTutorialArrows", Go("TutorialArrows", ring.transform, false), "_defaultCarSetup", carSet, "_onStateChange", onState);

        GameObject touch = Go("Touch");
        var gestures = touch.AddComponent<TouchKitSetup>();
        gestures._arController = ar; gestures._trackedObject = car.transform;
        gestures._onTapEvent = new TouchKitSetup.TapLocationEvent();
        // Taps found by the gesture setup go to the rail, which selects from them.
        gestures._onTapEvent.AddListener(rail.OnTapEvent);
        var scale = touch.AddComponent<TouchScale>();
        scale._ARController = ar; scale._cursor = cursor;

        // The UI: every screen under the controller, the overlay drawn last.
        Transform c = NewCanvas();
        c.gameObject.AddComponent<CanvasScreenSafeArea>();
        var ui = c.gameObject.AddComponent<UIScreenController>();
        // The FPS text is passed to SetupScene further down as the object to show or hide.
        Transform fps = G<Text>("FPS", c, 540, 1000, 900, 200).transform;
        fps.gameObject.AddComponent<ShowFPS>().__text = fps.GetComponent<Text>();

        var main = Scr<MainMenuUIScreen>(c, "Main");
        Transform t = main.transform;
        // As the first Box on the main screen, the start button takes slot 0 at (180, 150).
        var start = Box(t, "Main/StartButton").gameObject.AddComponent<StartButtonUI>();
        W(start, "_progressImage", G<Image>("Main/StartProgress", start.transform, 160, 10, 320, 20), "_onTrigger", new UnityEvent());
        var language = Ctl<Button>(t, "Main/LanguageButton");
        var states = language.gameObject.AddComponent<StatesButtonUI>();
        // Two toggles at x 40 and 280 inside the language button show which language state is
        // active.
        W(states, "_stateToggles", new[] { "English", "German" }.Select((n, i) => G<Image>("Main/Language" + n, language.transform, 40 + 240 * i, 20, 30, 30).gameObject.AddComponent<Toggle>()).ToArray(), "_onClick", new UnityEvent());
        W(main, "_screenAnimator", main.gameObject.AddComponent<Animator>(), "_animatorShowTrigger", "Show", "_animatorHideTrigger", "Hide",
            "_languageButton", language, "_imprintButton", Ctl<Button>(t, "Main/ImprintButton"), "_startButton", start);

        var lang = Scr<LanguageMenuUIScreen>(c, "Language");
        t = lang.transform;
        W(lang, "_sourceLanguageButton", Ctl<Button>(t, "Language/Button").gameObject, "_selectedColor", Color.cyan, "_defaultColor", Color.white);
        // Besides the toggle, the screen has a language dropdown and one button per language, each
        // applying its language on click.
        Ctl<Dropdown>(t, "Language/Dropdown").gameObject.AddComponent<I2.Loc.SetLanguageDropdown>();
        foreach (string n in new[] { "English", "German" })
        {
            var b = Ctl<Button>(t, "Language/Set" + n);
            var set = b.gameObject.AddComponent<I2.Loc.SetLanguage>();
            set._Language = n;
            b.onClick.AddListener(set.ApplyLanguage);
        }
        Image cycle = Box(t, "Language/Toggle");
        W(cycle.gameObject.AddComponent<LanguageToggleUI>(), "_valueLabel", cycle.GetComponentInChildren<Text>(),
            "_englishToggle", G<Image>("Language/ToggleEnglish", cycle.transform, 20, 20, 30, 30).gameObject.AddComponent<Toggle>(),
            "_spanishToggle", G<Image>("Language/ToggleSpanish", cycle.transform, 300, 20, 30, 30).gameObject.AddComponent<Toggle>());

        var imprint = Scr<CanvasFadeUIScreen>(c, "Imprint");
        Button web = Ctl<Button>(imprint.transform, "Imprint/WebButton");
        // The listener is the OpenBrowser method of the component added here, whose fields hold
        // the Android, iOS and fallback addresses.
        web.onClick.AddListener(W(web.gameObject.AddComponent<OpenBrowserButtonUI>(), "_urlAndroid", "https://www.example.com/imprint?android",
            "_urliOS", "https://www.example.com/imprint?ios", "_urlFallback", "https://www.example.com/imprint").OpenBrowser);

        var scan = Scr<ScanMenuUIScreen>(c, "Scan");
        W(scan, "_spriteAnimator", Anim(scan.transform, "Scan/Animation"),
            "_scanningTipFader", G<Text>("Scan/Tip", scan.transform, 540, 700, 900).gameObject.AddComponent<CanvasGroup>());
        var place = Scr<PlaceMenuUIScreen>(c, "Place");
        W(place, "_spriteAnimator", Anim(place.transform, "Place/Animation"));

        var resize = Scr<ResizeMenuUIScreen>(c, "Resize");
        t = resize.transform;
        var group = t.gameObject.AddComponent<ToggleGroup>();
        // Makes one toggle per value in TouchScale.AvailableModelScales; each joins the group
        // through its field and forwards pointer enters to itself.
        W(resize, "_resizeToggleGroup", group, "_resizeToggles", TouchScale.AvailableModelScales.Select(s =>
        {
            var toggle = W(Ctl<Toggle>(t, "Resize/Scale" + s), "m_Group", group);
            W(toggle.gameObject.AddComponent<ToggleUIPointerEnterEventForward>(), "_toggle", toggle);
            return toggle;
        }).ToArray(), "_okeyButton", Ctl<Button>(t, "Resize/OkButton"), "_tutorialSpriteAnimator", Anim(t, "Resize/Animation"));

        var explore = Scr<ExplorationUIScreen>(c, "Explore");
        t = explore.transform;
        Button menuButton = Ctl<Button>(t, "Explore/MenuButton");
        // The tool order is fixed, and index 0 to 4 (Color, Resize, Share, Tutorial, Settings) is
        // how they are assigned to the screen's fields.
        Button[] tools = new[] { "Color", "Resize", "Share", "Tutorial", "Settings" }.Select(n => Ctl<Button>(t, "Explore/" + n + "Button")).ToArray();
        var menu = W(UI<CollapsableMenuUI>("Explore/Menu", t), "_collapseArrow", G<Image>("Explore/MenuArrow", menuButton.transform, 290, 60, 40, 40),
            "_collapseTarget", menuButton.transform, "_buttonsList", tools.ToList());
        Transform panel = R("Explore/Info", t, 540, 750, 1000, 200);
        W(explore, "_collapsableMenu", menu, "_collapsableMenuButton", menuButton, "_colorPickerButton", tools[0], "_resizeButton", tools[1],
            "_shareButton", tools[2], "_tutorialButton", tools[3], "_settingsButton", tools[4],
            "_infoPanel", W(panel.gameObject.AddComponent<CarVisualModeInfoPanelUI>(), "_panelFadingCanvas", panel.gameObject.AddComponent<CanvasGroup>(),
                "_separator", G<Image>("Explore/InfoLine", panel, 500, 140, 1000, 4), "_titleLabel", G<Text>("Explore/InfoTitle", panel, 500, 170, 1000, 60),
                "_bodyLabel", G<Text>("Explore/InfoBody", panel, 500, 60, 1000)));

        var tutorial = Scr<ExtendedTutorialMenuUIScreen>(c, "Tutorial");
        t = tutorial.transform;
        W(tutorial, "_navigateToNextButtons", new[] { Ctl<Button>(t, "Tutorial/NextButton") }, "_colorButton", Ctl<Button>(t, "Tutorial/ColorButton"),
            "_resizeButton", Ctl<Button>(t, "Tutorial/ResizeButton"), "_shareButton", Ctl<Button>(t, "Tutorial/ShareButton"),
            "_settingsButton", Ctl<Button>(t, "Tutorial/SettingsButton"), "_screenNavigationTarget", State.Explore);

        var color = Scr<ColorPickerUIScreen>(c, "Color");
        t = color.transform;
        // The side toggles are one group: a preset or the picker; the picker toggle can be switched off to confirm.
        var colors = t.gameObject.AddComponent<ToggleGroup>();
        // Allowing switch-off lets every toggle in the group be off.
        colors.allowSwitchOff = true;
        var presets = new[] { ("Red", Color.red), ("White", Color.white), ("Black", Color.black), ("Blue", Color.blue) }
            .Select(p => new ColorPickerUIScreen.ColorButtonSetup { button = W(Ctl<Toggle>(t, "Color/" + p.Item1), "m_Group", colors), color = p.Item2 }).ToArray();
        Toggle pickerToggle = W(Ctl<Toggle>(t, "Color/PickerToggle"), "m_Group", colors);
        // The magnifier is the only Graphic made here with raycasts on, because it also carries a
        // Button.
        Image magnifier = G<Image>("Color/Magnifier", t, 540, 1500, 200, 200, true);
        W(color, "_colorButtons", presets, "_positionToPick", R("Color/PickPoint", t, 540, 1200, 10, 10), "_carColorPicker", picker,
            "_colorPickerButton", pickerToggle, "_colorPickerMagnifier", magnifier.gameObject, "_colorPickerMagnifierButton", magnifier.gameObject.AddComponent<Button>(),
            "_colorPickerMagnifierImage", magnifier, "_selectColorButton", Ctl<Button>(t, "Color/SelectButton"), "_tutorialSpriteAnimation", Anim(t, "Color/Animation"),
            "_sideButtons", presets.Select(p => p.button).Append(pickerToggle).ToArray());

        var share = Scr<SharePreviewUIScreen>(c, "Share");
        W(share, "_shareButton", Ctl<Button>(share.transform, "Share/ShareButton"), "_screenshotImage", G<RawImage>("Share/Preview", share.transform, 540, 1250, 540, 1200));

        var settings = Scr<RestartMenuUIScreen>(c, "Settings");
        t = settings.transform;
        W(settings, "_repositionCarButton", Ctl<Button>(t, "Settings/RepositionButton"), "_moreInfoButton", Ctl<Button>(t, "Settings/MoreInfoButton"),
            "_languageButton", Ctl<Button>(t, "Settings/LanguageButton"), "_imprintButton", Ctl<Button>(t, "Settings/ImprintButton"),
            "_restartButton", Ctl<Button>(t, "Settings/RestartButton"), "_callToActionURLTerm", "CallToAction_URL",
            "_callToActionAlertTitleTerm", "CallToAction_Title", "_callToActionAlertBodyTerm", "CallToAction_Body", "_cancelAlertTerm", "Cancel", "_OKAlertTerm", "OK");

        var restart = Scr<DialogMenuUIScreen>(c, "Restart");
        W(restart, "_okeyButton", Ctl<Button>(restart.transform, "Restart/OkButton"), "_cancelButton", Ctl<Button>(restart.transform, "Restart/CancelButton"),
            "_screenNavigationTarget", State.Main);

        var drive = Scr<DriveUIScreen>(c, "Drive");
        t = drive.transform;
        PressButtonUI accelerate = Press(t, "Drive/AccelerateButton"), brake = Press(t, "Drive/BrakeButton");
        // The direction toggle starts on through its field.
        Toggle direction = W(Ctl<Toggle>(t, "Drive/DirectionToggle"), "m_IsOn", true);
        W(direction.gameObject.AddComponent<DriveDirectionToggleUI>(), "_forwardElement", Direction(direction.transform, "Drive/Forward", 80),
            "_reverseElement", Direction(direction.transform, "Drive/Reverse", 240), "_toggle", direction);
        var arrow = G<Image>("Drive/TargetArrow", t, 540, 1750, 100, 100).gameObject.AddComponent<RotateTowardsTargetUI>();
        W(arrow, "_centralCamera", cam, "_targetTransform", marker.transform, "_targetVisibleSprite", new Sprite(), "_targetInvisibleSprite", new Sprite());
        W(drive, "_accelerateButton", accelerate, "_accelerateProgress", G<Image>("Drive/AccelerateProgress", accelerate.transform, 160, 10, 320, 20),
            "_brakeButton", brake, "_brakeProgress", G<Image>("Drive/BrakeProgress", brake.transform, 160, 10, 320, 20), "_directionToggle", direction,
            "_helpCalloutExit", Group(t, "Drive/HintExit", 1650), "_helpTargetDirection", Group(t, "Drive/HintDirection", 1550),
            "_helpExplanationText", Group(t, "Drive/HintText", 1450), "_tutorialSpriteAnimation", Anim(t, "Drive/Animation"), "_targetMarker", arrow);

        var overlay = Scr<OverlayUIScreen>(c, "Overlay");
        // With s_top pointing at the overlay, its Boxes run down from the top: slot 0 at y 2050,
        // slot 3 at 1900.
        t = s_top = overlay.transform;
        t.gameObject.AddComponent<RectTransformWithSafeAreaMargings>();
        Button back = Ctl<Button>(t, "Overlay/BackButton"), exploreButton = Ctl<Button>(t, "Overlay/ExploreButton"), driveButton = Ctl<Button>(t, "Overlay/DriveButton");
        // Entering drive through the overlay button also resets the drive screen's help timers.
        driveButton.onClick.AddListener(drive.ResetHelpTimers);
        Image switcher = G<Image>("Overlay/ModeSwitch", t, 540, 1780, 600, 100);
        W(switcher.gameObject.AddComponent<CarModeSwitchUI>(), "_background", switcher, "_backgroundSpriteExplore", new Sprite(), "_backgroundSpriteDrive", new Sprite(),
            "_exploreLabel", G<Text>("Overlay/ExploreLabel", switcher.transform, 150, 50, 300, 100), "_driveLabel", G<Text>("Overlay/DriveLabel", switcher.transform, 450, 50, 300, 100),
            "_selectedFont", new Font(), "_deselectedFont", new Font(), "_selectedLabelColor", (Color32)Color.white, "_deselectedLabelColor", (Color32)Color.gray);
        Transform battery = R("Overlay/Battery", t, 900, 1900, 150, 60);
        W(battery.gameObject.AddComponent<BatteryStatusUI>(), "_chargingImage", G<Image>("Overlay/Charging", battery, 30, 30, 40, 40),
            "_levelImage", G<Image>("Overlay/BatteryLevel", battery, 75, 30, 150, 60), "_levelLabel", G<Text>("Overlay/BatteryText", battery, 75, 30, 150, 60));
        W(overlay, "_titleLabel", G<Text>("Overlay/TitleLabel", R("Overlay/Title", t, 540, 1900, 500, 100), 250, 50, 500, 100),
            "_batteryUI", battery.gameObject, "_logoUI", G<Image>("Overlay/Logo", t, 180, 1900, 200, 100).gameObject,
            "_helpSpriteAnimator", Anim(t, "Overlay/HelpAnimation"), "_backButton", back, "_carModeSwitch", switcher.GetComponent<CarModeSwitchUI>(),
            "_driveButton", driveButton, "_explorationButton", exploreButton);
        // Cleared so that later Boxes lay out from the bottom again.
        s_top = null;

        // The tire setup panel: its input fields (named as TireConfigurator finds them) move the wheels.
        GameObject setup = R("TireSetup", c, 0, 0, 0, 0).gameObject;
        // Each pair is a field name and the configurator setter that receives the field's text
        // when editing ends.
        foreach ((string n, Action<string> a) in new (string, Action<string>)[] { ("TireHeight", tc.SetHeight), ("CamberFront", tc.SetCamberFront),
            ("CamberRear", tc.SetCamberRear), ("TireDistanceFront", tc.SetDistanceFront), ("TireDistanceRear", tc.SetDistanceRear),
            ("Tire_FL", tc.SetRotationFL), ("Tire_FR", tc.SetRotationFR), ("Tire_RL", tc.SetRotationRL), ("Tire_RR", tc.SetRotationRR) })
            UI<InputField>(n, setup.transform).onEndEdit.AddListener(a.Invoke);
        tc.m_tireSetupPanel = setup;
        UI<Button>("TireSetup/UploadButton", setup.transform).onClick.AddListener(pose.CollectParametersAndUploadConfig);
        UI<Button>("TireSetup/DownloadButton", setup.transform).onClick.AddListener(json.DownloadJSON);

        // bt is the usual HUD: a back button plus a title.
        Hud bt = Hud.Back | Hud.Title;
        UIScreenController.ScreenSetup S(State s, BaseUIScreen screen, Hud hud, string title = null) =>
            new UIScreenController.ScreenSetup { State = s, Screen = screen, HudOptions = hud, TitleTerm = title };
        // The screen table maps each state to its screen, HUD options and title term; the resize
        // screen serves both IntroResize and Resize, each with its own HUD.
        W(ui, "_overlay", overlay, "_firstScreen", State.Main, "_screens", new[] {
            S(State.Main, main, Hud.Logo), S(State.Language, lang, bt, "LanguageLabel"), S(State.Imprint, imprint, bt, "Title_Imprint"),
            S(State.IntroScan, scan, bt | Hud.AnimatedHelp, "Title_Scan"), S(State.IntroPlace, place, bt, "Title_Place"),
            S(State.IntroResize, resize, Hud.Title, "Title_Resize"), S(State.Explore, explore, Hud.Logo | Hud.ModeSwitcher),
            S(State.ExploreTutorial, tutorial, bt, "Title_Tutorial"), S(State.ColorPicker, color, bt, "Title_ColorPicker"),
            S(State.Resize, resize, bt, "Title_Resize"), S(State.SharePreview, share, bt, "Title_Share"), S(State.Settings, settings, bt, "Title_Settings"),
            S(State.ReturnToMain, restart, Hud.Title, "Title_Settings"), S(State.Drive, drive, Hud.ModeSwitcher | Hud.Title, "Title_Drive") });

        GameObject setupGo = Go("Setup");
        var scene = setupGo.AddComponent<SetupScene>();
        scene._showFPS = fps.gameObject; scene._lightEstimantions = new[] { tint };
        var camera = setupGo.AddComponent<SetupCamera>();
        camera._cameraMain = cam; camera._cameraCompositing = Add<Camera>("CompositingCamera"); camera._cameraGameObjectSet = camSet;
        // The layer mask ~0 takes every layer, and the render texture matches the 1080 by 2400
        // screen with a 24-bit depth buffer.
        camera._cameraLayerMaskSingle = ~0; camera._cameraMainRenderTexture = new RenderTexture(1080, 2400, 24);
        var post = setupGo.AddComponent<SetupPostProcess>();
        // The compositing camera gets a post-processing behaviour of its own, passed as the AO
        // one.
        post._postBloom = bloom; post._postAO = Post(camera._cameraCompositing.gameObject);
    }

    // A feature mode: its own sensor, one part per sub-state switched by the state's transitions, info texts per state.
    static CarVisualMode VisualMode(string name, Transform parent, Transform viewer)
    {
        // The mode's object starts inactive.
        GameObject go = Go(name, parent, false);
        // Aerodynamics and Charging are left/right modes; Interior and Layout use the generic
        // class; the rest use front/middle/rear. Layout uses Front/Rear/Middle states, and
        // Interior uses Near/Far.
        bool lr = name == "Aerodynamics" || name == "Charging", generic = name == "Interior" || name == "Layout";
        string[] states = lr ? new[] { "Left", "Right" } : name == "Interior" ? new[] { "Near", "Far" } : new[] { "Front", "Rear", "Middle" };
        TargetLocationSensor sensor;
        if (name == "Interior")
        {
            // By trigger bounds: the cabin is the sensor's own collider; the areas are boxes around the car.
            var b = Add<TargetLocationBoundsSensor>("Sensor", go.transform);
            var cabin = b.gameObject.AddComponent<BoxCollider>();
            cabin.size = new Vector3(2, 1.4f, 3);
            cabin.center = new Vector3(0, 0.7f, 0);
            cabin.isTrigger = true;
            // The Near box is 16 units on a side and the Far box 4000, so nearly any viewer
            // position inside the scene lies within Far.
            W(b, "_target", viewer, "_areas", new[] { 16f, 4000f }.Select((s, i) =>
            {
                var box = Add<BoxCollider>(states[i], go.transform);
                box.size = Vector3.one * s;
                box.isTrigger = true;
                return new TriggerAreaDefinition { Name = states[i], Trigger = box };
            }).ToArray());
            sensor = b;
        }
        else sensor = lr ? Angle(go.transform, "Sensor", viewer, ("Left", 180, 360), ("Right", 0, 180))
            : Angle(go.transform, "Sensor", viewer, ("Front", 300, 60), ("Rear", 120, 240), ("Middle", 0, 360));
        var mode = (CarVisualMode)go.AddComponent(lr ? typeof(LeftRightVisualMode) : generic ? typeof(GenericAreaVisualMode) : typeof(FrontMiddleRearVisualMode));
        var animator = go.AddComponent<Animator>();
        var value = go.AddComponent<AnimationValue>();
        value._animator = animator;
        value._valueName = "Blend";
        // Keys follow the mode name, such as "Info_Charging_Title"; one info set is shared by
        // every state and by the common list.
        var info = new CarVisualMode.StateInfo { TitleKey = "Info_" + name + "_Title", DescriptionKey = "Info_" + name + "_Body" };
        // Entering or leaving the mode sets the animator's Show bool to true or false.
        VisualModeTransition Show(bool on) => new VisualModeTransition { Type = VisualModeTransition.TransitionType.Animator, TargetAnimator = animator, AnimatorParamenter = "Show", BoolState = on };
        var defs = states.Select(s =>
        {
            GameObject part = Go(s + "Part", go.transform, false);
            // On enter the state's part is switched on after 0.2 s; on exit it goes off with no
            // delay.
            VisualModeTransition Obj(bool on) => new VisualModeTransition { TargetGameObject = part, BoolState = on, Delay = on ? 0.2f : 0f };
            // The Blend value goes to 1 when the state is entered and back to 0 when it is left.
            VisualModeTransition Blend(float v) => new VisualModeTransition { Type = VisualModeTransition.TransitionType.AnimationValue, TargetAnimationValue = value, FloatValue = v };
            return new CarVisualMode.StateDefinition { Name = s, EnterTime = 0.3f, ExitTime = 0.3f, EnterTransitions = { Obj(true), Blend(1) }, ExitTransitions = { Obj(false), Blend(0) }, InfoSets = { info } };
        }).ToList();
        return W(mode, "_locationSensor", sensor, "_states", defs, "_enterMode", new List<VisualModeTransition> { Show(true) },
            "_exitMode", new List<VisualModeTransition> { Show(false) }, "_activateGameObject", Go("Shown", go.transform, false),
            "_commonInfoSets", new List<CarVisualMode.StateInfo> { info });
    }

    /// <summary>
    /// Each tuple is an area's name, minimum angle and maximum angle, in that order.
    /// </summary>
    static TargetLocationAngleSensor Angle(Transform parent, string name, Transform target, params (string, float, float)[] areas) =>
        W(Add<TargetLocationAngleSensor>(name, parent), "_target", target, "_areas",
            areas.Select(a => new AngleAreaDefinition { Name = a.Item1, MinAngle = a.Item2, MaxAngle = a.Item3, GizmoColor = Color.green }).ToArray());

    // Helpers ---------------------------------------------------------------------------------------------------

    static T W<T>(T target, params object[] fieldsAndValues)
    {
        // Arguments come as name, value pairs applied in order, and the target is returned so a
        // call can be chained or nested.
        for (int i = 0; i < fieldsAndValues.Length; i += 2) Engine.Set(target, (string)fieldsAndValues[i], fieldsAndValues[i + 1]);
        return target;
    }

    static GameObject Go(string name, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        // Parenting without keeping the world position makes the local position start at zero
        // under the parent.
        if (parent) go.transform.SetParent(parent, false);
        go.SetActive(active);
        return go;
    }

    static T Add<T>(string name, Transform parent = null) where T : Component => Go(name, parent).AddComponent<T>();
    /// <summary>
    /// Every material uses the Standard shader and differs only in its name.
    /// </summary>
    static Material Mat(string name) => new Material(Shader.Find("Standard")) { name = name };

    static MeshRenderer Part(string name, Transform parent)
    {
        var r = Add<MeshRenderer>(name, parent);
        r.sharedMaterial = Mat(name);
        return r;
    }

    static PostProcessingBehaviour Post(GameObject go)
    {
        var p = go.AddComponent<PostProcessingBehaviour>();
        // Each behaviour gets a fresh, empty profile.
        p.profile = ScriptableObject.CreateInstance<PostProcessingProfile>();
        return p;
    }

    static Transform NewCanvas()
    {
        // Clearing the slots makes each new canvas lay out its Boxes from slot 0.
        s_slots.Clear();
        GameObject go = new GameObject("Canvas", typeof(RectTransform));
        go.AddComponent<Canvas>();
        // The reference resolution equals the simulated screen, so layout pixels match screen
        // pixels.
        go.AddComponent<CanvasScaler>().referenceResolution = new Vector2(1080, 2400);
        return go.transform;
    }

    // A UI rectangle centred on (x, y) pixels from its parent's bottom left.
    static RectTransform R(string name, Transform parent, float x, float y, float w, float h)
    {
        var rt = (RectTransform)new GameObject(name, typeof(RectTransform)).transform;
        rt.SetParent(parent, false);
        // Anchors at the parent's bottom left with the default centre pivot make the anchored
        // position the rectangle's centre; R(name, canvas, 540, 1200, 1080, 2400) fills the
        // canvas.
        rt.anchorMin = rt.anchorMax = Vector2.zero;
        rt.sizeDelta = new Vector2(w, h);
        rt.anchoredPosition = new Vector2(x, y);
        return rt;
    }

    /// <summary>
    /// A zero-sized rectangle at the parent's corner, used when only the component is needed.
    /// </summary>
    static T UI<T>(string name, Transform parent) where T : Component => R(name, parent, 0, 0, 0, 0).gameObject.AddComponent<T>();

    // Only clickable controls take raycasts, so taps on the AR view are not over UI.
    static T G<T>(string name, Transform parent, float x, float y, float w = 320, float h = 120, bool raycast = false) where T : Graphic
    {
        T g = R(name, parent, x, y, w, h).gameObject.AddComponent<T>();
        g.raycastTarget = raycast;
        return g;
    }

    static T Scr<T>(Transform canvas, string name) where T : BaseUIScreen
    {
        RectTransform rt = R(name, canvas, 0, 0, 0, 0);
        // Anchors from 0 to 1 with zero size and position stretch the screen over the whole
        // canvas.
        rt.anchorMax = Vector2.one;
        rt.anchoredPosition = Vector2.zero;
        return rt.gameObject.AddComponent<T>();
    }

    // A labelled button-sized image in its screen's next free slot: three a row, from the bottom (the overlay: from the top).
    static Image Box(Transform screen, string name)
    {
        // Slot i sits at x 180, 540 or 900 (i % 3); rows rise by 150 from y 150, so i = 4 is at
        // (540, 300), or fall from 2050 on the overlay.
        int i = s_slots.TryGetValue(screen, out int n) ? n : 0;
        s_slots[screen] = i + 1;
        Image img = G<Image>(name, screen, 180 + 360 * (i % 3), screen == s_top ? 2050 - 150 * (i / 3) : 150 + 150 * (i / 3), raycast: true);
        // The label is the name after the first slash, so "Main/StartButton" reads "StartButton"
        // and the host can click it by that text; a name without a slash is used whole.
        G<Text>(name + "/Label", img.transform, 160, 60).text = name.Substring(name.IndexOf('/') + 1);
        return img;
    }

    static T Ctl<T>(Transform screen, string name) where T : Selectable => Box(screen, name).gameObject.AddComponent<T>();

    static SpriteAnimator Anim(Transform parent, string name)
    {
        var a = ScriptableObject.CreateInstance<SpriteAnimation>();
        // Two blank frames at 10 fps on a loop; the same animation is listed twice.
        a.spriteFrames = new[] { new Sprite(), new Sprite() };
        a.fps = 10;
        a.loopType = SpriteAnimation.LoopType.Loop;
        return W(G<Image>(name, parent, 540, 1000, 200, 200).gameObject.AddComponent<SpriteAnimator>(), "_animations", new List<SpriteAnimation> { a, a });
    }

    static CanvasGroup Group(Transform parent, string name, float y) => G<Text>(name, parent, 540, y, 900).gameObject.AddComponent<CanvasGroup>();

    static PressButtonUI Press(Transform screen, string name)
    {
        Image img = Box(screen, name);
        // Each tint target is white by default and grey while pressed; both the label and the
        // button image are tinted.
        PressButtonUI.TintTarget Tint(MaskableGraphic g) => new PressButtonUI.TintTarget { defaultColor = Color.white, pressColor = Color.gray, target = g };
        return W(img.gameObject.AddComponent<PressButtonUI>(), "_labelTint", Tint(img.GetComponentInChildren<Text>()), "_buttonTint", Tint(img));
    }

    static DriveDirectionToggleUI.ElementConfig Direction(Transform toggle, string name, float x) => new DriveDirectionToggleUI.ElementConfig
    {
        background = G<Image>(name, toggle, x, 60, 140, 100), backgroundOnAlphaValue = 1f, backgroundOffAlphaValue = 0.3f,
        childOn = Go(name + "On", toggle), childOff = Go(name + "Off", toggle)
    };
}
