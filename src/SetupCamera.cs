using UnityEngine;
using UnityEngine.PostProcessing;

/// <summary>
/// Picks single-camera or composited two-camera rendering from the settings.
/// </summary>
public class SetupCamera : MonoBehaviour {
  public Camera                   _cameraMain;
  public Camera                   _cameraCompositing;
  public GameObjectSet            _cameraGameObjectSet;
  public LayerMask                _cameraLayerMaskSingle;
  public RenderTexture            _cameraMainRenderTexture;

  void Start() {
    var settings = SetupJsonSettings.Settings;
    // A multiCams of zero means one camera drawing straight to the screen.
    if (settings.multiCams == 0) {
      // single cam rendering so reset to default rendering values
      _cameraMain.targetTexture        = null;
      _cameraMain.cullingMask          = _cameraLayerMaskSingle;
      _cameraCompositing.gameObject.SetActive(false);
      _cameraGameObjectSet.enabled     = false; // panel with masked video material, used as background in 2 cams rendering
    }
    else {
      // disable - postbloom won't work well with external rendering
      _cameraMain.GetComponent<GlobalLightEstimationTintColor>().enabled = false;
      _cameraMain.GetComponent<PostProcessingBehaviour>().enabled = false;

      // turn on compositor rendering cam prep gameobject panel, and render main camera to a texture to be used with compositing
      _cameraMain.targetTexture        = _cameraMainRenderTexture;
      _cameraCompositing.gameObject.SetActive(true);
      _cameraGameObjectSet.enabled     = true;
    }

    // Reaches only cameras under the main camera, itself included; any value but zero turns HDR
    // on.
    var cameras = _cameraMain.GetComponentsInChildren<Camera>();
    foreach (var camera in cameras) {
      camera.allowHDR = !(settings.enableHDR == 0);
    }
  }
}
