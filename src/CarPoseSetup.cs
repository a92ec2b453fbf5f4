/*
 * Places this object from a downloaded configuration and writes its pose back. With auto-apply on,
 * Start launches a coroutine that waits until the JsonIO reports the download finished, then reads
 * position, rotation and scale strings from its current config. CollectParametersAndUploadConfig
 * does the reverse: it starts a new config, fills in scale, pose and the tire values from the
 * TireConfigurator, and uploads it.
 */
using QuickType;
using System.Collections;
using System.Globalization;
using UnityEngine;

public class CarPoseSetup : MonoBehaviour
{
    public JsonIO m_configIO;
    [SerializeField] private TireConfigurator m_tireConfigurator;
    public bool m_autoApplyConfig = true;

    private void Start()
    {
        if (m_autoApplyConfig)
        {
            StartCoroutine(_GetConfigAndSetupAttributes());
        }
    }

    private IEnumerator _GetConfigAndSetupAttributes()
    {
        // Polled once per frame; if the download never finishes, the pose is never applied.
        yield return new WaitUntil(delegate ()
        {
            return m_configIO.HasFinishedDownloading();
        });

        Position p = m_configIO._currentACP.Pose.Position;
        // The stored values use a dot for decimals, whatever the device's culture.
        gameObject.transform.position = new Vector3(float.Parse(p.X, CultureInfo.InvariantCulture), float.Parse(p.Y, CultureInfo.InvariantCulture), float.Parse(p.Z, CultureInfo.InvariantCulture));

        Rotation r = m_configIO._currentACP.Pose.Rotation;
        // The four components are used as given; the quaternion is not normalised.
        gameObject.transform.rotation = new Quaternion(float.Parse(r.X, CultureInfo.InvariantCulture), float.Parse(r.Y, CultureInfo.InvariantCulture), float.Parse(r.Z, CultureInfo.InvariantCulture), float.Parse(r.W, CultureInfo.InvariantCulture));

        // Any of these strings failing to parse throws FormatException, which ends the coroutine
        // with the pose only partly applied.
        float scale = float.Parse(m_configIO._currentACP.Scale, CultureInfo.InvariantCulture);
        gameObject.transform.localScale = new Vector3(scale, scale, scale);

        Debug.Log("CarPoseSetup done.");
    }

    public void CollectParametersAndUploadConfig()
    {
        // PrepareNewConfig comes first so the setters fill a fresh config, and UploadJSON comes
        // last so it sends all of them.
        m_configIO.PrepareNewConfig();
        // Only the x scale is stored, matching the uniform scale applied on load.
        m_configIO.SetScale(this.gameObject.transform.localScale.x);
        m_configIO.SetPose(this.gameObject.transform.position, this.gameObject.transform.rotation);
        m_configIO.SetTireDistanceFront(m_tireConfigurator.DistanceFront);
        m_configIO.SetTireDistanceRear(m_tireConfigurator.DistanceRear);
        m_configIO.SetTireHeight(m_tireConfigurator.Height);
        m_configIO.SetTireCamberFront(m_tireConfigurator.CamberFront);
        m_configIO.SetTireCamberRear(m_tireConfigurator.CamberRear);
        m_configIO.SetTireFL_Rot(m_tireConfigurator.Fl_rot);
        m_configIO.SetTireFR_Rot(m_tireConfigurator.Fr_rot);
        m_configIO.SetTireRL_Rot(m_tireConfigurator.Rl_rot);
        m_configIO.SetTireRR_Rot(m_tireConfigurator.Rr_rot);
        m_configIO.UploadJSON();
    }
}
