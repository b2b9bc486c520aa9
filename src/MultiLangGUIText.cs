/*
 * Scales a GUITexture to the screen height as GUIButton does, then shows the first texture whose
 * name contains an underscore plus the current language code.
 */
using UnityEngine;

public class MultiLangGUIText : MonoBehaviour
{
	LanguageManager LM;
	public Texture2D[] MultiLanguageTextures;

	void Start ()
	{
		LM = FindObjectOfType(typeof(LanguageManager)) as LanguageManager;

		float heightScaleFactor = Screen.height / 568f;
		guiTexture.pixelInset = new Rect(
			guiTexture.pixelInset.x * heightScaleFactor, 
			guiTexture.pixelInset.y + (guiTexture.pixelInset.height  - guiTexture.pixelInset.height * heightScaleFactor) / 2, 
			guiTexture.pixelInset.width * heightScaleFactor, 
			guiTexture.pixelInset.height * heightScaleFactor);

		SetTexture(LM.GetLanguage());
	}

	void SetTexture (LanguageManager.Language language)
	{
		foreach (Texture2D texture in MultiLanguageTextures) {
			// The match ignores case, so language EN selects a texture named like start_en; with
			// no match the texture stays as set.
			if (texture.name.ToUpper ().Contains ("_" + language.ToString ().ToUpper ())) {
				guiTexture.texture = texture;
				break;
			}
		}
	}
}
