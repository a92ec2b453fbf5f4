// Host: plays the phone and the engine. Sets the device, loads the launcher, then runs typed commands from stdin, one a line.
using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using I2.Loc;
using StandIn;
using UnityARInterface;
using UnityEngine;
using UnityEngine.UI;
using VoxelBusters.NativePlugins;

// Invariant culture on every thread keeps number formatting in the printed state line independent
// of the host machine's locale, so a scale of one half always reads "0.5" and never "0,5".
CultureInfo.DefaultThreadCurrentCulture = CultureInfo.CurrentCulture = CultureInfo.InvariantCulture;
// The data folder is HOST_DATA when that variable is set, otherwise host-data beside the binary;
// it is made absolute so the ready line shows exactly where it lives.
string data = Path.GetFullPath(Environment.GetEnvironmentVariable("HOST_DATA") ?? Path.Combine(AppContext.BaseDirectory, "host-data"));
Engine.Reset(data);
// The screen is 1080 by 2400 pixels; the rectangle is the safe area, starting 80 pixels up and
// 2240 tall.
Engine.SetScreen(1080, 2400, new Rect(0, 80, 1080, 2240));
// Device values are set before any scene loads, so the launcher's first frames already see 4096 MB
// of memory, an 80% discharging battery, English and a local network.
Engine.SetDevice(4096, 0.8f, BatteryStatus.Discharging, SystemLanguage.English, NetworkReachability.ReachableViaLocalAreaNetwork);
Engine.SetPlatform(RuntimePlatform.Android);
Engine.SetPaths(null, Path.Combine(AppContext.BaseDirectory, "StreamingAssets"));
// Scenes.Register maps the names "Launcher" and "Main" to their builders, so it has to run before
// the first load by name.
Scenes.Register();
Engine.LoadSceneNow("Launcher");
Console.WriteLine("host: ready (data in " + data + ")");

string line;
// QuitRequested is tested before reading, so once the app asks to quit no further line is
// consumed; end of input also ends the loop.
while (!Engine.QuitRequested && (line = Console.ReadLine()) != null)
{
    // Empty tokens from repeated spaces are dropped; blank lines and lines starting with # are
    // treated as comments and print nothing.
    string[] a = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (a.Length == 0 || a[0].StartsWith("#")) continue;
    // rest is everything after the command word with its inner spaces kept, so "click Start
    // Button" gives a[0] "click" and rest "Start Button".
    string rest = line.Trim().Substring(a[0].Length).Trim();
    // Every command prints exactly one line; a bad number, a missing object or any other thrown
    // exception becomes "error: message" and the loop goes on.
    try { Console.WriteLine(Run(a, rest)); }
    catch (Exception e) { Console.WriteLine("error: " + e.Message); }
}
// The app's quit runs on both paths out of the loop, an explicit quit or the end of input.
Engine.QuitApp();
Console.WriteLine("host: quit");

// Returns the answer for queries and error text for rejected commands; every other command ends
// with "ok", or "quit requested" if it led the app to ask to quit.
static string Run(string[] a, string rest)
{
    float F(int i) => float.Parse(a[i], CultureInfo.InvariantCulture);
    // P reads tokens i and i + 1 as an x, y pair; a missing token throws and is reported as an
    // error.
    Vector2 P(int i) => new Vector2(F(i), F(i + 1));
    switch (a[0])
    {
        case "wait": Frames(F(1)); break;
        // With more than two tokens, tokens 1 and 2 are screen coordinates; otherwise the rest of
        // the line names an object and the tap lands on its screen position.
        case "tap": Engine.Tap(a.Length > 2 ? P(1) : At(Find(rest))); Frames(0.1f); break;
        case "touch":
            int finger = int.Parse(a[2]);
            // "touch down|move|up finger x y": any word other than down or move lifts the finger
            // and needs no position.
            if (a[1] == "down") Engine.TouchDown(finger, P(3));
            else if (a[1] == "move") Engine.TouchMove(finger, P(3));
            else Engine.TouchUp(finger);
            Frames(0);
            break;
        case "click": Engine.Click(Find(rest)); Frames(0.1f); break;
        case "hold":
            // The name is every token between the command and the last one, which is the hold
            // time, so "hold Accelerate Button 2" holds "Accelerate Button" for 60 frames.
            GameObject held = Find(string.Join(" ", a.Skip(1).SkipLast(1)));
            Engine.PointerDown(held);
            Frames(F(a.Length - 1));
            Engine.PointerUp(held);
            Frames(0.1f);
            break;
        // Unlike the tap family, no frames are run here; the engine call itself handles the time
        // argument.
        case "drag": Engine.Drag(P(1), P(3), F(5)); break;
        case "pinch": Engine.Pinch(P(1), F(3), F(4), F(5)); break;
        case "scroll": Engine.Scroll(F(1)); break;
        case "key": Engine.Press(Enum.Parse<KeyCode>(a[1], true)); break;
        case "dialog":
            if (!NativeUI.Press(rest)) return "error: no dialog with button " + rest;
            Frames(0.1f);
            break;
        case "share":
            // "done" reports the sheet as closed; any other word reports it as failed.
            if (!NativeUI.FinishShare(a[1] == "done" ? eShareResult.CLOSED : eShareResult.FAILED)) return "error: no share sheet open";
            Frames(0.1f);
            break;
        case "plane":
            // "plane id" alone removes that plane; with numbers the form is "plane id x y z width
            // depth".
            if (a.Length == 2) { ARDevice.RemovePlane(a[1]); Frames(0); break; }
            Vector3 center = new Vector3(F(2), F(3), F(4));
            // An existing plane is updated first; only when that fails is it added, and the error
            // is returned only when both fail.
            if (!ARDevice.UpdatePlane(a[1], center, P(5), Quaternion.identity) && !ARDevice.AddPlane(a[1], center, P(5), Quaternion.identity))
                return "error: plane detection is off";
            Frames(0);
            break;
        case "light": ARDevice.SetLightEstimate(F(1), F(2)); Frames(0); break;
        case "image": Engine.SetCameraImage(new Color(F(1), F(2), F(3))); Frames(0); break;
        case "set":
            // Types into an input field (then ends the edit) or picks a dropdown option by its text.
            int space = rest.IndexOf(' ');
            // Only the first word names the object, so names with spaces cannot be set; everything
            // after it is the value.
            GameObject target = Find(rest.Substring(0, space));
            string value = rest.Substring(space + 1);
            // Invoking onEndEdit after setting the text mimics the user finishing an edit, which
            // is what the tire setup fields listen to.
            if (target.GetComponent<InputField>() is InputField field) { field.text = value; field.onEndEdit.Invoke(value); }
            else { Dropdown d = target.GetComponent<Dropdown>(); d.value = d.options.FindIndex(o => o.text == value); }
            Frames(0);
            break;
        case "device":
            // Before the first wait, this sets what the launcher sees; later it changes the device live.
            int memory = SystemInfo.systemMemorySize;
            float level = SystemInfo.batteryLevel;
            BatteryStatus battery = SystemInfo.batteryStatus;
            SystemLanguage language = Application.systemLanguage;
            NetworkReachability network = Application.internetReachability;
            // The overlay is built inactive, and Find sees only active objects, so it is looked up
            // with FindAny instead.
            if (a[1] == "relocalizing") { Engine.FindAny("RelocalizingOverlay").SetActive(a[2] == "on"); break; }
            if (a[1] == "memory") memory = int.Parse(a[2]);
            else if (a[1] == "battery") { level = F(2); battery = a.Length > 3 ? Enum.Parse<BatteryStatus>(a[3], true) : battery; }
            else if (a[1] == "network") network = a[2] == "none" ? NetworkReachability.NotReachable : a[2] == "mobile" ? NetworkReachability.ReachableViaCarrierDataNetwork : NetworkReachability.ReachableViaLocalAreaNetwork;
            else language = Enum.Parse<SystemLanguage>(a[2], true);
            Engine.SetDevice(memory, level, battery, language, network);
            break;
        // Returns the first Text found on the object or its children, such as a button's label.
        case "text": return Find(rest).GetComponentInChildren<Text>().text;
        case "state": return Status();
        case "quit": Engine.QuitApp(); break;
        default: return "error: unknown command " + a[0];
    }
    return Engine.QuitRequested ? "quit requested" : "ok";
}

// Frames at 30 per second (at least one), each followed by a short real pause so background downloads keep pace.
static void Frames(float seconds)
{
    // Rounds the time to frames at 30 per second, at least one: 0.1 s gives 3 frames, while 0 or
    // 0.01 s gives 1; the loop stops early once a quit is requested.
    for (int i = Math.Max(1, (int)Math.Round(seconds * 30)); i > 0 && !Engine.QuitRequested; i--)
    {
        Engine.Frame();
        Thread.Sleep(3);
    }
}

// An active object by name, else one whose text reads so (a button's label).
static GameObject Find(string name)
{
    // FindObjectsOfType returns only active objects, and going through Transform covers every
    // GameObject; with duplicate names the first one returned wins.
    GameObject[] all = UnityEngine.Object.FindObjectsOfType<Transform>().Select(t => t.gameObject).ToArray();
    // An exact name match is preferred over a text match across all objects.
    return all.FirstOrDefault(g => g.name == name) ?? all.FirstOrDefault(g => g.GetComponent<Text>() is Text t && t.text == name)
        ?? throw new ArgumentException("no active object " + name);
}

// A UI object's centre on the screen, or where the camera sees a world object.
static Vector2 At(GameObject go) => go.transform is RectTransform ? (Vector2)go.transform.position : (Vector2)Camera.main.WorldToScreenPoint(go.transform.position);

static string Status()
{
    // Missing controllers print "-", or 0 for the AR values; Unity's object truth test also counts
    // destroyed objects as missing.
    var ui = UIScreenController.Instance;
    var modes = CarModeController.Instance;
    var ar = UnityEngine.Object.FindObjectOfType<ARController>();
    var car = UnityEngine.Object.FindObjectOfType<CarEngine>();
    // The turn is the AR root's yaw, printed with no decimals; every open native dialog is
    // appended as dialog=[Title: button|button].
    return $"scene={UnityEngine.SceneManagement.SceneManager.GetActiveScene().name} screen={(ui ? ui.CurrentState.ToString() : "-")}"
        + $" mode={(modes ? modes.GetCurrentMode().ToString() : "-")} scale={(ar ? ar.scale : 0)} turn={(ar ? ar.rotation.eulerAngles.y : 0):0}"
        + $" language={LocalizationManager.CurrentLanguage} car={(car ? car.transform.position.ToString() : "-")} share={(NativeUI.Share != null ? "open" : "-")}"
        + string.Concat(NativeUI.Dialogs.Select(d => " dialog=[" + d.Title + ": " + string.Join("|", d.Buttons) + "]"));
}
