/*
 * Gives this object's camera the master camera's projection matrix each time the component is
 * enabled, so both project geometry the same way.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraCopyMatrix : MonoBehaviour {
	public Camera _master;

	void OnEnable ()
	{
		GetComponent<Camera>().projectionMatrix = _master.projectionMatrix;
	}

	void ShowValues()
	{
		if (Input.GetMouseButtonDown(0))
		{
			string msg = string.Empty;
			var slave = GetComponent<Camera>();

			BuildStr(ref msg, _master);
			BuildStr(ref msg, slave);
		}
	}

	void BuildStr(ref string msg, Camera c)
	{
		msg += (string.Concat(c.name, "::pm\n", c.projectionMatrix,"\n"));
	}
}
