/*
 * At Awake, resizes the render textures to the configured height and a width that keeps the
 * screen's aspect ratio, and scales the fullscreen quads to that ratio at height 9.
 */
using UnityEngine;
using GoogleARCore;

public class SetupRenderTexture : MonoBehaviour {
  public RenderTexture[] _renderTextures;
  public Transform[]     _fullscreenQuad;

  ARCoreBackgroundRenderer _backgroundRenderer;

  void Awake() {
    int height = SetupJsonSettings.Settings.renderTextureHeight;
    int width  = Screen.width;
    int opps   = Screen.height;

    // Example: a 2000x1000 screen with height 1080 gives 2160x1080 textures and quads scaled 18 by
    // 9.
    float ratio = (float)width / opps;
    width  = Mathf.FloorToInt(ratio * height);
    opps   = height;
    Debug.Log("### set rt size: " + width + "x" + opps + "  (" + Screen.width + "x" + Screen.height + ")");

    foreach (var renderTexture in _renderTextures) {
      renderTexture.width  = width;
      renderTexture.height = opps;
    }

    var scale = new Vector3(ratio * 9.0f, 9f, 1f);
    foreach (var quad in _fullscreenQuad) {
      quad.transform.localScale = scale;
    }
  }
}
