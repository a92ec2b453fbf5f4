/*
 * Rotates every listed transform about the chosen axis each frame, at _speed degrees per second,
 * since the angle is scaled by frame time.
 */
using UnityEngine;

public class AnimateRotation : MonoBehaviour {
	public Transform[] _animateTransforms;
	public float _speed;
	public Axis _axis;

	float _angle;

	void Update () 
	{
		_angle = _speed * Time.deltaTime;
		Vector3 rr = new Vector3(_axis == Axis.X ? _angle : 0.0f, _axis == Axis.Y ? _angle : 0.0f, _axis == Axis.Z ? _angle : 0.0f);
		foreach (var t in _animateTransforms)
		{
			t.Rotate(rr);
		}
	}

	public enum Axis { X, Y, Z }
}
