/*
 * Once per frame after rendering, reads a 7x7 pixel block centred on ScreenPositionToPick,
 * averages it and applies the colour to all listed materials. The position is captured when
 * enabled, so later changes apply only on the next enable.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class ColorPickerRT : MonoBehaviour
{
	public Material[] _materials;
	readonly Vector2 SIZE = Vector2.one * 7.0f;
	public Vector2 ScreenPositionToPick { get; set; }

	Texture2D _texture;
	bool _pickingActive = false;
	Color _currentColor;

	public Color GetColor()
	{
		return _currentColor;
	}

	public void SetColor(Color color)
	{
		foreach (var mat in _materials)
		{
			mat.color = color;
		}
		_currentColor = color;
	}

	void OnEnable()
	{
		_texture = new Texture2D((int)SIZE.x, (int)SIZE.y, TextureFormat.RGB24, false);
		StartCoroutine(GetColorAtScreenPosition(ScreenPositionToPick));
	}

	void OnDisable() 
	{
		_pickingActive = false;
		DestroyImmediate(_texture);
	}

	IEnumerator GetColorAtScreenPosition(Vector2 position)
	{
		_pickingActive = true;

		while (_pickingActive)
		{
			// ReadPixels needs the finished frame, hence the wait for end of frame.
			yield return new WaitForEndOfFrame();
            // For example, position (100, 50) reads a 7x7 rect starting at (96.5, 46.5).
            var rect = new Rect(position-0.5f*SIZE, SIZE);
			_texture.ReadPixels(rect, 0, 0);

			Color[] cs = _texture.GetPixels();
			var picked = new Color(0,0,0);
			foreach (var c in cs)
			{
				picked.r += c.r;
				picked.g += c.g;
				picked.b += c.b;
			}
			picked /= cs.Length;
			picked.a = 1.0f;

			SetColor(picked);
		}
	}
}
