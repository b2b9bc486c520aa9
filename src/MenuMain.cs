/*
 * Main menu: its buttons lead to level selection, the tutorial and the info screen, or toggle
 * sound, and the back key opens an exit dialog. On Awake it may show a one-time performance
 * warning when DeviceHelper reports that the device misses the minimum requirements; accepting
 * stores a PlayerPrefs flag, declining quits the game. Each button tap plays the click sound first
 * and then goes to HandleGUIButtonClick.
 */
using UnityEngine;
using System.Collections;

public class MenuMain : MenuBase, InputListener, MenuListener {
	
	private MenuManager 		MM;
	private AudioManager		AM;
	private DialogManager		DM;
	
	private SoundGUIButton		soundBtn;
	private GUIButton[]			guiBtnList;
	
	public AudioClip 			audioClipButtonSlideIn;
	
	/// <summary>
	/// PlayerPrefs key that holds 1 once the performance warning was accepted; a missing key reads
	/// as 0, so the warning can still appear.
	/// </summary>
	public static string PREF_PERFORMANCE_DIALOG_WAS_SHOWN = "PREF_PERFORMANCE_DIALOG_WAS_SHOWN";
	
	void Awake () {
	
		MM = FindObjectOfType(typeof(MenuManager)) as MenuManager;
		AM = FindObjectOfType(typeof(AudioManager)) as AudioManager;
		DM = FindObjectOfType(typeof(DialogManager)) as DialogManager;
		
		soundBtn = GetComponentInChildren(typeof(SoundGUIButton)) as SoundGUIButton;
		guiBtnList =  GetComponentsInChildren<GUIButton>();
	
		checkPerformanceDialog();
	}
	
	/// <summary>
	/// Slides all buttons in with staggered delays: sound at 0, tutorial at 0.05, start at 0.1 and
	/// info at 0.15 seconds, any other button at 0. The coroutine does all its work before its
	/// single yield.
	/// </summary>
	private IEnumerator PlayGUIAnimIn(){
		
		AM.playSound(audioClipButtonSlideIn);
		
		for(int i = 0; i < guiBtnList.Length; i++){
			
			switch(guiBtnList[i].type){
			
				case GUIButton.Type.MENU_SOUND   : guiBtnList[i].PlayAnimIn(0.00f); break;
				case GUIButton.Type.MENU_TUTORIAL: guiBtnList[i].PlayAnimIn(0.05f); break;
				case GUIButton.Type.MENU_START   : guiBtnList[i].PlayAnimIn(0.1f);  break;
				case GUIButton.Type.MENU_INFO    : guiBtnList[i].PlayAnimIn(0.15f); break;
				default			: guiBtnList[i].PlayAnimIn(0.0f); break;
			}
		}
		
		yield return 0;
	}
	
	public void OnMenuPause(){
		
		OnRecycle();
	}
	
	public void OnMenuResume(bool isMenuSwitch){
		
		
		// isMenuSwitch is false when MenuManager resumes this menu after the game state changes to
		// MENU, so the slide-in plays then and not when arriving from another menu.
		if(!isMenuSwitch){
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
		
		AM.playDefaultGuiBtnClick();
		HandleGUIButtonClick(guiButton);
	}
	
	public void onBackPressed(){
		
		// The back key toggles: it opens the exit dialog if no dialog is showing, and otherwise
		// dismisses the one that is open.
		if(!DM.IsDialogShowing()){
			DM.ShowDialog(DialogType.EXIT, OnPositiveButtonClick, OnNegativButtonClick);
		} else {
            DM.Dismiss();
        }
	}
	
	
	public void checkPerformanceDialog(){
		
		bool performanceWarningShown = (PlayerPrefs.GetInt(PREF_PERFORMANCE_DIALOG_WAS_SHOWN, 0) == 1) ? true : false;
		
		if (!performanceWarningShown && !DeviceHelper.isDeviceFulfillMinRequirements()){
			
			if(!DM.IsDialogShowing()){
				DM.ShowDialog(DialogType.PERFORMANCE_WARNING, OnPositiveButtonClickPerformance, OnNegativButtonClickPerformance);
			} else {
            	DM.Dismiss();
        	}
		}
	}
	
	
	/// <summary>
	/// Button types not listed here do nothing, although the click sound has already played in
	/// touchGUIButton.
	/// </summary>
	private void HandleGUIButtonClick(GUIButton guiButton){
		
		switch(guiButton.type){
			
			case GUIButton.Type.MENU_START 		: MM.SetCurrentMenu(MenuManager.Menu.MENU_LS); break;
			case GUIButton.Type.MENU_SOUND 		: ((SoundGUIButton)guiButton).Switch(); break;
			case GUIButton.Type.MENU_TUTORIAL  	: MM.SetCurrentMenu(MenuManager.Menu.MENU_TUTORIAL);break;
			case GUIButton.Type.MENU_INFO 		: MM.SetCurrentMenu(MenuManager.Menu.MENU_INFO);break;
		}
	}
	
	
	public void OnPositiveButtonClick(){
		
		ExitGame();
	}
	public void OnNegativButtonClick(){
		
	}
	
	public void OnPositiveButtonClickPerformance(){
		
		// Storing 1 keeps checkPerformanceDialog from showing the warning again on later launches.
		PlayerPrefs.SetInt(PREF_PERFORMANCE_DIALOG_WAS_SHOWN, 1);
	}
	public void OnNegativButtonClickPerformance(){
		
		ExitGame();
	}
	
	/**
	 * exit game
	 */
    public void ExitGame()
    {
		StartCoroutine(exitGameCoroutine());
    }
	private IEnumerator exitGameCoroutine(){
		
		// Half-second delay, so the button click sound can finish before quitting.
		yield return new WaitForSeconds(0.5f);
		
		GameManager.ExitGame();
	}
}
