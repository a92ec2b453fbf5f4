/*
 * Holds inspector-editable text and background colours for normal and highlighted menu items, with
 * no behaviour of its own.
 */
using UnityEngine;

public class DynamicMenuSettings : MonoBehaviour {

	[System.Serializable]
	public class ColorSettings
	{
		public Color _text;
		public Color _background;
	}

	[System.Serializable]
	public class MenuSettings
	{
		public ColorSettings _normal;
		public ColorSettings _highlight;
	}

	public MenuSettings _menuSettings;

}
