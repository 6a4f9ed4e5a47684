/*
 * The game's texts in the current language, read from Resources/Localization/<Language> (a JSON object of key to
 * text). The first read of the current language loads them and raises localizationLoaded; Localize returns the key
 * itself when it has no text.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text.Json;
using UnityEngine;

namespace ELRENOR
{
    public class Localization : ScriptableObjectSingleton<Localization>
    {
        public SystemLanguage[] supportedLanguages = { SystemLanguage.English };
        [SerializeField]
        string folder = "Localization";

        [NonSerialized]
        Dictionary<string, string> texts;
        [NonSerialized]
        SystemLanguage currentLanguage;

        public SystemLanguage CurrentLanguage
        {
            get
            {
                // texts stays null until the first read, and that read picks the language: the
                // system language if it is supported, else the first supported one. With a French
                // system and only English supported, English is loaded.
                if (texts == null)
                {
                    Load(supportedLanguages.Contains(Application.systemLanguage) ? Application.systemLanguage : supportedLanguages[0]);
                }
                return currentLanguage;
            }
        }

        public static string Localize(string key)
        {
            Localization localization = Instance;
            // Reading CurrentLanguage here triggers the first load, so texts is filled before the
            // lookup below.
            _ = localization.CurrentLanguage;
            return key != null && localization.texts.TryGetValue(key, out string text) ? text : key;
        }

        public void UpdateLanguageSystems(SystemLanguage[] languages)
        {
            supportedLanguages = languages;
            // Nothing is reloaded before the first load, or while the current language is still in
            // the new list.
            if (texts != null && !languages.Contains(currentLanguage) && languages.Length > 0)
            {
                Load(languages[0]);
            }
        }

        void Load(SystemLanguage language)
        {
            // This flag decides which event is raised below: localizationLoaded for the first load
            // only, localizationChanged for every later one.
            bool first = texts == null;
            TextAsset asset = Resources.Load<TextAsset>(folder + "/" + language);
            if (asset == null)
            {
                Debug.LogError("No texts for " + language + " in " + folder);
            }
            // A missing asset leaves an empty table, so every Localize call then returns its key.
            texts = asset == null ? new Dictionary<string, string>() : JsonSerializer.Deserialize<Dictionary<string, string>>(asset.text);
            currentLanguage = language;
            if (first)
            {
                GameEventSystem.Events.localizationLoaded.Invoke();
            }
            else
            {
                GameEventSystem.Events.localizationChanged.Invoke();
            }
        }
    }
}
