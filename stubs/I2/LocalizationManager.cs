// Replacement for the I2 Localization library: LocalizationManager, the current language and translations from the sources; StandIn.Localization resets it for the host.
using System;
using System.Collections.Generic;
using System.IO;
using Newtonsoft.Json;
using UnityEngine;
using Object = UnityEngine.Object;

namespace I2.Loc
{
    public static class LocalizationManager
    {
        static readonly List<LanguageSource> s_sources = new List<LanguageSource>();
        static string s_language;

        public static event Action OnLocalizeEvent;

        public static List<LanguageSource> Sources { get { Init(); return s_sources; } }

        static void Init()
        {
            if (s_sources.Count == 0) UpdateSources();
        }

        class SourceFile
        {
            public Dictionary<string, string> Languages = new Dictionary<string, string>();
            public Dictionary<string, string[]> Terms = new Dictionary<string, string[]>();
        }

        // Loads the app's language source shipped in Resources when none is registered.
        public static void UpdateSources()
        {
            if (s_sources.Count == 0)
            {
                var source = new LanguageSource();
                string path = Path.Combine(AppContext.BaseDirectory, "Resources", "I2Languages.json");
                if (File.Exists(path))
                {
                    var file = JsonConvert.DeserializeObject<SourceFile>(File.ReadAllText(path), new JsonSerializerSettings { DateParseHandling = DateParseHandling.None });
                    foreach (var l in file.Languages) source.AddLanguage(l.Key, l.Value);
                    foreach (var t in file.Terms) t.Value.CopyTo(source.AddTerm(t.Key, eTermType.Text).Languages, 0);
                }
                s_sources.Add(source);
            }
            foreach (LanguageSource s in s_sources) s.UpdateDictionary(true);
        }

        public static string CurrentLanguage
        {
            // Falls back to the sources' first language, without the saved choice or device
            // language that I2 starts from.
            get
            {
                Init();
                if (string.IsNullOrEmpty(GetSupportedLanguage(s_language)))
                    s_language = GetAllLanguages().Count > 0 ? GetAllLanguages()[0] : string.Empty;
                return s_language;
            }
            // The choice is kept only in memory, not saved to PlayerPrefs as I2 does.
            set
            {
                string language = GetSupportedLanguage(value);
                if (!string.IsNullOrEmpty(language) && language != s_language)
                {
                    s_language = language;
                    LocalizeAll(true);
                }
            }
        }

        // The source's own name for a language given by name (region optional) or by code; empty when no source has it.
        public static string GetSupportedLanguage(string Language)
        {
            if (string.IsNullOrEmpty(Language)) return string.Empty;
            foreach (bool discardRegion in new[] { false, true })
                foreach (LanguageSource s in Sources)
                {
                    int i = s.GetLanguageIndex(Language, discardRegion);
                    if (i >= 0) return s.mLanguages[i].Name;
                }
            foreach (LanguageSource s in s_sources)
                foreach (LanguageData l in s.mLanguages)
                    if (string.Equals(l.Code, Language, StringComparison.OrdinalIgnoreCase)) return l.Name;
            return string.Empty;
        }

        public static string GetLanguageFromCode(string Code, bool exactMatch = true)
        {
            foreach (LanguageSource s in Sources)
                foreach (LanguageData l in s.mLanguages)
                    if (string.Equals(l.Code, Code, StringComparison.OrdinalIgnoreCase)) return l.Name;
            return GoogleLanguages.GetLanguageName(Code) ?? Code;
        }

        public static List<string> GetAllLanguages(bool SkipDisabled = true)
        {
            var languages = new List<string>();
            foreach (LanguageSource s in Sources)
                foreach (LanguageData l in s.mLanguages)
                    if (!languages.Contains(l.Name)) languages.Add(l.Name);
            return languages;
        }

        public static bool HasLanguage(string Language, bool AllowDiscartingRegion = true, bool Initialize = true, bool SkipDisabled = true)
        {
            foreach (LanguageSource s in Sources)
                if (s.GetLanguageIndex(Language, AllowDiscartingRegion) >= 0) return true;
            return false;
        }

        // The term's text in the language (the current one unless overridden), else its first non-empty text; null for an unknown term.
        public static string GetTranslation(string Term, bool FixForRTL = true, int maxLineLengthForRTL = 0, bool ignoreRTLnumbers = true, bool applyParameters = false, GameObject localParametersRoot = null, string overrideLanguage = null)
        {
            string language = overrideLanguage ?? CurrentLanguage;
            foreach (LanguageSource s in Sources)
            {
                TermData term = s.GetTermData(Term);
                if (term == null) continue;
                int i = s.GetLanguageIndex(language);
                if (i >= 0 && i < term.Languages.Length && !string.IsNullOrEmpty(term.Languages[i])) return term.Languages[i];
                foreach (string text in term.Languages)
                    if (!string.IsNullOrEmpty(text)) return text;
            }
            return null;
        }

        /// <summary>
        /// Only raises OnLocalizeEvent; it does not refresh the Localize components in the scene as
        /// I2 does, and Force is ignored.
        /// </summary>
        public static void LocalizeAll(bool Force = false)
        {
            OnLocalizeEvent?.Invoke();
        }

        internal static void Reset()
        {
            s_sources.Clear();
            s_language = null;
            OnLocalizeEvent = null;
        }

        public static Object FindAsset(string value)
        {
            foreach (LanguageSource s in Sources)
                foreach (Object o in s.Assets)
                    if (o && o.name == value) return o;
            return null;
        }
    }
}

namespace StandIn
{
    // Host side: a fresh I2 state for a new run (sources reloaded from Resources on next use, default language).
    public static class Localization
    {
        public static void Reset() { I2.Loc.LocalizationManager.Reset(); }
    }
}
