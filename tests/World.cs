/*
 * Gives every test class a fresh world. The constructor resets the Engine and the device, UI,
 * analytics and localization services and fixes the culture. The static constructor starts the
 * content server once per process. Tests run one at a time because they all share this static
 * state. Server copies the content into a temporary folder, starts the server on a free loopback
 * port and points http_proxy at it; it removes both when the process exits.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using StandIn;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Every test starts from a fresh engine and fresh device stand-ins.
public abstract class World
{
    // The proxy is read once by the first web request, so the server is up before any test runs.
    static World() { Server.Start(); }

    protected World()
    {
        Engine.Reset();
        ARDevice.Reset();
        NativeUI.Reset();
        Analytics.Reset();
        Localization.Reset();
        // The invariant culture keeps number formatting the same on every machine.
        System.Globalization.CultureInfo.CurrentCulture = System.Globalization.CultureInfo.InvariantCulture;
    }

    /// <summary>
    /// Parenting with worldPositionStays false keeps the new object's default local pose under the
    /// parent.
    /// </summary>
    protected static T Add<T>(string name, Transform parent = null) where T : Component
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.SetParent(parent, false);
        return go.AddComponent<T>();
    }

    /// <summary>
    /// Runs frames with a 2 ms sleep until done is true, allowing three times the given seconds of
    /// real time, then fails if it never became true.
    /// </summary>
    protected static void Until(Func<bool> done, float seconds = 10f)
    {
        Stopwatch watch = Stopwatch.StartNew();
        while (!done() && watch.Elapsed.TotalSeconds < seconds * 3)
        {
            Engine.Frame();
            System.Threading.Thread.Sleep(2);
        }
        Assert.True(done(), "condition not reached in time");
    }
}

// The content server replacement, started once on a copy of its content, reached through http_proxy as the app is.
public static class Server
{
    static string s_content;
    public static string Content { get { Start(); return s_content; } }

    public static void Start()
    {
        // A non-null content path marks the server as started, so later calls, including each
        // Content read, return at once.
        if (s_content != null) return;
        string repo = Repo();
        s_content = Path.Combine(Path.GetTempPath(), "content-" + Guid.NewGuid().ToString("N"));
        CopyTree(Path.Combine(repo, "stubs/ContentServer/content"), s_content);
        // Binding port 0 lets the system pick a free port, which is released straight away so the
        // server can take it.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        string dll = Path.Combine(repo, "stubs/ContentServer/bin/Debug/net10.0/ContentServer.dll");
        Process server = Process.Start(new ProcessStartInfo("dotnet", $"exec \"{dll}\" {port} \"{s_content}\"") { RedirectStandardOutput = true });
        AppDomain.CurrentDomain.ProcessExit += (s, e) =>
        {
            server.Kill();
            Directory.Delete(s_content, true);
        };
        // Blocks until the server writes its first line, then drains the rest in the background so
        // a full output pipe cannot stall the server.
        server.StandardOutput.ReadLine();
        _ = server.StandardOutput.ReadToEndAsync();
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + port);
    }

    static void CopyTree(string from, string to)
    {
        // Target paths are built by replacing the source path with the target, which relies on the
        // source path appearing only as each path's prefix.
        foreach (string dir in Directory.GetDirectories(from, "*", SearchOption.AllDirectories)) Directory.CreateDirectory(dir.Replace(from, to));
        Directory.CreateDirectory(to);
        foreach (string file in Directory.GetFiles(from, "*", SearchOption.AllDirectories)) File.Copy(file, file.Replace(from, to));
    }

    /// <summary>
    /// CallerFilePath supplies this source file's path at build time, so the repository root is the
    /// folder above tests.
    /// </summary>
    static string Repo([CallerFilePath] string path = "") { return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(path), "..")); }
}
