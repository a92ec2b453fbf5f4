/*
 * Fetches a car configuration from a fixed address on start and can post an edited one back. Edits
 * go into a separate draft that PrepareNewConfig creates and the setters fill. UploadJSON sends
 * the draft as JSON, and when the server accepts it the draft becomes _currentACP.
 * HasFinishedDownloading tells callers when _currentACP holds downloaded data.
 */
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using QuickType;
using UnityEngine;

public class JsonIO : MonoBehaviour
{
    private const string CONFIG_URL = "http://api.contentserver.example/app/ar/v2/carconfig.json";

    public ArCarParameters _currentACP;
    /// <summary>
    /// Draft filled by the setters; it is null until PrepareNewConfig has run, so every setter
    /// needs that call first.
    /// </summary>
    private ArCarParameters _newACP;
    /// <summary>
    /// Set only by a successful download; a failed download leaves it false, and nothing retries.
    /// </summary>
    private bool _hasFinishedDownloading;

    private void Start()
    {
        DownloadJSON();
    }

    public bool HasFinishedDownloading()
    {
        return _hasFinishedDownloading;
    }

    public void DownloadJSON()
    {
        // Cleared first so callers wait for the new result even when an earlier download already
        // succeeded.
        _hasFinishedDownloading = false;
        StartCoroutine(DownloadCoroutine());
    }

    private IEnumerator DownloadCoroutine()
    {
        using (WWW www = new WWW(CONFIG_URL))
        {
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                // Replaces the whole object; a reply that is not valid JSON makes the deserializer
                // throw inside the coroutine and leaves the flag false.
                _currentACP = ArCarParameters.FromJson(www.text);
                _hasFinishedDownloading = true;
            }
            else
            {
                Debug.LogWarningFormat("Car configuration not downloaded: {0}", www.error);
            }
        }
    }

    public void PrepareNewConfig()
    {
        // Starts an empty draft; any value not set stays null in the uploaded JSON.
        _newACP = new ArCarParameters();
    }

    public void SetScale(float scale)
    {
        // Invariant culture keeps a '.' decimal separator on every device locale, so 1.25f gives
        // "1.25".
        _newACP.Scale = scale.ToString(CultureInfo.InvariantCulture);
    }

    public void SetPose(Vector3 position, Quaternion rotation)
    {
        var p = _newACP.Pose.Position;
        p.X = position.x.ToString(CultureInfo.InvariantCulture);
        p.Y = position.y.ToString(CultureInfo.InvariantCulture);
        p.Z = position.z.ToString(CultureInfo.InvariantCulture);
        var r = _newACP.Pose.Rotation;
        r.X = rotation.x.ToString(CultureInfo.InvariantCulture);
        r.Y = rotation.y.ToString(CultureInfo.InvariantCulture);
        r.Z = rotation.z.ToString(CultureInfo.InvariantCulture);
        r.W = rotation.w.ToString(CultureInfo.InvariantCulture);
    }

    public void SetTireDistanceFront(string value) => _newACP.Tire.Distance.Front = value;
    public void SetTireDistanceRear(string value) => _newACP.Tire.Distance.Rear = value;
    public void SetTireHeight(string value) => _newACP.Tire.Height = value;
    public void SetTireCamberFront(string value) => _newACP.Tire.Camber.Front = value;
    public void SetTireCamberRear(string value) => _newACP.Tire.Camber.Rear = value;
    public void SetTireFL_Rot(string value) => _newACP.Tire.Rotation.Fl = value;
    public void SetTireFR_Rot(string value) => _newACP.Tire.Rotation.Fr = value;
    public void SetTireRL_Rot(string value) => _newACP.Tire.Rotation.Rl = value;
    public void SetTireRR_Rot(string value) => _newACP.Tire.Rotation.Rr = value;

    public void UploadJSON()
    {
        // The draft object itself is passed, not a copy.
        StartCoroutine(UploadCoroutine(_newACP));
    }

    private IEnumerator UploadCoroutine(ArCarParameters config)
    {
        // The body is built before the first yield, so it holds the draft as it was when
        // UploadJSON ran.
        byte[] body = Encoding.UTF8.GetBytes(config.ToJson());
        var headers = new Dictionary<string, string> { { "Content-Type", "application/json" } };

        // Passing a body makes WWW send a POST.
        using (WWW www = new WWW(CONFIG_URL, body, headers))
        {
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                // After a successful upload, _currentACP and _newACP are the same object, so
                // setter calls made before the next PrepareNewConfig also change _currentACP.
                _currentACP = config;
                Debug.Log("Car configuration uploaded.");
            }
            else
            {
                Debug.LogWarningFormat("Car configuration not uploaded: {0}", www.error);
            }
        }
    }
}
