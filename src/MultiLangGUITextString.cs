/*
 * Sets a GUIText's font, size and text from the current language, with the text looked up by the
 * textStringResource key.
 */
using UnityEngine;

public class MultiLangGUITextString : MonoBehaviour
{
	
	private LanguageManager LM;

	public Font fontDefault;
	public Font fontKorean;

	public string textStringResource;

	
	void Start ()
	{
		LM = FindObjectOfType (typeof(LanguageManager)) as LanguageManager;

		float pixelHeight = 55;
		if (LM.GetLanguage () == LanguageManager.Language.KO) {
			pixelHeight -= 15;
		}

		if (LM.GetLanguage () == LanguageManager.Language.FR) {
			pixelHeight -= 10;
		}

		if (LM.GetLanguage () == LanguageManager.Language.EN) {
			pixelHeight -= 6;
		}

		// Size scales with screen width from a 55 base reduced per language: EN gives 49, and on a
		// 640-wide screen floor(49 / 900 * 640) = 34.
		int fontSize = Mathf.FloorToInt (pixelHeight / 900.0f * Screen.width);
		guiText.fontSize = fontSize;

		if (LM.GetLanguage () == LanguageManager.Language.KO) {
			guiText.font = fontKorean;
		} else {
			guiText.font = fontDefault;
		}
		
		SetText (LM.GetLanguage ());
	}
	
	void SetText (LanguageManager.Language language)
	{
		guiText.text = LM.getText(textStringResource);
	}
}
