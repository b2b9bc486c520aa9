using UnityEngine;


/// <summary>
/// Init reads the IoXML component from this same GameObject, so the requirement must stay.
/// </summary>
[RequireComponent(typeof(IoXML))]
public class MultiLanguageHelper : MonoBehaviour {

	public TextAsset[] languageFile; //TextAssets for each language that contain the same set of values labeled identically to make different versions of the game

	public string pathToLanguageFile = "Values"; //path where languageFiles of supported languages can be found. If there are no files for the language, default language is used.

	private IoXML ioXML;

	private bool systemLanguageSupported; //private var true if system language is supported

	private string languageToken; //language string like "EN" or "FR"

	
	private LanguageManager LM;

	private bool initFinished;// ensures that this is inited before it can be used

	public void Awake(){
		LM = FindObjectOfType(typeof(LanguageManager)) as LanguageManager;
	}


	// checks for file integrity and establishes pathanmes to files for the system language
	public void Init()
	{

		systemLanguageSupported = true;

		ioXML = GetComponent<IoXML>();



		// LM is set in Awake, so Init has to run after Awake, and a LanguageManager must exist in
		// the scene.
		languageToken = LM.GetLanguage().ToString();

		// For example, "Values" with token "FR" gives "Values_FR", and each file is then loaded
		// from Resources at "Values_FR/<asset name>".
		string path = pathToLanguageFile + "_" + languageToken;

		for (int i = 0; i < languageFile.Length; i++) {
			TextAsset file = Resources.Load(path + "/" + languageFile[i].name, typeof(TextAsset)) as TextAsset;

			if(file != null){

				// Swaps the inspector asset for the translated one. If a file is missing, the
				// default stays in that slot and the loop goes on with the rest.
				languageFile[i] = file;

			}else{
				systemLanguageSupported = false;
				Debug.Log("Systemsprache wird nicht unterstuetzt: Es fehlt Sprachdatei " + i + " (" + languageFile[i].name + ") erkannte Sprache: "+ languageToken);
			}
						
		}

		if (systemLanguageSupported) {
			// The path only changes when every file for the language was found.
			pathToLanguageFile = path;
		}
		
		initFinished = true;
		

	}




	/// <summary>
	/// Gets the sprachkennung, the token of the current language.
	/// </summary>
	/// <returns>The sprachkennung.</returns>
	public string getSprachkennung(){
		return LM.GetLanguage().ToString();
	}


	public bool isSystemLanguageSupported(){
		if (initFinished) {
			return systemLanguageSupported;
		}
		Debug.LogWarning("isSystemLanguageSupported called before init finished");
		return false;

	}

	/// <summary>
	/// Gets the text tied to id textKey in the language files.
	/// </summary>
	/// <returns>string containing the specified text</returns>
	public string getText(string textKey){
		// Before Init this returns null, so callers must handle a null text.
		if (initFinished) {
			return ioXML.getText(textKey, languageFile);
		}
		Debug.LogWarning("getText called before init finished");
		return null;

	}



}
