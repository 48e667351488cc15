/*
 * Keeps one persistent object that wraps LanguageManager. It picks the starting language and saves
 * the user's choice under a PlayerPrefs key. The first Instance access creates the object, loads
 * the saved or device language, and forwards the library's language-change event to
 * OnChangeLanguage. The two SaveNextAvailableLanguage overloads store a choice, either the next
 * supported language in the list or one matched from a string.
 */
using UnityEngine;
using System.Collections.Generic;

namespace SmartLocalization
{
	public class MANLocalizationManager : MonoBehaviour 
	{
		LanguageManager languageManager;
		private static MANLocalizationManager _instance;

		/// <summary>
		/// Starting with an empty handler lets the forwarder invoke the event without a null check.
		/// </summary>
		public System.Action<LanguageManager> OnChangeLanguage = (a) => {};
		private string keyForSaving = "currentlyLanguageCode";

		public static MANLocalizationManager Instance
		{
			get
			{
				if (_instance == null)
				{
					GameObject go = new GameObject("_localizationManager");
					_instance = go.AddComponent<MANLocalizationManager>();

					_instance.languageManager = LanguageManager.Instance;
					LanguageManager.SetDontDestroyOnLoad();
					// The language is applied before the change event is wired, so this first load
					// does not reach OnChangeLanguage listeners.
					_instance.languageManager.ChangeLanguage(_instance.LoadLanguageCode());
					_instance.languageManager.OnChangeLanguage += delegate(LanguageManager lang)
					{
						_instance.OnChangeLanguage(lang);
					};
					DontDestroyOnLoad(go);
				}
				return _instance;
			}
		}
		
		public void Refresh()
		{
			// Re-applies whatever LoadLanguageCode picks now, which is normally the saved code.
			_instance.languageManager.ChangeLanguage(_instance.LoadLanguageCode());
		}
		
		public  List<string> currentlyLanguageDatabase
		{
			get{
				return LanguageManager.Instance.GetAllKeys();
			}
		}

		public string currentlyLanguageCode
		{
			get{
				return languageManager.CurrentlyLoadedCulture.languageCode;
			}
		}

		public void SaveNextAvailableLanguage(bool apply = false){
			List<SmartCultureInfo> siList = languageManager.GetSupportedLanguages();
			// Cycles through the supported list, falling back to the first entry. With en, de and
			// fr and fr current, the result is en; with de current it is fr.
			string newLang = siList[0].languageCode;

			for(int i = 0; i < siList.Count; i++){
				if (siList[i].languageCode == currentlyLanguageCode && i < siList.Count-1){
					newLang = siList[++i].languageCode;
					break;
				}
			}

			SaveLanguageCode(newLang);
			if (apply) languageManager.ChangeLanguage(newLang);
		}

		public void SaveNextAvailableLanguage(string language){
			UnityEngine.Debug.Log(language);

			List<SmartCultureInfo> siList = languageManager.GetSupportedLanguages();

			for (int i = 0; i < siList.Count; i++) 
			{
				// Matching is by substring and does not stop at the first hit, so when several
				// codes match, the last one stays applied and saved.
				if(language.Contains(siList[i].languageCode))
				{
					SaveLanguageCode(siList[i].languageCode);
					languageManager.ChangeLanguage(siList[i].languageCode);
				}
			}
		}

		private string LoadLanguageCode(){
			string def = "en-US";
			string lang = def;

			// Priority order: the saved code, then the device culture if supported, then a
			// supported language whose English name contains the system language name (the last
			// match wins), otherwise en-US.
			if (PlayerPrefs.HasKey(keyForSaving)){
				lang = PlayerPrefs.GetString(keyForSaving);
			} else {
				var languageInfo = languageManager.GetDeviceCultureIfSupported();
				if (languageInfo != null){
					lang = languageInfo.languageCode;
				} else {
					var deviceLanguage = LanguageManager.Instance.GetSystemLanguageEnglishName();

					foreach(var a in LanguageManager.Instance.GetSupportedLanguages()){
						if(a.englishName.Contains(deviceLanguage)){
							lang = a.languageCode;
						}
					}
				}
			}

			return lang;
		}

		private void SaveLanguageCode(string languageCode){
			PlayerPrefs.SetString(keyForSaving, languageCode);
		}

		public string GetWord(string key){
			// Missing keys give an empty string rather than null.
			return languageManager.GetTextValue(key) ?? string.Empty;
		}
	}
}
