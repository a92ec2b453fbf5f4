/*
 * At Start, switches both post-processing behaviours by the VFX flag and copies the configured
 * bloom parameters and bloom flag into the bloom behaviour's profile.
 */
using UnityEngine;
using UnityEngine.PostProcessing;

public class SetupPostProcess : MonoBehaviour {
  public PostProcessingBehaviour _postBloom;
  public PostProcessingBehaviour _postAO;

  void Start() {
    var settings = SetupJsonSettings.Settings;

    _postAO.enabled      = !(settings.enableVFX == 0);
    _postBloom.enabled   = !(settings.enableVFX == 0);

    var bloom            = _postBloom.profile.bloom;
    // Edited as a local copy, so the assignment back below is what applies it.
    var bloomSettings    = bloom.settings;
    bloomSettings.bloom.intensity   = settings.bloom.intensity;
    bloomSettings.bloom.threshold   = settings.bloom.threshold;
    bloomSettings.bloom.softKnee    = settings.bloom.softKnee;
    bloomSettings.bloom.radius      = settings.bloom.radius;
    bloom.settings       = bloomSettings;
    bloom.enabled        = !(settings.bloom.enabled == 0);

    // In single-camera mode with bloom on, a separate ambient-occlusion behaviour's profile gets
    // the same bloom parameters.
    if (settings.multiCams == 0 &&
        _postAO.gameObject != _postBloom.gameObject &&
        settings.bloom.enabled != 0) {
      _postAO.profile.bloom.settings = bloomSettings;
    }
  }
}
