/*
 * Watches _toggle and, on each change, starts one coroutine per entry that waits that entry's
 * delayOn or delayOff and then writes the new value to its Animator bool.
 */
using UnityEngine;
using System.Collections;

public class AnimatorTimedParameterLoop : MonoBehaviour {
	public AnimatorParameter[] _animatorParam;

	[System.Serializable]
	public class AnimatorParameter
	{
		public Animator animator;
		public string parameter;
		public float delayOn;
		public float delayOff;
		public bool dontDisableOnStopped;
	}

	public bool _toggle;
	public bool _running;

	bool _lastToggle;

	void OnEnable()
	{
		_lastToggle = _toggle;
	}
	void Update()
	{
		if (_lastToggle != _toggle)
		{
			SetAnimatorParameter(_toggle);
			_lastToggle = _toggle;
		}
	}

	void SetAnimatorParameter( bool value )
	{
		foreach (var ap in _animatorParam)
		{
			StartCoroutine(SetAnimatorParameter(ap, value));
		}
	}

	IEnumerator SetAnimatorParameter(AnimatorParameter ap, bool value)
	{
		var delay = value ? ap.delayOn : ap.delayOff;
		if (delay > 0.0f)
		{
			yield return new WaitForSeconds(delay);
		}

		// While not running, entries flagged dontDisableOnStopped get true instead of false; this
		// is checked after the wait, so _running is read at write time.
		if (!_running && ap.dontDisableOnStopped && !value)
			value = true;

		ap.animator.SetBool(ap.parameter, value);
	}


}
