/*
 * Shows one child at a time: Start caches all children by sibling index and hides them,
 * ActivateChild swaps the shown child by name, and Update writes the round-trip count, the shown
 * child's name and the frame rate to a text label.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class ChildSelectorTouch : MonoBehaviour {
	public Text __text;
	public GameObject[] __roundTripDeActivate;

	GameObject[] _children;
	int _roundTrip;
	int _index = -1;

	void Start () {
		int cc = transform.childCount;
		_children = new GameObject[transform.childCount];
		for (int i = 0; i < cc; i++)
		{
			_children[i] = transform.GetChild(i).gameObject;
			_children[i].SetActive(false);
		}
	}

	public void ActivateChild(string name)
	{
		// An unknown name leaves the current child shown.
		var t = transform.Find(name);
		if (t != null)
		{
			if (_index >= 0 && _index < _children.Length)
			{
				_children[_index].SetActive(false);
			}
			_index = t.GetSiblingIndex();
			if (_index >= 0 && _index < _children.Length)
			{
				_children[_index].SetActive(true);
			}
		}
	}

	void Update()
	{
		string name = _index >= 0 && _index < _children.Length ? _children[_index].name : string.Empty;
		// Frame rate from one frame's duration, e.g. 0.02 s gives 50.
		int fps = Mathf.FloorToInt(1.0f / Time.deltaTime);
		__text.text = _roundTrip + " " + name + " fps:" + fps;
	}

	/// <summary>
	/// Fades the label in over one second, holds until t reaches six, then fades out over one
	/// second, refreshing the fps text every frame; needs a valid _index.
	/// </summary>
	IEnumerator ShowChild()
	{
		string name = _children[_index].name;

		__text.text = name;
		var textCol = __text.color;
		textCol.a = 0.0f;
		__text.color = textCol;

		float t = 0.0f;
		while (t <= 1.0f)
		{
			t += Time.deltaTime;
			textCol.a = Mathf.Clamp01(t);
			__text.color = textCol;
			__text.text = name + " fps:" + 1.0f/Time.deltaTime;
			yield return null;
		}
		while (t <= 6.0f)
		{
			t += Time.deltaTime;
			__text.text = name + " fps:" + 1.0f/Time.deltaTime;
			yield return null;
		}
		t = 1.0f;
		while (t >= 0.0f)
		{
			t -= Time.deltaTime;
			textCol.a = Mathf.Clamp01(t);
			__text.color = textCol;
			__text.text = name + " fps:" + 1.0f/Time.deltaTime;
			yield return null;
		}
	}
}
