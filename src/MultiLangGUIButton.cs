/*
 * A GUIButton that does the base rescaling in Awake, since its Start override replaces it, then
 * picks the first texture whose name contains an underscore plus the language code.
 */
using UnityEngine;

public class MultiLangGUIButton : GUIButton
{

	private LanguageManager LM;

	public Texture2D[] MultiLanguageTextures;

	void Awake ()
	{
		base.Start ();
	}

	protected override void Start ()
	{
		LM = FindObjectOfType (typeof(LanguageManager)) as LanguageManager;
		SetTexture (LM.GetLanguage ());
	}

	void SetTexture (LanguageManager.Language language)
	{
		foreach (Texture2D texture in MultiLanguageTextures) {
			if (texture.name.ToUpper ().Contains ("_" + language.ToString ().ToUpper ())) {
				guiTexture.texture = texture;
				break;
			}
		}
	}
}
