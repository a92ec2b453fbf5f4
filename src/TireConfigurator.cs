/*
 * Adjusts a car's wheels in the scene: per-axle track offset, ride height, camber and per-wheel
 * spin angle. Start waits in a coroutine for m_configIO to finish its download, parses the stored
 * values and passes each through the same float setters that the GUI's string overloads call. Each
 * setter records its value in a field, which the invariant-culture properties read back as text,
 * and then moves the transforms. Distance and height offsets are measured from positions captured
 * on the first call, so repeated calls replace earlier offsets rather than adding to them.
 */
using System.Collections;
using System.Globalization;
using UnityEngine;
using UnityEngine.UI;

public class TireConfigurator : MonoBehaviour {
    /// <summary>
    /// Source of the stored tire values. When it is unassigned, Start only logs an error.
    /// </summary>
    public JsonIO m_configIO;

    /// <summary>
    /// Panel whose children TireHeight, CamberFront, CamberRear, TireDistanceFront,
    /// TireDistanceRear and Tire_FL/FR/RL/RR hold the input fields that UpdateValuesOnGUI fills. A
    /// missing child makes Find return null, and the GetComponent call on it throws.
    /// </summary>
    [SerializeField]
    public GameObject m_tireSetupPanel;

    /// <summary>
    /// Full tire transforms: camber rotates them and distance moves them, and height moves the
    /// front-left one's parent.
    /// </summary>
    [SerializeField]
    public Transform m_fullTireTransforms_FL;

    [SerializeField]
    public Transform m_fullTireTransforms_FR;

    [SerializeField]
    public Transform m_fullTireTransforms_RL;

    [SerializeField]
    public Transform m_fullTireTransforms_RR;

    /// <summary>
    /// Inner tire transforms spun by the rotation setters. Any of them may be null, in which case
    /// its setter only stores the value.
    /// </summary>
    [SerializeField]
    public Transform m_tireTransforms_FL;

    [SerializeField]
    public Transform m_tireTransforms_FR;

    [SerializeField]
    public Transform m_tireTransforms_RL;

    [SerializeField]
    public Transform m_tireTransforms_RR;

    /// <summary>
    /// When false, the stored config is never applied and the transforms keep their scene values.
    /// </summary>
    public bool m_autoApplyConfig = true;

    /// <summary>
    /// Last applied values, exposed as text by the properties below.
    /// </summary>
    float m_distance_front = 0.0f;
    float m_distance_rear = 0.0f;
    float m_height = 0.0f;
    float m_camber_front = 0.0f;
    float m_camber_rear = 0.0f;
    float m_fl_rot = 0.0f;
    float m_fr_rot = 0.0f;
    float m_rl_rot = 0.0f;
    float m_rr_rot = 0.0f;

    /// <summary>
    /// Flags and original world x positions for each axle, captured once on that axle's first
    /// distance call.
    /// </summary>
    bool isOriginalDistanceFrontBackedup = false;
    bool isOriginalDistanceRearBackedup = false;
    float fl_original = 0.0f;
    float fr_original = 0.0f;
    float rl_original = 0.0f;
    float rr_original = 0.0f;

    /// <summary>
    /// World y of the front-left tire's parent before any height change, with its capture flag.
    /// </summary>
    float m_height_original = 0.0f;
    bool isOriginalHeightBackedup = false;

    /// <summary>
    /// Formatted with the invariant culture, so 0.25 reads "0.25" on every device.
    /// </summary>
    public string DistanceFront
    {
        get => m_distance_front.ToString(CultureInfo.InvariantCulture);
    }

    public string DistanceRear
    {
        get => m_distance_rear.ToString(CultureInfo.InvariantCulture);
    }

    public string Height
    {
        get => m_height.ToString(CultureInfo.InvariantCulture);
    }

    public string CamberFront
    {
        get => m_camber_front.ToString(CultureInfo.InvariantCulture);
    }

    public string CamberRear
    {
        get => m_camber_rear.ToString(CultureInfo.InvariantCulture);
    }

    public string Fl_rot
    {
        get => m_fl_rot.ToString(CultureInfo.InvariantCulture);
    }

    public string Fr_rot
    {
        get => m_fr_rot.ToString(CultureInfo.InvariantCulture);
    }

    public string Rl_rot
    {
        get => m_rl_rot.ToString(CultureInfo.InvariantCulture);
    }

    public string Rr_rot
    {
        get => m_rr_rot.ToString(CultureInfo.InvariantCulture);
    }

    // Start is called before the first frame update
    void Start()
    {
        if (null == m_configIO)
        {
            Debug.LogError("You are in 'ShowCaseSetup' or No valid config object available!");
            return;
        }

        // The coroutine pauses at its first yield, so UpdateValuesOnGUI below runs before the
        // config is applied and shows the transforms' prior state.
        if (m_autoApplyConfig)
        {
            StartCoroutine(_ApplyConfigToTires());
        }

        UpdateValuesOnGUI();
    }

    /// <summary>
    /// Waits, checking once per frame, until the download reports finished, then applies all nine
    /// values, with distance and height going before camber and the per-wheel spins.
    /// </summary>
    private IEnumerator _ApplyConfigToTires()
    {
        yield return new WaitUntil(() => m_configIO.HasFinishedDownloading() == true); // JsonIO is downloading data from cloud

        // The stored values use a dot for decimals, whatever the device's culture. Null or
        // non-numeric text throws, which ends the coroutine before any setter below runs.
        m_distance_front = float.Parse(m_configIO._currentACP.Tire.Distance.Front, CultureInfo.InvariantCulture);
        m_distance_rear = float.Parse(m_configIO._currentACP.Tire.Distance.Rear, CultureInfo.InvariantCulture);
        m_height = float.Parse(m_configIO._currentACP.Tire.Height, CultureInfo.InvariantCulture);
        m_camber_front = float.Parse(m_configIO._currentACP.Tire.Camber.Front, CultureInfo.InvariantCulture);
        m_camber_rear = float.Parse(m_configIO._currentACP.Tire.Camber.Rear, CultureInfo.InvariantCulture);
        m_fl_rot = float.Parse(m_configIO._currentACP.Tire.Rotation.Fl, CultureInfo.InvariantCulture);
        m_fr_rot = float.Parse(m_configIO._currentACP.Tire.Rotation.Fr, CultureInfo.InvariantCulture);
        m_rl_rot = float.Parse(m_configIO._currentACP.Tire.Rotation.Rl, CultureInfo.InvariantCulture);
        m_rr_rot = float.Parse(m_configIO._currentACP.Tire.Rotation.Rr, CultureInfo.InvariantCulture);

        // Each setter stores the value it was passed back into its own field, then moves its
        // transforms.
        SetDistanceFront(m_distance_front);
        SetDistanceRear(m_distance_rear);
        SetHeight(m_height);

        SetCamberFront(m_camber_front);
        SetCamberRear(m_camber_rear);

        SetRotationFL(m_fl_rot);
        SetRotationRL(m_rl_rot);
        SetRotationFR(m_fr_rot);
        SetRotationRR(m_rr_rot);
    }

    /// <summary>
    /// Writes text into the panel's fields and does nothing when there is no panel. Height and both
    /// distances always show "0.0" rather than the stored offsets, and the four rotation fields are
    /// filled only when all four inner transforms are assigned.
    /// </summary>
    public void UpdateValuesOnGUI()
    {
        if (null != m_tireSetupPanel)
        {
            var value = "0.0";


            // - Height
            InputField tireHeightField = m_tireSetupPanel.transform.Find("TireHeight").GetComponent<InputField>();
            tireHeightField.SetValue(value);

            // - Camber
            InputField camberFrontField = m_tireSetupPanel.transform.Find("CamberFront").GetComponent<InputField>();
            // eulerAngles.z lies in the range 0 to 360, so a camber of -2 shows as 358, and both
            // fields read the left-side tires. ToString here uses the current culture.
            camberFrontField.SetValue(m_fullTireTransforms_FL.rotation.eulerAngles.z.ToString());
            InputField camberRearField = m_tireSetupPanel.transform.Find("CamberRear").GetComponent<InputField>();
            camberRearField.SetValue(m_fullTireTransforms_RL.rotation.eulerAngles.z.ToString());

            // - Distance
            InputField tireDistanceFrontField = m_tireSetupPanel.transform.Find("TireDistanceFront").GetComponent<InputField>();
            tireDistanceFrontField.SetValue(value);
            InputField tireDistanceRearField = m_tireSetupPanel.transform.Find("TireDistanceRear").GetComponent<InputField>();
            tireDistanceRearField.SetValue(value);

            // - Rotation
            if (null != m_tireTransforms_RR && null != m_tireTransforms_RL && null != m_tireTransforms_FR && null != m_tireTransforms_FL)
            {
                InputField tireRotationRRField = m_tireSetupPanel.transform.Find("Tire_RR").GetComponent<InputField>();
                // The x angle is what SetRotationRR takes back.
                tireRotationRRField.SetValue(m_tireTransforms_RR.rotation.eulerAngles.x.ToString());

                InputField tireRotationRLField = m_tireSetupPanel.transform.Find("Tire_RL").GetComponent<InputField>();
                tireRotationRLField.SetValue(m_tireTransforms_RL.rotation.eulerAngles.x.ToString());

                InputField tireRotationFRField = m_tireSetupPanel.transform.Find("Tire_FR").GetComponent<InputField>();
                tireRotationFRField.SetValue(m_tireTransforms_FR.rotation.eulerAngles.x.ToString());

                InputField tireRotationFLField = m_tireSetupPanel.transform.Find("Tire_FL").GetComponent<InputField>();
                tireRotationFLField.SetValue(m_tireTransforms_FL.rotation.eulerAngles.x.ToString());
            }
        }
    }

    //----------------------------------
    // GUI Events - Camber / Alignment
    //----------------------------------

    public void SetCamberFront(string value)
    {
        // Parses with the current culture, and text that is not a number throws FormatException
        // before anything changes.
        SetCamberFront(float.Parse(value));
    }

    private void SetCamberFront(float value)
    {
        m_camber_front = value;
        // The left tire takes +value and the right takes -value on z, mirroring the tilt, while x
        // and y are read back from the current rotation. Example: 3 gives FL a z of 3 and FR a z
        // of -3.
        m_fullTireTransforms_FL.rotation = Quaternion.Euler(m_fullTireTransforms_FL.rotation.eulerAngles.x, m_fullTireTransforms_FL.rotation.eulerAngles.y, value);
        m_fullTireTransforms_FR.rotation = Quaternion.Euler(m_fullTireTransforms_FR.rotation.eulerAngles.x, m_fullTireTransforms_FR.rotation.eulerAngles.y, -value);
    }

    public void SetCamberRear(string value)
    {
        SetCamberRear(float.Parse(value));
    }

    private void SetCamberRear(float value)
    {
        m_camber_rear = value;
        // Same mirroring as on the front axle, applied to the rear pair.
        m_fullTireTransforms_RL.rotation = Quaternion.Euler(m_fullTireTransforms_RL.rotation.eulerAngles.x, m_fullTireTransforms_RL.rotation.eulerAngles.y, value);
        m_fullTireTransforms_RR.rotation = Quaternion.Euler(m_fullTireTransforms_RR.rotation.eulerAngles.x, m_fullTireTransforms_RR.rotation.eulerAngles.y, -value);
    }

    //----------------------------------
    // GUI Events - Tire size/ rims /
    //----------------------------------

    private void SetHeight(float value)
    {
        m_height = value;

        // The first call records the base height, and later calls offset from it. Example: with a
        // base of 0.40, SetHeight(0.05) puts the parent at 0.45, and a following SetHeight(0.02)
        // puts it at 0.42, not 0.47.
        if (false == isOriginalHeightBackedup)
        {
            m_height_original = m_fullTireTransforms_FL.parent.position.y;
            isOriginalHeightBackedup = true;
        }

        var newHeight = m_height_original + m_height;
        var pos = m_fullTireTransforms_FL.parent.position;

        // Only y changes, while x and z keep their current values.
        m_fullTireTransforms_FL.parent.position = new Vector3(pos.x, newHeight, pos.z);
    }

    /// <summary>
    /// Public entry for the height field, parsed the same way as the other string setters.
    /// </summary>
    public void SetHeight(string value)
    {
        SetHeight(float.Parse(value));
    }

    //----------------------------------
    // GUI Events - Tire size/ distance /
    //----------------------------------

    public void SetDistanceFront(string value)
    {
        SetDistanceFront(float.Parse(value));
    }

    private void SetDistanceFront(float value)
    {
        m_distance_front = value;

        // The originals are captured on first use only, so every later value is an absolute offset
        // from these x positions.
        if (false == isOriginalDistanceFrontBackedup)
        {
            fl_original = m_fullTireTransforms_FL.position.x;
            fr_original = m_fullTireTransforms_FR.position.x;
            isOriginalDistanceFrontBackedup = true;
        }

        var p = m_fullTireTransforms_FL.position;
        var pR = m_fullTireTransforms_FR.position;

        // The left tire moves by +value and the right by -value. Example: originals of -0.8 and
        // 0.8 with a value of 0.1 give -0.7 and 0.7, and a value of 0 restores the originals.
        m_fullTireTransforms_FL.position = new Vector3(fl_original + m_distance_front, p.y, p.z);
        m_fullTireTransforms_FR.position = new Vector3(fr_original - m_distance_front, pR.y, pR.z);
    }

    public void SetDistanceRear(string value)
    {
        SetDistanceRear(float.Parse(value));
    }

    private void SetDistanceRear(float value)
    {
        m_distance_rear = value;

        if (false == isOriginalDistanceRearBackedup)
        {
            rl_original = m_fullTireTransforms_RL.position.x;
            rr_original = m_fullTireTransforms_RR.position.x;
            isOriginalDistanceRearBackedup = true;
        }

        var p = m_fullTireTransforms_RL.position;
        var pR = m_fullTireTransforms_RR.position;

        // Same rule as on the front axle: RL moves by +value and RR by -value from the captured x
        // positions.
        m_fullTireTransforms_RL.position = new Vector3(rl_original + m_distance_rear, p.y, p.z);
        m_fullTireTransforms_RR.position = new Vector3(rr_original - m_distance_rear, pR.y, pR.z);
    }

    //----------------------------------
    // GUI Events - Rotation of Tire
    //----------------------------------

    public void SetRotationFL(string value)
    {
        SetRotationFL(float.Parse(value));
    }

    private void SetRotationFL(float value)
    {
        m_fl_rot = value;

        // The value is stored even when the transform is missing, so the Fl_rot text still reports
        // it.
        if (null != m_tireTransforms_FL)
        {
            // Sets the world x angle and keeps the current y and z, so the angle is absolute
            // rather than added to the previous spin.
            m_tireTransforms_FL.rotation = Quaternion.Euler(m_fl_rot, m_tireTransforms_FL.eulerAngles.y, m_tireTransforms_FL.eulerAngles.z);
        }
    }

    public void SetRotationRL(string value)
    {
        SetRotationRL(float.Parse(value));
    }

    private void SetRotationRL(float value)
    {
        m_rl_rot = value;

        if (null != m_tireTransforms_RL)
        {
            // Same absolute x-angle rule as for the front-left wheel.
            m_tireTransforms_RL.rotation = Quaternion.Euler(m_rl_rot, m_tireTransforms_RL.eulerAngles.y, m_tireTransforms_RL.eulerAngles.z);
        }
    }


    public void SetRotationFR(string value)
    {
        SetRotationFR(float.Parse(value));
    }

    private void SetRotationFR(float value)
    {
        m_fr_rot = value;

        if (null != m_tireTransforms_FR)
        {
            // Same absolute x-angle rule as for the front-left wheel.
            m_tireTransforms_FR.rotation = Quaternion.Euler(m_fr_rot, m_tireTransforms_FR.eulerAngles.y, m_tireTransforms_FR.eulerAngles.z);
        }
    }

    public void SetRotationRR(string value)
    {
        SetRotationRR(float.Parse(value));
    }

    private void SetRotationRR(float value)
    {
        m_rr_rot = value;

        if (null != m_tireTransforms_RR)
        {
            // Same absolute x-angle rule as for the front-left wheel.
            m_tireTransforms_RR.rotation = Quaternion.Euler(m_rr_rot, m_tireTransforms_RR.eulerAngles.y, m_tireTransforms_RR.eulerAngles.z);
        }
    }
}
