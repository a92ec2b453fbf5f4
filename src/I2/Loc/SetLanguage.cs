/*
 * Switches the localization manager's current language to _Language when applied, skipping any
 * name the manager does not report as available.
 */
using UnityEngine;
using UnityEngine.UI;

namespace I2.Loc
{
	[AddComponentMenu("I2/Localization/SetLanguage Button")]
	public class SetLanguage : MonoBehaviour
	{
		public string _Language;

		void OnClick()  { ApplyLanguage(); }

		public void ApplyLanguage ()
		{
			if (LocalizationManager.HasLanguage (_Language, true, true, true))
				LocalizationManager.CurrentLanguage = _Language;
		}
	}
}
