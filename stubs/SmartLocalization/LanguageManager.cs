// Stand-in for the Smart Localization plug-in's LanguageManager: key to text from the language files
// data/Localization/<code>.json (flat JSON objects); a key missing in the loaded language falls back
// to English, and a key missing there too answers the key itself.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace SmartLocalization
{
    public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

    public class LanguageManager
    {
        private const string DefaultLanguage = "en";
        private static LanguageManager instance;
        private readonly Dictionary<string, string> fallback;
        private Dictionary<string, string> texts;

        public event ChangeLanguageEventHandler OnChangeLanguage;

        private LanguageManager()
        {
            fallback = Read(DefaultLanguage) ?? new Dictionary<string, string>();
            texts = fallback;
        }

        public static LanguageManager Instance
        {
            get { return instance ?? (instance = new LanguageManager()); }
        }

        private static string FileOf(string languageCode)
        {
            return Path.Combine(Engine.ContentPath, "Localization", languageCode + ".json");
        }

        private static Dictionary<string, string> Read(string languageCode)
        {
            string file = FileOf(languageCode);
            if (!File.Exists(file))
                return null;
            return JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(file));
        }

        /// <summary>Loads the language; one without a file shows English text under its own code.</summary>
        public void ChangeLanguage(string languageCode)
        {
            Dictionary<string, string> loaded = languageCode == DefaultLanguage ? fallback : Read(languageCode);
            if (loaded == null)
                Debug.LogWarning("LanguageManager: no language file for " + languageCode + ", English is shown");
            texts = loaded ?? fallback;
            if (OnChangeLanguage != null)
                OnChangeLanguage(this);
        }

        public string GetTextValue(string key)
        {
            if (key == null)
                return null;
            string value;
            if (texts.TryGetValue(key, out value) || fallback.TryGetValue(key, out value))
                return value;
            return key;
        }
    }
}
