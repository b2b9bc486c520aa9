/*
 * Chooses the game language and forwards text lookups to a helper that it finds and initialises in
 * Awake. If the inspector debug flag is set, it returns the debug language. Otherwise it maps
 * German, Spanish, French and Korean system languages to their codes, and every other language
 * falls back to English.
 */
using UnityEngine;

public class LanguageManager : MonoBehaviour {
	
	public enum Language {DE, EN, ES, FR, KO};

	public static string PREF_LANGUAGE;
	
	private MultiLanguageHelper LH;
	
	public bool useDebugLanguage;
	public Language debugLanguage;
	
	void Awake () {
		LH = FindObjectOfType(typeof(MultiLanguageHelper)) as MultiLanguageHelper;
		LH.Init();
	}
	
	public Language GetLanguage()
	{
		if(useDebugLanguage)
		{
			return debugLanguage;
		}
		return GetLanguageBySystem();
	}
	
	private Language GetLanguageBySystem()
	{
		if(Application.systemLanguage == SystemLanguage.German)
		{
			return Language.DE;
		}
		else if(Application.systemLanguage == SystemLanguage.Spanish)
		{
			return Language.ES;
		}
		else if(Application.systemLanguage == SystemLanguage.French)
		{
			return Language.FR;
		}
		else if(Application.systemLanguage == SystemLanguage.Korean)
		{
			return Language.KO;
		}
		return Language.EN;
	}
	
	public string getText(string textKey)
	{
		return LH.getText(textKey);
	}
}
