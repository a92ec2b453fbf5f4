/*
 * Shows the device battery: a charging image for any status other than Discharging or Unknown,
 * otherwise a level image filled to the battery level with a percentage label. Update polls the
 * status each frame and redraws at once when it changes, or every _refreshTimeRate seconds so the
 * level stays current between changes.
 */
using UnityEngine;
using UnityEngine.UI;

public class BatteryStatusUI : MonoBehaviour
{
    [SerializeField]
    private float _refreshTimeRate = 2;

    [SerializeField]
    private Image _chargingImage;

    [SerializeField]
    private Image _levelImage;

    [SerializeField]
    private Text _levelLabel;

    private float _currentTimeRate;
    private BatteryStatus _currentStatus;

    private void Awake()
    {
        _currentTimeRate = _refreshTimeRate;
        ChangeStatus(SystemInfo.batteryStatus);
    }

    private void Update()
    {
        _currentTimeRate -= Time.deltaTime;
        BatteryStatus status = SystemInfo.batteryStatus;
        if (_currentStatus != status || _currentTimeRate <= 0)
        {
            _currentTimeRate = _refreshTimeRate;
            ChangeStatus(status);
        }
    }

    private void ChangeStatus(BatteryStatus status)
    {
        // Unknown counts as discharging, so the level view is shown. Example: a level of 0.57
        // fills the image to 57% and the label reads "57".
        bool isDischarging = status == BatteryStatus.Discharging || status == BatteryStatus.Unknown;

        float batteryLevel = SystemInfo.batteryLevel;

        _chargingImage.gameObject.SetActive(!isDischarging);
        _levelImage.gameObject.SetActive(isDischarging);
        _levelImage.fillAmount = batteryLevel;
        _levelLabel.text = (batteryLevel * 100).ToString("N0");
        
        _currentStatus = status;
    }
}
