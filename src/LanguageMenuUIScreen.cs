/*
 * Builds a language picker in Awake by cloning a template button once per available language. Each
 * clone shows the language's own name in a font looked up for that language, and the current
 * language is tinted with the selected color. A click sets the language, relocalizes, updates the
 * overlay title and recolors every button so only the clicked one is selected. Hide fades out,
 * reactivates the menu rail text and relocalizes everything again.
 */
using System.Collections;
using System.Collections.Generic;
using I2.Loc;
using WelsaLor.UtilityKit;
using UnityEngine;
using UnityEngine.UI;

public class LanguageMenuUIScreen : CanvasFadeUIScreen
{
    [SerializeField] private GameObject _sourceLanguageButton;

    [SerializeField] private Color _selectedColor;
    [SerializeField] private Color _defaultColor;

    private readonly string LANGUAGE_TERM = "Language";
    private readonly string LANGUAGE_FONT_TERM = "BravarexNext-Regular";

    private List<Button> _languageButtons = new List<Button>();

    protected override void Awake()
    {
        base.Awake();
        var languages = LocalizationManager.GetAllLanguages(true);
        // Ordering uses string.Compare on each language's own translation of the Language term, so
        // the list follows the displayed names rather than the strings GetAllLanguages returns.
        languages.Sort((string languageA, string languageB) => string.Compare(LocalizationManager.GetTranslation(LANGUAGE_TERM, true, 0, true, false, null, languageA), LocalizationManager.GetTranslation(LANGUAGE_TERM, true, 0, true, false, null, languageB)));
        foreach (var language in languages)
        {
            // Clones go under the template's parent so they share its layout; the template is
            // deactivated after the loop and never receives a listener.
            var button = Instantiate(_sourceLanguageButton, _sourceLanguageButton.transform.parent);
            var languageButton = button.GetComponent<Button>();
            // The lambda captures this iteration's button and language, since foreach declares a
            // fresh variable on each pass.
            languageButton.onClick.AddListener(() => OnLanguageClicked(languageButton, language));
            _languageButtons.Add(languageButton);

            if (language == LocalizationManager.CurrentLanguage)
            {
                languageButton.targetGraphic.color = _selectedColor;
            }
            else
            {
                languageButton.targetGraphic.color = _defaultColor;
            }

            button.GetComponentInChildren<Text>().text = LocalizationManager.GetTranslation(LANGUAGE_TERM, true, 0, true, false, null, language);
            // The font term gives a per-language asset name, which FindTranslatedObject resolves;
            // an empty translation yields a null font.
            button.GetComponentInChildren<Text>().font = FindTranslatedObject<Font>(LocalizationManager.GetTranslation(LANGUAGE_FONT_TERM, true, 0, true, false, null, language));
        }

        _sourceLanguageButton.SetActive(false);
    }

    public override IEnumerator Show()
    {
        yield return base.Show();
        EnableInteraction();
    }

    public override IEnumerator Hide()
    {
        DisableInteraction();
        yield return base.Hide();
        MenuRailDynamicText.Instance.gameObject.SetActive(true);
        LocalizationManager.LocalizeAll(true);
    }

    private void EnableInteraction()
    {
    }

    private void DisableInteraction()
    {
    }

    private void OnLanguageClicked(Button sourceButton, string language)
    {
        LocalizationManager.CurrentLanguage = language;
        LocalizationManager.LocalizeAll(false);
        // The title is read after switching the language, so it comes back in the new language.
        UIScreenController.Instance.SetOverlayTitle(LocalizationManager.GetTranslation("LanguageLabel"));

        foreach (var languageButton in _languageButtons)
        {
            if (languageButton == sourceButton)
            {
                languageButton.targetGraphic.color = _selectedColor;
            }
            else
            {
                languageButton.targetGraphic.color = _defaultColor;
            }
        }
    }

    /// <summary>
    /// Returns null for a null or empty name. Otherwise it tries LocalizationManager.FindAsset
    /// first and falls back to the I2 ResourceManager; the as-cast yields null when the found asset
    /// is not a T.
    /// </summary>
    private T FindTranslatedObject<T>(string value) where T : Object
    {
        if (string.IsNullOrEmpty(value))
        {
            return null;
        }

        T obj = LocalizationManager.FindAsset(value) as T;
        if (obj)
        {
            return obj;
        }

        obj = I2.Loc.ResourceManager.pInstance.GetAsset<T>(value);
        return obj;
    }
}
