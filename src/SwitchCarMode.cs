/*
 * Temporarily switches the car mode and later restores the saved one. -1 means nothing is saved,
 * so a second switch keeps the first saved mode and restoring without a save does nothing.
 */
using UnityEngine;
using WelsaLor.UtilityKit;

public class SwitchCarMode : MonoBehaviour {
  int _restoreIndex = -1;

  public void SwitchToNewMode(CarModeController.CarModeState mode) {
    if (_restoreIndex != -1) {
      return;
    }

    _restoreIndex = (int)CarModeController.Instance.GetCurrentMode();
    CarModeController.Instance.SetMode(mode);
  }

  public void RestoreToOldMode() {
    if (_restoreIndex == -1) {
      return;
    }

    CarModeController.Instance.SetMode(
      (CarModeController.CarModeState)_restoreIndex);
    _restoreIndex = -1;
  }
}
