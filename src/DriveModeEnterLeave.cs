/*
 * Switches the car's headlight, backlight and rear-logo glow animations by setting one bool
 * parameter on each animator in the matching array. Entering waits one frame in a coroutine before
 * switching them on, while leaving switches them off at once.
 */
using UnityEngine;

public class DriveModeEnterLeave : MonoBehaviour {
  public Animator[] _headlight;
  public Animator[] _backlight;
  public Animator[] _missionRearLogo;

  public void OnEnterMode() {
    StartCoroutine(EnterModeCR());
  }

  System.Collections.IEnumerator EnterModeCR() {
    yield return null; // wait for a frame
    SetAnimations(_headlight, "par_headlight", true);
    SetAnimations(_backlight, "par_backlight", true);
    SetAnimations(_missionRearLogo, "par_logo_glow", true);
  }

  public void OnLeaveMode() {
    SetAnimations(_headlight, "par_headlight", false);
    SetAnimations(_backlight, "par_backlight", false);
    SetAnimations(_missionRearLogo, "par_logo_glow", false);
  }

  void SetAnimations(Animator[] _animators, string par_id, bool value) {
    foreach (var _animator in _animators) {
      _animator.SetBool(par_id, value);
    }
  }
}
