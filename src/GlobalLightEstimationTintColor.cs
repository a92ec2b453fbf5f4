/*
 * Image effect, running in edit mode too, that writes the tint color into the material's
 * _TintColor and blits the camera image through it.
 */
using UnityEngine;

[ExecuteInEditMode]
public class GlobalLightEstimationTintColor : MonoBehaviour {
  public Material   _material;
  public Color      _tintColor = Color.white;

  void Awake() {
  }

  void OnRenderImage(RenderTexture source, RenderTexture destination) {
    _material.SetColor("_TintColor", _tintColor);
    Graphics.Blit(source, destination, _material);
  }
}
