/*
 * While enabled, gives each listed renderer the colored material and puts back the default one
 * when disabled, replacing the shared material rather than creating per-renderer copies.
 */
using UnityEngine;

public class SwitchRimColor : MonoBehaviour {
  public MeshRenderer[] _renderers;

  [Tooltip("default base material of car paint")]
  public Material _defaultMaterial;
  [Tooltip("color picked car paint")]
  public Material _coloredMaterial;

  void OnEnable() {
    ChangeColor(_coloredMaterial);
  }

  void OnDisable() {
    ChangeColor(_defaultMaterial);
  }

  void ChangeColor(Material material) {
    foreach (var _renderer in _renderers) {
      _renderer.sharedMaterial = material;
    }
  }
}
