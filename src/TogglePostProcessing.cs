/*
 * Wraps the profile of the post-processing behaviour on the same object so UI buttons can toggle
 * antialiasing, ambient occlusion, bloom, color grading and grain. Each handler flips one effect
 * and tints the passed image white when it is on and magenta when it is off.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.PostProcessing;

[RequireComponent(typeof(PostProcessingBehaviour))]
public class TogglePostProcessing : MonoBehaviour {
  PostProcessingProfile _profile;
  public bool           _keepRuntimeChanges = true;

  void Awake() {
    var postProcessingBehaviour = GetComponent<PostProcessingBehaviour>();
    // With no profile to toggle, the component switches itself off.
    if (postProcessingBehaviour.profile == null) {
      enabled = false;
      return;
    }

    // Otherwise toggles edit the referenced profile itself rather than a copy.
    if (_keepRuntimeChanges == false) {
      // Copy profile so unchanged things are in sync
      postProcessingBehaviour.profile = Instantiate(postProcessingBehaviour.profile);
    }
    _profile = postProcessingBehaviour.profile;
  }

  void ToggleVFX(PostProcessingModel model, Image image) {
    model.enabled = !model.enabled;
    image.color = model.enabled ? Color.white : Color.magenta;
  }

  public void ToggleAA(Image image) {
    ToggleVFX(_profile.antialiasing, image);
  }

  public void ToggleSSAO(Image image) {
    ToggleVFX(_profile.ambientOcclusion, image);
  }

  public void ToggleBloom(Image image) {
    ToggleVFX(_profile.bloom, image);
  }

  public void ToggleColorGrading(Image image) {
    ToggleVFX(_profile.colorGrading, image);
  }

  public void ToggleGrain(Image image) {
    ToggleVFX(_profile.grain, image);
  }
}
