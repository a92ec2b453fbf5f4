/*
 * Copies projection mode, field of view and clip planes from the master camera onto this object's
 * camera each time it is enabled; the copy is static so other code can reuse it.
 */
using UnityEngine;

[RequireComponent(typeof(Camera))]
public class CameraCopy : MonoBehaviour {
	public Camera _master;

	void OnEnable ()
	{
		CopyCameraValues(_master, GetComponent<Camera>());
	}

	public static void CopyCameraValues(Camera src, Camera dst)
	{
		dst.orthographic = src.orthographic;
		dst.fieldOfView = src.fieldOfView;
		dst.farClipPlane = src.farClipPlane;
		dst.nearClipPlane = src.nearClipPlane;
	}

	/// <summary>
	/// On a left click, collects master and local camera settings into a text string.
	/// </summary>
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
		msg += string.Concat (c.name, "::  ", c.orthographic, " ", c.fieldOfView, " ", c.farClipPlane, " ", c.nearClipPlane, "\n");
		// Reads the parent's name, so each camera passed in needs a parent transform.
		msg += string.Concat("  p: ", c.transform.position, "  q: ", c.transform.rotation, "  ", c.transform.parent.name, "\n");
	}
}
