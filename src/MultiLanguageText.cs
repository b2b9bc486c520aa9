/*
 * Sets the TextMesh font and renderer material to the Korean font when the language manager
 * reports Korean, otherwise to the default font, once in Awake.
 */
using UnityEngine;




public class MultiLanguageText : MonoBehaviour {

	public Font fontDefault; // default latin (UK) characters

	public Font fontKorean; // default korean (korea) characters

	private LanguageManager LM;

	private TextMesh text;



	void Awake () {
		LM = FindObjectOfType(typeof(LanguageManager)) as LanguageManager;

		text = GetComponent<TextMesh>();

		if (LM.GetLanguage() == LanguageManager.Language.KO) {
			text.font = fontKorean;
			renderer.material = fontKorean.material;
		}else{
			text.font = fontDefault;
			renderer.material = fontDefault.material;
		}

	}
	

	
}
