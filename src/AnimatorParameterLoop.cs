/*
 * Watches the _toggle field and, each time its value changes, writes the new value to the named
 * bool parameter on every listed Animator.
 */
using UnityEngine;

public class AnimatorParameterLoop : MonoBehaviour {
	public AnimatorParameter[] _animatorParam;

	[System.Serializable]
	public class AnimatorParameter
	{
		public Animator animator;
		public string parameter;
	}

	public bool _toggle;

	bool _lastToggle;

	void OnEnable()
	{
		// Baseline taken here so enabling never itself triggers a write.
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
			ap.animator.SetBool(ap.parameter, value);
		}
	}
}
