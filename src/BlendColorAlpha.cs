/*
 * On each enable, resets the material's alpha, waits _delay, then fades it in or out over about
 * one second; a fade-out deactivates the object at the end.
 */
using UnityEngine;
using System.Collections;

public class BlendColorAlpha : MonoBehaviour {

	public Material _material;
	public float _delay;
	public bool _fadeIn;

	void OnEnable()
	{
		StartCoroutine(RestartCR());
	}

	IEnumerator RestartCR()
	{
		var c = _material.color;
		c.a = _fadeIn ? 0.0f : 1.0f;
		_material.color = c;

		if (_delay > 0.0f)
		{
			yield return new WaitForSeconds(_delay);
		}

		var time = 0.0f;
		// Time passes 1 on the last step, so the clamp leaves alpha fully at its end value.
		while (time <= 1.0f)
		{
			time += Time.deltaTime;
			c.a = Mathf.Clamp01(time);
			if (!_fadeIn)
				c.a = 1.0f - c.a;
			_material.color = c;
			yield return null;
		}

		if (!_fadeIn)
		{
			gameObject.SetActive(false);
		}
	}
}
