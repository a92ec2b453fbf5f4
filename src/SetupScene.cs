/*
 * At Start, applies the settings to the scene: FPS panel visibility, ambient intensity, the FPS
 * panel's light-estimate readout, the enabled state and tint of each light-estimation image
 * effect, and then initialises the first BELVIRIA_ARLightEstimate found, if any.
 */
using UnityEngine;
using UnityARInterface;

public class SetupScene : MonoBehaviour {
  public GameObject                     _showFPS;
  public GlobalLightEstimationTintColor[] _lightEstimantions;

  void Start() {
    var settings = SetupJsonSettings.Settings;

    _showFPS.SetActive(!(settings.showfps == 0));
    RenderSettings.ambientIntensity = settings.ambientIntensity;

    var show = _showFPS.GetComponent<ShowFPS>();
    if (show != null) {
      show._showLighEstimate = !(settings.enableLightEstimation == 0);
    }

    foreach (var _lightEstimantion in _lightEstimantions) {
      _lightEstimantion.enabled = !(settings.enableLightEstimation == 0);
      if (_lightEstimantion != null) {
        _lightEstimantion._tintColor = settings.lightTint;
      }
    }

    var ilight = FindObjectOfType<BELVIRIA_ARLightEstimate>();
    if (ilight != null) {
      ilight.Initialize();
    }
  }
}
