/*
 * Fills the Dropdown on this object with all known languages when enabled, selects the current
 * language, and sets the current language from whichever option is then chosen.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.UI;

namespace I2.Loc
{
	[AddComponentMenu("I2/Localization/SetLanguage Dropdown")]
	public class SetLanguageDropdown : MonoBehaviour 
	{
		void OnEnable()
		{
			var Label = GetComponent<Dropdown>();
			if (Label==null) return;
			
			string currentLanguage = LocalizationManager.CurrentLanguage;

            if (LocalizationManager.Sources.Count == 0)
            {
                LocalizationManager.UpdateSources();
            }

            List<string> Languages = LocalizationManager.GetAllLanguages(true);
			Label.ClearOptions();
			Label.AddOptions(Languages);

			// IndexOf gives -1 if the current language is not listed.
			Label.value = Languages.IndexOf(currentLanguage);

			// Removing first keeps repeated enables from adding the listener twice.
			Label.onValueChanged.RemoveListener(OnValueChanged);
			Label.onValueChanged.AddListener(OnValueChanged);
		}


        void OnValueChanged(int index)
		{
			var Label = GetComponent<Dropdown>();
			// A negative index falls back to the first option.
			if (index < 0)
			{
				index = Label.value = 0;
			}
			LocalizationManager.CurrentLanguage = Label.options[index].text;
		}
	}
}
