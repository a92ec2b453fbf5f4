/*
 * Alternates between open and closed phases on a timer, passing 1 for open or -1 for closed to
 * SetValue on every multiplier; Update sends a value only when the state has changed.
 */
using UnityEngine;

public class AnimatorParameterMultiplierLoop : MonoBehaviour {
	public bool _startOpen = true;
	public float _durationOpen = 2.0f;
	public float _durationClose = 2.0f;
	public AnimationMultiplier[] _animMultipliers;

	float _time;
	bool _currentOpen;
	bool _lastOpen;

	void OnEnable()
	{
		_currentOpen = _startOpen; 
		// Set opposite so the first Update sends the starting state.
		_lastOpen = !_currentOpen;
		ResetTime();
	}
	void OnDisable()
	{
		// Forces the non-start state right away, because Update no longer runs.
		_currentOpen = !_startOpen; 
		_lastOpen = _currentOpen;	

		SetAnimatorMutliplierParameter(_currentOpen);
	}

	void Update()
	{
		if (_lastOpen != _currentOpen)
		{
			SetAnimatorMutliplierParameter(_currentOpen);
			_lastOpen = _currentOpen;
		}

		_time -= Time.deltaTime;
		if (_time < 0)
		{
			_currentOpen = !_currentOpen;
			ResetTime();

		}

	}

	void ResetTime()
	{
		// For example, entering open with _durationOpen 2 waits 2 s before flipping to closed.
		_time = _currentOpen ? _durationOpen : _durationClose;
	}

	void SetAnimatorMutliplierParameter(bool open)
	{
		foreach (var ap in _animMultipliers)
		{
			ap.SetValue(open ? 1.0f : -1.0f);
		}
	}
}
