/*
 * Holds a selected language, mirrors it on two toggles and a label, and on each click advances to
 * the next language and raises OnClick.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class LanguageToggleUI : MonoBehaviour, IPointerClickHandler
{
    [SerializeField]
    private Text _valueLabel;

    [SerializeField]
    private Toggle _englishToggle;

    [SerializeField]
    private Toggle _spanishToggle;

    [SerializeField]
    private Language _defaultLanguage;
    private Language _selectedLanguage;

    public enum Language
    {
        English,
        Spanish,
        /// <summary>
        /// Not a language: it is the count used to wrap the cycle in OnPointerClick.
        /// </summary>
        MAX_COUNT,
    }

    public event Action OnClick;

    void Awake()
    {
        SetLanguage(_defaultLanguage);
    }

    public void SetLanguage(Language language)
    {
        _englishToggle.isOn = language == Language.English;
        _spanishToggle.isOn = language == Language.Spanish;

        // The label shows the enum name, such as English.
        _valueLabel.text = language.ToString();
        _selectedLanguage = language;
    }

    public Language GetLanguage()
    {
        return _selectedLanguage;
    }

    public void OnPointerClick(PointerEventData eventData)
    {
        // Wraps using the count: English (0) goes to 1 (Spanish), and Spanish (1) gives 2 % 2 = 0,
        // back to English.
        int languageIndex = ((int)GetLanguage() + 1) % (int)Language.MAX_COUNT;
        SetLanguage((Language)languageIndex);

        if (OnClick != null)
        {
            OnClick();
        }
    }
}
