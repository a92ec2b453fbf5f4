using UnityEngine;

public class ActivateByTouch : MonoBehaviour {
	public GameObject[] _gameObjects;
	public Vector3[] _scales;
	public int _touchCount = 1;

	int index;
	bool active;

	void Update () {
		// Runs once each time the count starts to match; active is set again once it stops matching.
		if (Input.touchCount == _touchCount)
		{
			if (!active)
				return;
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
