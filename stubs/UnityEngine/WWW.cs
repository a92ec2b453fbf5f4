// Stand-in for the Unity engine (UnityEngine): WWW downloads and uploads with its version cache, AssetBundle, Caching and the Android bridge.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction, IDisposable
    {
        static readonly HttpClient s_http = new HttpClient();
        volatile bool _done;
        volatile float _progress;
        byte[] _bytes;
        string _error;
        AssetBundle _bundle;

        public string url { get; }
        public bool isDone { get { return _done; } }
        public float progress { get { return _progress; } }
        public string error { get { return _done ? _error : null; } }
        public byte[] bytes { get { return _done && _bytes != null ? _bytes : new byte[0]; } }
        public string text { get { return Encoding.UTF8.GetString(bytes).TrimStart('\uFEFF'); } }
        public override bool keepWaiting { get { return !_done; } }

        public AssetBundle assetBundle
        {
            get
            {
                // Unity builds the bundle from the downloaded data; this stub only makes an empty
                // AssetBundle named after the URL's file part once the download has ended without
                // an error.
                if (_bundle == null && _done && _error == null) _bundle = new AssetBundle { name = Path.GetFileName(url.Split('?')[0]) };
                return _bundle;
            }
        }

        public WWW(string url) : this(url, null, null, null) { }
        public WWW(string url, byte[] postData, Dictionary<string, string> headers) : this(url, postData, headers, null) { }

        WWW(string url, byte[] postData, Dictionary<string, string> headers, string cacheFile)
        {
            this.url = url;
            Task.Run(() => Load(postData, headers, cacheFile));
        }

        public static WWW LoadFromCacheOrDownload(string url, int version)
        {
            string file = Path.Combine(Application.persistentDataPath, "Cache", Uri.EscapeDataString(url) + "." + version);
            return new WWW(url, null, null, file);
        }

        async Task Load(byte[] postData, Dictionary<string, string> headers, string cacheFile)
        {
            try
            {
                if (cacheFile != null && File.Exists(cacheFile)) _bytes = File.ReadAllBytes(cacheFile);
                else if (!url.Contains("://") || url.StartsWith("file://")) _bytes = File.ReadAllBytes(url.Contains("://") ? new Uri(url).LocalPath : url);
                else
                {
                    HttpRequestMessage request = new HttpRequestMessage(postData == null ? HttpMethod.Get : HttpMethod.Post, url);
                    if (postData != null) request.Content = new ByteArrayContent(postData);
                    if (headers != null)
                        foreach (KeyValuePair<string, string> h in headers)
                            if (!request.Headers.TryAddWithoutValidation(h.Key, h.Value)) request.Content?.Headers.TryAddWithoutValidation(h.Key, h.Value);
                    using HttpResponseMessage response = await s_http.SendAsync(request, HttpCompletionOption.ResponseHeadersRead);
                    if (!response.IsSuccessStatusCode)
                        _error = (int)response.StatusCode + " " + response.ReasonPhrase;
                    else
                    {
                        long total = response.Content.Headers.ContentLength ?? 0;
                        using Stream stream = await response.Content.ReadAsStreamAsync();
                        MemoryStream data = new MemoryStream();
                        byte[] buffer = new byte[16384];
                        for (int n; (n = await stream.ReadAsync(buffer, 0, buffer.Length)) > 0;)
                        {
                            data.Write(buffer, 0, n);
                            if (total > 0) _progress = Math.Min(0.99f, (float)data.Length / total);
                        }
                        _bytes = data.ToArray();
                        if (cacheFile != null)
                        {
                            Directory.CreateDirectory(Path.GetDirectoryName(cacheFile));
                            File.WriteAllBytes(cacheFile, _bytes);
                        }
                    }
                }
            }
            catch (Exception e)
            {
                _error = e.Message;
            }
            _progress = 1f;
            _done = true;
        }

        public void Dispose() { }
    }

    public static class Caching
    {
        public static bool ready { get { return true; } }
    }

    public class AssetBundle : Object { }

    public class AndroidJavaObject : IDisposable
    {
        readonly string _className;
        readonly object[] _args;

        public AndroidJavaObject(string className, params object[] args)
        {
            _className = className;
            _args = args;
        }

        public T GetStatic<T>(string fieldName)
        {
            // Unity reads the Java static field; here an AndroidJavaObject type gets a new object
            // named class plus field, and every other type gets default(T).
            return typeof(T) == typeof(AndroidJavaObject) ? (T)(object)new AndroidJavaObject(_className + "." + fieldName) : default(T);
        }

        public void Call(string methodName, params object[] args)
        {
            // Unity calls the Java method; this stub only logs the method name and arguments.
            Debug.Log("Android: " + methodName + string.Concat(args.Select(a => " " + a)));
        }

        public override string ToString() { return _args.Length > 0 ? string.Join(" ", _args) : _className; }
        public void Dispose() { }
    }

    public class AndroidJavaClass : AndroidJavaObject
    {
        public AndroidJavaClass(string className) : base(className) { }
    }
}
