/*
 * A screen whose only action is to go back: a touch start anywhere, or the back key, plays the
 * default click and switches to the main menu. Pause and resume only recycle and rebuild the menu
 * through MenuBase.
 */
using UnityEngine;

public class MenuInfo : MenuBase, InputListener, MenuListener {
	
	private MenuManager 		MM;
	private AudioManager		AM;
	
	
	void Start () {
	
		MM = FindObjectOfType(typeof(MenuManager)) as MenuManager;
		AM = FindObjectOfType(typeof(AudioManager)) as AudioManager;
	}
	
	public void OnMenuPause(){
		
		OnRecycle();
	}
	
	public void OnMenuResume(bool isMenuSwitch){
		
		OnBuild();
	}
	
	public void touchBegin(GameObject touchedObject, Vector3 pos){
		
		onBackPressed();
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
		
	}
	public void onBackPressed(){
		
		AM.playDefaultGuiBtnClick();
		// MenuManager.SetCurrentMenu first pauses this menu, which runs OnRecycle, and then
		// activates the main menu.
		MM.SetCurrentMenu(MenuManager.Menu.MENU_MAIN);
	}
}
