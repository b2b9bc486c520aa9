/*
 * The in-game pause menu, which the loading menu switches to when a level starts. Its buttons
 * resume, restart or quit the level, open the tutorial or toggle sound. A tap first disables input
 * and plays the click; PlayGUIAnimOut then slides the buttons out for resume, restart and quit,
 * waits, and hands the button to HandleGUIButtonClick, which acts and re-enables input. The back
 * key acts like the resume button.
 */
using UnityEngine;
using System.Collections;

public class MenuPause : MenuBase, InputListener, MenuListener {
	
	private GameManager 		GM;
	private MenuManager 		MM;
	private AudioManager		AM;
	private MenuTutorial		TM;
	
	private SoundGUIButton		soundBtn;
	private GUIButton[]			guiBtnList;
	
	public AudioClip 			audioClipButtonSlideIn;
	public AudioClip 			audioClipButtonSlideOut;
	
	/// <summary>
	/// False from a tap until its action has run, so taps during the 0.75 second slide-out are
	/// ignored.
	/// </summary>
	private bool				isInputEnabled = true; 
	
	
	void Start () {
	
		GM = FindObjectOfType(typeof(GameManager)) as GameManager;
		MM = FindObjectOfType(typeof(MenuManager)) as MenuManager;
		AM = FindObjectOfType(typeof(AudioManager)) as AudioManager;
		
		// Reads the tutorial menu from MenuManager's list, so MenuManager.Start must already have
		// filled that list.
		TM = (MenuTutorial) MM.GetMenu(MenuManager.Menu.MENU_TUTORIAL);
		
		soundBtn = GetComponentInChildren(typeof(SoundGUIButton)) as SoundGUIButton;
		guiBtnList =  GetComponentsInChildren<GUIButton>();
		
	}
	
	private void HandleGUIButtonClick(GUIButton guiButton){
		
		switch(guiButton.type){
			
			case GUIButton.Type.MENU_SOUND 		: ((SoundGUIButton)guiButton).Switch(); break;
			case GUIButton.Type.MENU_TUTORIAL  	: 
				
				// Tells the tutorial to return here on back instead of to the main menu.
				TM.SetPreviousMenu(MenuManager.Menu.MENU_PAUSE);
				MM.SetCurrentMenu(MenuManager.Menu.MENU_TUTORIAL);
				break;
			
			// Resume changes the game state to INGAME rather than switching menus.
			case GUIButton.Type.MENU_PAUSE_RESUME	: GM.OnGameStateChanged(GameManager.GameState.INGAME); break;
			case GUIButton.Type.MENU_PAUSE_RESTART 	:  
				
				GM.RestartLevel(); 
				
				break;
			case GUIButton.Type.MENU_PAUSE_QUIT  	: 
				
				GM.DisableCreditsSpecial();
				MM.SetCurrentMenu(MenuManager.Menu.MENU_LS);
				GM.RemoveCurrentLevel();
				
				break;
		}
		
		isInputEnabled = true;
	}
	
	/// <summary>
	/// Returns the first button of the given type, or null if there is none.
	/// </summary>
	private GUIButton GetGUIButtonByType(GUIButton.Type type){
		
		for(int i = 0; i < guiBtnList.Length; i++){
			
			if(guiBtnList[i].type == type) return guiBtnList[i];
		}
		
		return null;
	}
	
	/// <summary>
	/// The default call slides every button in, with delays of 0, 0.05, 0.1, 0.2 and 0.3 seconds
	/// for sound, tutorial, resume, restart and quit. With singleAnimation and a button given, only
	/// that button moves.
	/// </summary>
	private IEnumerator PlayGUIAnimIn(GUIButton guiButton = null, bool singleAnimation = false){
		
		AM.playSound(audioClipButtonSlideIn);
		
		if(singleAnimation && guiButton != null){
			
			guiButton.PlayAnimIn(0.0f);
			
		} else {
			
			for(int i = 0; i < guiBtnList.Length; i++){
				
				switch(guiBtnList[i].type){
					
					case GUIButton.Type.MENU_SOUND   		: guiBtnList[i].PlayAnimIn(0.00f); break;
					case GUIButton.Type.MENU_TUTORIAL		: guiBtnList[i].PlayAnimIn(0.05f); break;
					case GUIButton.Type.MENU_PAUSE_RESUME	: guiBtnList[i].PlayAnimIn(0.1f);  break;
					case GUIButton.Type.MENU_PAUSE_RESTART 	: guiBtnList[i].PlayAnimIn(0.2f);  break;
					case GUIButton.Type.MENU_PAUSE_QUIT  	: guiBtnList[i].PlayAnimIn(0.3f);  break;
					default						 			: guiBtnList[i].PlayAnimIn(0.0f);  break;
				}
			}
		}
		
		yield return 0;
	}
	private IEnumerator PlayGUIAnimOut(GUIButton guiButton, bool singleAnimation = false){
		
		// Sound and tutorial skip the slide-out and the wait. The coroutine then reaches no yield,
		// so their action runs inside the StartCoroutine call itself.
		if(guiButton != null && (guiButton.type == GUIButton.Type.MENU_PAUSE_RESUME || guiButton.type == GUIButton.Type.MENU_PAUSE_RESTART || guiButton.type == GUIButton.Type.MENU_PAUSE_QUIT)){
			
			AM.playSound(audioClipButtonSlideOut);
			
			if(singleAnimation){
				
				guiButton.PlayAnimOut(0.0f);
				
			} else {
				
				for(int i = 0; i < guiBtnList.Length; i++){
				
					guiBtnList[i].PlayAnimOut(0.0f);
				}
			}
			// Gives the slide-out time to play before the action runs.
			yield return new WaitForSeconds(0.75f);
		}
		
		HandleGUIButtonClick(guiButton);
	}
	
	public void OnMenuPause(){
		
		OnRecycle();
	}
	
	public void OnMenuResume(bool isMenuSwitch){
		
		// The click and the slide-in only play when the game state returns to MENU, not on a
		// switch from another menu such as the tutorial.
		if(!isMenuSwitch){
			
			AM.playDefaultGuiBtnClick();
			
			StartCoroutine(PlayGUIAnimIn());
		}
		
		soundBtn.Invalidate();
		OnBuild();
	}
	
	public void touchBegin(GameObject touchedObject, Vector3 pos){
		
		
	}
	public void touchEnd(int touchNr, GameObject touchedObject, Vector3 pos){
		
		
	}
	public void touchClick(GameObject touchedObject, Vector3 pos){
		
	}
	public void touchMove(Vector3 posDelta){
		
	}
	public void multiTouchPinch(Vector3 posDelta){
		
	}
	public void touchSwipe(Vector3 pos1, Vector3 pos2, float velocity){
		
	}
	
	public void touchGUIButton(GUIButton guiButton){
		
		if(!isInputEnabled) return;
		isInputEnabled = false;
		
		AM.playDefaultGuiBtnClick();
		
		StartCoroutine(PlayGUIAnimOut(guiButton));
	}
	
	public void onBackPressed(){
		
		touchGUIButton(GetGUIButtonByType(GUIButton.Type.MENU_PAUSE_RESUME));
	}
}
