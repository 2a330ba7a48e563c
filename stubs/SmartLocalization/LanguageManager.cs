// Stand-in for the SmartLocalization asset's LanguageManager. It reads the language files that the
// game ships, Resources/Localization/<code>.txt beside the build, one "key=value" a line.
using System.Collections.Generic;
using System.IO;
using UnityEngine;

namespace SmartLocalization
{
    /// <summary>
    /// Keeps one LanguageManager holding the texts of one language; it is made on first use of
    /// Instance and kept across scene loads. Load reads that language's file line by line and
    /// splits each line at its first '='. It turns every backslash followed by n into a line break,
    /// lets a later line replace an earlier one with the same key, and drops lines with no key
    /// before the '='. ChangeLanguage accepts only a non-empty code that has no invalid file-name
    /// characters and whose file exists. It logs an error for any other code; otherwise it reloads
    /// and raises OnChangeLanguage.
    /// </summary>
    public delegate void ChangeLanguageEventHandler(LanguageManager thisLanguageManager);

    public class SmartCultureInfo
    {
        public string languageCode;
        public SmartCultureInfo(string languageCode) { this.languageCode = languageCode; }
        public override string ToString() { return languageCode; }
    }

    public class LanguageManager : MonoBehaviour
    {
        static LanguageManager instance;
        readonly Dictionary<string, string> texts = new Dictionary<string, string>();
        public string defaultLanguage = "en";
        public event ChangeLanguageEventHandler OnChangeLanguage;
        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

        /// <summary>Created on first use with the default language loaded; it survives scene loads.</summary>
        public static LanguageManager Instance
        {
            get
            {
                if (!instance)
                {
                    var go = new GameObject("LanguageManager");
                    DontDestroyOnLoad(go);
                    instance = go.AddComponent<LanguageManager>();
                    instance.Load(instance.defaultLanguage);
                }
                return instance;
            }
        }

        static string FilePath(string languageCode)
        {
            return Path.Combine(System.AppContext.BaseDirectory, "Resources", "Localization", languageCode + ".txt");
        }

        public bool IsCultureSupported(string languageCode)
        {
            return !string.IsNullOrEmpty(languageCode) && languageCode.IndexOfAny(Path.GetInvalidFileNameChars()) < 0 && File.Exists(FilePath(languageCode));
        }

        public void ChangeLanguage(string languageCode)
        {
            if (!IsCultureSupported(languageCode))
            {
                Debug.LogError("LanguageManager: the language " + languageCode + " is not supported");
                return;
            }
            Load(languageCode);
            if (OnChangeLanguage != null) OnChangeLanguage(this);
        }

        void Load(string languageCode)
        {
            texts.Clear();
            foreach (var line in File.ReadAllLines(FilePath(languageCode)))
            {
                int eq = line.IndexOf('=');
                if (eq > 0) texts[line.Substring(0, eq)] = line.Substring(eq + 1).Replace("\\n", "\n");
            }
            CurrentlyLoadedCulture = new SmartCultureInfo(languageCode);
        }

        /// <summary>The text of a key in the loaded language; null for a key that the file lacks.</summary>
        public string GetTextValue(string key)
        {
            string value;
            return key != null && texts.TryGetValue(key, out value) ? value : null;
        }
    }
}
