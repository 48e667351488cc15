// Stands in for Smart Localization (SmartLocalization.LanguageManager, SmartCultureInfo and
// SmartLocalization.Editor.LocalizedText). The languages are TextAssets in Resources/:
// "Localization/Languages" is a JSON array of {"languageCode": "en-US", "englishName": "English"}
// (the first one is loaded at start) and "Localization/<languageCode>" a JSON object key -> text.
using System;
using System.Collections.Generic;
using System.Globalization;
using Newtonsoft.Json;
using UnityEngine;
using UnityEngine.UI;

namespace SmartLocalization
{
    public class SmartCultureInfo
    {
        public string languageCode;
        public string englishName;
    }

    public class LanguageManager : MonoBehaviour
    {
        private static LanguageManager instance;

        public Action<LanguageManager> OnChangeLanguage;

        private List<SmartCultureInfo> languages = new List<SmartCultureInfo>();
        private Dictionary<string, string> texts = new Dictionary<string, string>();

        public SmartCultureInfo CurrentlyLoadedCulture { get; private set; }

        public static LanguageManager Instance
        {
            get
            {
                if (instance == null)
                {
                    instance = new GameObject("LanguageManager").AddComponent<LanguageManager>();
                    TextAsset list = Resources.Load<TextAsset>("Localization/Languages");
                    if (list != null)
                        instance.languages = JsonConvert.DeserializeObject<List<SmartCultureInfo>>(list.text);
                    if (instance.languages.Count > 0)
                        instance.Load(instance.languages[0].languageCode);
                }
                return instance;
            }
        }

        public static bool HasInstance { get { return instance != null; } }

        public static void SetDontDestroyOnLoad()
        {
            DontDestroyOnLoad(Instance.gameObject);
        }

        public List<SmartCultureInfo> GetSupportedLanguages()
        {
            return languages;
        }

        /// <summary>
        /// Reads .NET's current UI culture, not Unity's Application.systemLanguage, which the
        /// plugin goes by. It tries the full name, then the two-letter code: a device culture of
        /// fr-CA with only fr listed finds fr, and with neither listed the result is null.
        /// </summary>
        public SmartCultureInfo GetDeviceCultureIfSupported()
        {
            CultureInfo device = CultureInfo.CurrentUICulture;
            return languages.Find(c => c.languageCode == device.Name)
                ?? languages.Find(c => c.languageCode == device.TwoLetterISOLanguageName);
        }

        /// <summary>
        /// Gives the neutral culture's English name, so fr-CA gives French. The plugin's version is
        /// static and reads Application.systemLanguage instead.
        /// </summary>
        public string GetSystemLanguageEnglishName()
        {
            CultureInfo device = CultureInfo.CurrentUICulture;
            return (device.IsNeutralCulture || device.Parent.Name == "" ? device : device.Parent).EnglishName;
        }

        public void ChangeLanguage(string languageCode)
        {
            if (Load(languageCode) && OnChangeLanguage != null)
                OnChangeLanguage(this);
        }

        public string GetTextValue(string key)
        {
            string value;
            return key != null && texts.TryGetValue(key, out value) ? value : null;
        }

        public List<string> GetAllKeys()
        {
            return new List<string>(texts.Keys);
        }

        private bool Load(string languageCode)
        {
            SmartCultureInfo culture = languages.Find(c => c.languageCode == languageCode);
            TextAsset asset = culture == null ? null : Resources.Load<TextAsset>("Localization/" + languageCode);
            if (asset == null)
            {
                Debug.LogError("LanguageManager: language not shipped: " + languageCode);
                return false;
            }
            texts = JsonConvert.DeserializeObject<Dictionary<string, string>>(asset.text);
            CurrentlyLoadedCulture = culture;
            return true;
        }
    }
}

namespace SmartLocalization.Editor
{
    // Shows the text of localizedKey in the Text on its GameObject; a missing key leaves the text as it is.
    public class LocalizedText : MonoBehaviour
    {
        public string localizedKey;

        private LanguageManager languageManager;

        private void Start()
        {
            languageManager = LanguageManager.Instance;
            languageManager.OnChangeLanguage += OnChangeLanguage;
            OnChangeLanguage(languageManager);
        }

        private void OnDestroy()
        {
            if (languageManager != null)
                languageManager.OnChangeLanguage -= OnChangeLanguage;
        }

        private void OnChangeLanguage(LanguageManager manager)
        {
            Text label = GetComponent<Text>();
            string value = manager.GetTextValue(localizedKey);
            if (label != null && value != null)
                label.text = value;
        }
    }
}
