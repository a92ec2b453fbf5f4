// Replacement for the I2 Localization library: a language source with its terms and languages, language codes, the asset list and the term attribute.
using System;
using System.Collections.Generic;
using UnityEngine;
using Object = UnityEngine.Object;

namespace I2.Loc
{
    public enum eTermType { Text }

    public class TermData
    {
        public string Term;
        public eTermType TermType;
        public string[] Languages = new string[0];
    }

    public class LanguageData
    {
        public string Name;
        public string Code;
    }

    public class LanguageSource
    {
        public List<TermData> mTerms = new List<TermData>();
        public List<LanguageData> mLanguages = new List<LanguageData>();
        public List<Object> Assets = new List<Object>();
        readonly Dictionary<string, TermData> _dictionary = new Dictionary<string, TermData>();

        public void UpdateDictionary(bool force = false)
        {
            _dictionary.Clear();
            foreach (TermData t in mTerms)
            {
                if (t.Languages.Length < mLanguages.Count) Array.Resize(ref t.Languages, mLanguages.Count);
                _dictionary[t.Term] = t;
            }
        }

        public TermData GetTermData(string term)
        {
            if (term == null) return null;
            if (_dictionary.Count != mTerms.Count) UpdateDictionary();
            return _dictionary.TryGetValue(term, out TermData data) ? data : null;
        }

        public TermData AddTerm(string NewTerm, eTermType termType, bool SaveSourceIfChanged = true)
        {
            TermData data = GetTermData(NewTerm);
            if (data != null) return data;
            data = new TermData { Term = NewTerm, TermType = termType, Languages = new string[mLanguages.Count] };
            mTerms.Add(data);
            _dictionary[NewTerm] = data;
            return data;
        }

        /// <summary>
        /// SkipDisabled is ignored because LanguageData here has no enabled flag, so the disabled
        /// languages that I2 skips by default cannot occur.
        /// </summary>
        public int GetLanguageIndex(string language, bool AllowDiscartingRegion = true, bool SkipDisabled = true)
        {
            if (string.IsNullOrEmpty(language)) return -1;
            int i = mLanguages.FindIndex(l => string.Equals(l.Name, language, StringComparison.OrdinalIgnoreCase));
            if (i < 0 && AllowDiscartingRegion)
                i = mLanguages.FindIndex(l => string.Equals(WithoutRegion(l.Name), WithoutRegion(language), StringComparison.OrdinalIgnoreCase));
            return i;
        }

        static string WithoutRegion(string name)
        {
            int i = name.IndexOf(" (", StringComparison.Ordinal);
            return i < 0 ? name : name.Substring(0, i);
        }

        public void AddLanguage(string LanguageName, string LanguageCode)
        {
            if (GetLanguageIndex(LanguageName, false) >= 0) return;
            mLanguages.Add(new LanguageData { Name = LanguageName, Code = LanguageCode });
            foreach (TermData t in mTerms) Array.Resize(ref t.Languages, mLanguages.Count);
        }
    }

    public static class GoogleLanguages
    {
        static readonly string[] s_codes =
        {
            "English", "en", "German", "de", "French", "fr", "Spanish", "es", "Italian", "it", "Portuguese", "pt",
            "Dutch", "nl", "Russian", "ru", "Japanese", "ja", "Korean", "ko", "Chinese (Simplified)", "zh-CN", "Chinese (Traditional)", "zh-TW",
        };

        /// <summary>
        /// Knows only the twelve languages in s_codes, unlike I2's full table; any other name gives
        /// an empty string, and ShowWarnings is ignored.
        /// </summary>
        public static string GetLanguageCode(string Filter, bool ShowWarnings = false)
        {
            for (int i = 0; i < s_codes.Length; i += 2)
                if (string.Equals(s_codes[i], Filter, StringComparison.OrdinalIgnoreCase)) return s_codes[i + 1];
            return string.Empty;
        }

        internal static string GetLanguageName(string code)
        {
            for (int i = 1; i < s_codes.Length; i += 2)
                if (string.Equals(s_codes[i], code, StringComparison.OrdinalIgnoreCase)) return s_codes[i - 1];
            return null;
        }
    }

    public class ResourceManager
    {
        public static ResourceManager pInstance { get; } = new ResourceManager();
        public readonly List<Object> Assets = new List<Object>();

        /// <summary>
        /// Searches only the Assets list; I2 also falls back to loading the asset from Resources,
        /// which this stub never does.
        /// </summary>
        public T GetAsset<T>(string Name) where T : Object
        {
            foreach (Object o in Assets)
                if (o is T t && t && t.name == Name) return t;
            return null;
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TermsPopupAttribute : PropertyAttribute
    {
        public string Filter;
        public TermsPopupAttribute(string filter = null) { Filter = filter; }
    }
}
