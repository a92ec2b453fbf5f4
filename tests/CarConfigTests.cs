/*
 * Runs one full configuration cycle under a German culture. The served carconfig.json is rewritten
 * to scale 0.5, and a car with four wheels and a panel of tire input fields is built. After the
 * download, the pose, wheel offsets and camber angles must match the file. Editing the camber
 * field must turn a wheel, and an upload followed by a fresh download must return the new values
 * as dot-formatted strings.
 */
using System.IO;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class CarConfigTests : World
{
    [Fact]
    public void J21_downloaded_config_sets_pose_and_tires_the_panel_moves_wheels_and_uploads_round_trip()
    {
        // A phone with a comma for decimals still reads and writes the dot-formatted configuration.
        System.Globalization.CultureInfo.CurrentCulture = new System.Globalization.CultureInfo("de-DE");
        string config = Path.Combine(Server.Content, "carconfig.json"), original = File.ReadAllText(config);
        // Halving Scale in the served file is what the later localScale assert of 0.5 checks; the
        // untouched text is kept so it can be written back.
        File.WriteAllText(config, original.Replace("\"Scale\": \"1\"", "\"Scale\": \"0.5\""));
        JsonIO io = null;
        CarPoseSetup car = null;
        TireConfigurator tires = null;
        Transform[] w = new Transform[4];
        InputField camber = null;
        int fired = 0;
        Engine.Build(() =>
        {
            io = Add<JsonIO>("Config");
            car = Add<CarPoseSetup>("Car");
            car.transform.position = new Vector3(0, 2, 0);
            car.transform.localScale = Vector3.one * 2;
            car.m_configIO = io;
            Transform axle = new GameObject("Wheels").transform;
            axle.SetParent(car.transform, false);
            for (int i = 0; i < 4; i++)
            {
                w[i] = new GameObject("Wheel" + i).transform;
                w[i].SetParent(axle, false);
                // Even indices sit at local x 0.5 and odd ones at -0.5, and the first two are the
                // front wheels at z 0.7.
                w[i].localPosition = new Vector3(i % 2 == 0 ? 0.5f : -0.5f, 0.2f, i < 2 ? 0.7f : -0.7f);
                new GameObject("Rim").transform.SetParent(w[i], false);
            }
            // The front-left rim starts tilted 30 degrees, which the Tire_FL field must already
            // show before any download arrives.
            w[0].GetChild(0).localRotation = Quaternion.Euler(30, 0, 0);
            tires = Add<TireConfigurator>("Tires");
            tires.m_configIO = io;
            tires.m_fullTireTransforms_FL = w[0];
            tires.m_fullTireTransforms_FR = w[1];
            tires.m_fullTireTransforms_RL = w[2];
            tires.m_fullTireTransforms_RR = w[3];
            tires.m_tireTransforms_FL = w[0].GetChild(0);
            tires.m_tireTransforms_FR = w[1].GetChild(0);
            tires.m_tireTransforms_RL = w[2].GetChild(0);
            tires.m_tireTransforms_RR = w[3].GetChild(0);
            Engine.Set(car, "m_tireConfigurator", tires);
            tires.m_tireSetupPanel = new GameObject("Panel");
            foreach (string f in new[] { "TireHeight", "CamberFront", "CamberRear", "TireDistanceFront", "TireDistanceRear", "Tire_FL", "Tire_FR", "Tire_RL", "Tire_RR" })
            {
                InputField field = Add<InputField>(f, tires.m_tireSetupPanel.transform);
                // Every field change is counted, so the zero checked after the first frame shows
                // the panel was filled without raising value-changed events.
                field.onValueChanged.AddListener(v => fired++);
                if (f == "CamberFront") camber = field;
            }
            camber.onValueChanged.AddListener(tires.SetCamberFront);
        });
        Engine.Frame();
        Assert.Equal("0.0", tires.m_tireSetupPanel.transform.Find("TireHeight").GetComponent<InputField>().text);
        Assert.Equal(30f, float.Parse(tires.m_tireSetupPanel.transform.Find("Tire_FL").GetComponent<InputField>().text), 3);
        Assert.Equal(0, fired);
        Until(io.HasFinishedDownloading);
        Engine.Frames(2);
        Assert.Equal(Vector3.zero, car.transform.position);
        Assert.Equal(Vector3.one * 0.5f, car.transform.localScale);
        // The expected 0.27 matches a local 0.5 at car scale 0.5, which gives 0.25, plus the front
        // distance of 0.02 that the final assert reads back.
        Assert.Equal(0.27f, w[0].position.x, 4);
        Assert.Equal(-0.27f, w[1].position.x, 4);
        // Euler angles come back wrapped into 0 to 360, so 359 is a front-left camber of -1
        // degree; the rear-right wheel stands at 1.5.
        Assert.Equal(359f, w[0].eulerAngles.z, 3);
        Assert.Equal(1.5f, w[3].eulerAngles.z, 3);

        // Assigning text raises onValueChanged, which calls SetCamberFront, so the wheel is
        // expected at 2 degrees at once, with no frame in between.
        camber.text = "2";
        Assert.Equal(2f, w[0].eulerAngles.z, 3);
        car.transform.localScale = Vector3.one * 2.5f;
        car.CollectParametersAndUploadConfig();
        Until(() => Engine.Logged("Car configuration uploaded."));
        // Clearing the held parameters makes the following asserts read only what the new download
        // returned.
        io._currentACP = null;
        io.DownloadJSON();
        Until(io.HasFinishedDownloading);
        File.WriteAllText(config, original);
        // Under de-DE the uploaded numbers must still come back with a dot, as 2.5 and 0.02, not
        // with a comma.
        Assert.Equal("2.5", io._currentACP.Scale);
        Assert.Equal("2", io._currentACP.Tire.Camber.Front);
        Assert.Equal("0.02", io._currentACP.Tire.Distance.Front);
    }
}
