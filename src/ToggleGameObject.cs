/*
 * Flips this object's active state and tints the image white when active and magenta when not.
 */
using UnityEngine;
using UnityEngine.UI;

public class ToggleGameObject : MonoBehaviour {
  public void ToggleActive(Image image) {
    gameObject.SetActive(!gameObject.activeSelf);
    image.color = gameObject.activeSelf ? Color.white : Color.magenta;
  }
}
