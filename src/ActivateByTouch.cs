using UnityEngine;

public class ActivateByTouch : MonoBehaviour {
	public GameObject[] _gameObjects;
	public Vector3[] _scales;
	public int _touchCount = 1;

	int index;
	bool active;

	void Update () {
		// Runs on every frame the count matches, so the scale advances each frame.
		if (Input.touchCount == _touchCount)
		{
			foreach (var go in _gameObjects)
			{
				go.transform.localScale = _scales[index];
			}
			index = (index + 1) % _scales.Length;
			active = false;
		}
		else
		{
			active = true;
		}
	}
}
