/*
 * Launches the app from the Launcher scene against a local content server and checks download,
 * caching and alert paths before the Main scene loads. Launch sets the simulated device (memory,
 * battery, language, network) before it registers scenes and loads, so each test picks its case
 * through its arguments. Data maps a file name into persistent data, where the launcher caches
 * content. Tests that take a server file away rename it with .off and rename it back in finally,
 * so later tests see the full server.
 */
using System;
using System.IO;
using I2.Loc;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

// The launcher scene as the host builds it, downloading from the content server replacement.
public class FlowLaunchTests : World
{
    static string Data(string file) => Path.Combine(Application.persistentDataPath, file);
    static bool InMain() => SceneManager.GetActiveScene().name == "Main";

    static void Launch(NetworkReachability network = NetworkReachability.ReachableViaLocalAreaNetwork, int memory = 4096)
    {
        // Memory defaults to 4096, well above the 300 MB limit the memory test goes below.
        Engine.SetDevice(memory, 0.8f, BatteryStatus.Discharging, SystemLanguage.English, network);
        Scenes.Register();
        Engine.LoadSceneNow("Launcher");
    }

    [Fact]
    public void J01_launch_downloads_content_shows_progress_and_loads_main()
    {
        Launch();
        Material logo = Engine.FindAny("Splash/Logo").GetComponent<Image>().material;
        float blend = 0;
        // While still on the launcher the logo's _BlendValue is sampled every step and the maximum
        // kept; a value between 0.1 and 0.99 shows the progress blend moved partway instead of
        // jumping to the end.
        Until(() =>
        {
            if (!InMain()) blend = Math.Max(blend, logo.GetFloat("_BlendValue"));
            return InMain();
        });
        Assert.InRange(blend, 0.1f, 0.99f);
        Assert.True(Engine.Logged("FIREBASE ANALYTICS COLLECTION ENABLED: True"));
        // A successful download stores content version 1 and writes a .meta file beside each
        // localization holding that version.
        Assert.Equal("1", PlayerPrefs.GetString("CachedContentVersion"));
        Assert.True(File.Exists(Data("initialResponse.json")) && File.Exists(Data("de.json")));
        Assert.Equal("1", File.ReadAllText(Data("de.json.meta")));
    }

    [Fact]
    public void Asset_download_failure_shows_download_text_and_still_loads_main()
    {
        string bundle = Path.Combine(Server.Content, "Android", "main.bundle");
        // Without the asset bundle the loading text keeps a progress reading of the form two
        // decimals of 120 MB, Main still loads and no content version is cached.
        File.Move(bundle, bundle + ".off");
        try
        {
            Launch();
            Text text = Engine.FindAny("Splash/LoadingText").GetComponent<Text>();
            Until(InMain);
            Assert.Matches(@"^\d+\.\d\d of 120 MB$", text.text);
            Assert.False(PlayerPrefs.HasKey("CachedContentVersion"));
        }
        finally { File.Move(bundle + ".off", bundle); }
    }

    [Fact]
    public void Offline_content_falls_back_to_cache_then_bundled_file()
    {
        string pro = Path.Combine(Server.Content, "pro.json");
        File.Move(pro, pro + ".off");
        try
        {
            // First run: the server file is missing, version 1 is cached and the cached response
            // has analytics off, so the launcher uses the cache and shows no dialog.
            PlayerPrefs.SetString("CachedContentVersion", "1");
            File.WriteAllText(Data("initialResponse.json"), File.ReadAllText(pro + ".off").Replace("\"AnalyticsCollectionEnabled\": true", "\"AnalyticsCollectionEnabled\": false"));
            Launch();
            Until(InMain);
            Assert.False(Analytics.CollectionEnabled);
            Assert.Empty(NativeUI.Dialogs);

            // Second run after Engine.Reset: collection ends up enabled and initialResponse.json
            // is written to persistent data again.
            Engine.Reset();
            PlayerPrefs.SetString("CachedContentVersion", "1");
            Launch();
            Until(InMain);
            Assert.True(Analytics.CollectionEnabled);
            Assert.True(File.Exists(Data("initialResponse.json")));
        }
        finally { File.Move(pro + ".off", pro); }
    }

    [Fact]
    public void Localizations_from_cache_when_version_unchanged_else_downloaded()
    {
        // The German cache carries meta version 1 and is kept; the English cache carries 0, so it
        // is downloaded again and its meta becomes 1.
        File.WriteAllText(Data("de.json"), "{\"Cancel\": \"Stornieren\"}");
        File.WriteAllText(Data("de.json.meta"), "1");
        File.WriteAllText(Data("en.json"), "{\"Cancel\": \"Old\"}");
        File.WriteAllText(Data("en.json.meta"), "0");
        Launch();
        Until(InMain);
        Assert.Equal("Stornieren", LocalizationManager.GetTranslation("Cancel", overrideLanguage: "German"));
        Assert.Equal("Cancel", LocalizationManager.GetTranslation("Cancel", overrideLanguage: "English"));
        Assert.Equal("1", File.ReadAllText(Data("en.json.meta")));
    }

    [Fact]
    public void Memory_alert_under_300MB_stops_loading_and_settings_opens_storage()
    {
        // 256 MB is under the 300 MB limit: an alert with Cancel and Settings stops loading before
        // any content is written, and Settings opens the storage settings.
        Launch(memory: 256);
        Engine.Wait(1f);
        Assert.Equal("Cancel|Settings", string.Join("|", NativeUI.Dialogs[0].Buttons));
        Assert.True(NativeUI.Press("Settings"));
        Assert.True(Engine.Logged("android.settings.INTERNAL_STORAGE_SETTINGS"));
        Engine.Wait(1f);
        Assert.False(InMain());
        Assert.False(File.Exists(Data("initialResponse.json")));
    }

    [Fact]
    public void No_internet_alert_waits_for_connection()
    {
        // With no network the alert quotes the download size; after Settings the launcher keeps
        // waiting, and restoring the network alone lets it reach Main.
        Launch(NetworkReachability.NotReachable);
        Until(() => NativeUI.Dialogs.Count > 0);
        Assert.Contains("120.7 MB", NativeUI.Dialogs[0].Message);
        Assert.True(NativeUI.Press("Settings"));
        Assert.True(Engine.Logged("android.settings.WIFI_SETTINGS"));
        Engine.Wait(0.5f);
        Assert.False(InMain());
        Engine.SetDevice(4096, 0.8f, BatteryStatus.Discharging, SystemLanguage.English, NetworkReachability.ReachableViaLocalAreaNetwork);
        Until(InMain);
    }

    [Fact]
    public void Mobile_network_asks_consent_unless_cache_is_up_to_date()
    {
        // Passed to Reset for the second run, which then finds the content the first run cached
        // and shows neither a dialog nor the loading text.
        string data = Application.persistentDataPath;
        Launch(NetworkReachability.ReachableViaCarrierDataNetwork);
        Until(() => NativeUI.Dialogs.Count > 0);
        Assert.Equal("Download content", NativeUI.Dialogs[0].Title);
        // Nothing is downloaded while the consent dialog is open; Cancel brings back exactly one
        // copy of the same dialog and only OK continues.
        Engine.Wait(0.5f);
        Assert.False(File.Exists(Data("en.json")));
        NativeUI.Press("Cancel");
        Engine.Wait(0.5f);
        Assert.Equal("Download content", Assert.Single(NativeUI.Dialogs).Title);
        NativeUI.Press("OK");
        Until(InMain);

        Engine.Reset(data);
        Localization.Reset();
        Launch(NetworkReachability.ReachableViaCarrierDataNetwork);
        Text text = Engine.FindAny("Splash/LoadingText").GetComponent<Text>();
        bool textShown = false;
        // The text may already be destroyed once Main loads, so Unity's object bool check guards
        // the read.
        Until(() => { textShown |= text && text.isActiveAndEnabled; return InMain(); });
        Assert.False(textShown);
        Assert.Empty(NativeUI.Dialogs);
    }
}
