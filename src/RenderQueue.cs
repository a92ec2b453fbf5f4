/*
 * On enable, assigns the configured render queue to every material of this object's renderers and
 * their children's.
 */
using UnityEngine;

public class RenderQueue : MonoBehaviour {
  public int renderQueue = 2000;

  void OnEnable() {
    var renderers = GetComponentsInChildren<Renderer>();
    foreach (var renderer in renderers) {
      foreach (var material in renderer.materials) {
        material.renderQueue = renderQueue;
      }
    }
  }
}
