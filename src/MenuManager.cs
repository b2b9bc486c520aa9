/*
 * Owns the menu screens and decides which one is visible and which one receives input. menuList
 * holds one component per Menu value, indexed by the enum's int value. SetCurrentMenu activates
 * only the chosen menu, makes it the input target, pauses the old menu, resumes the new one and
 * notifies MenuChangedListeners. In the MENU game state this manager is registered with
 * InputManager and forwards every touch, button and back event to the current menu; in INGAME it
 * unregisters. It also drives the level flow: a level choice opens the loading menu and starts the
 * load.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuManager : MonoBehaviour, GameStateListener, InputListener {
	
	private MonoBehaviour[]  	menuList;
	private GameManager 		GM;
	private InputManager		IM;
	
	public Menu currentMenu = Menu.MENU_MAIN;
	public bool unLockAllLevels = false;
	
	
	private LevelSelector		currentLevelSelector;
	/// <summary>
	/// The menu that receives forwarded input. It is null until the first SetCurrentMenu in Start,
	/// which lets that first call pass the same-menu check.
	/// </summary>
	private InputListener		currentInputListener;
	
	private List<MenuChangedListener> menuChangedListenerList = new List<MenuChangedListener>();
					
	public enum Menu{
		MENU_MAIN = 0,
		MENU_INFO = 1,
		MENU_TUTORIAL = 2,
		MENU_LS = 3,
		MENU_LOADING = 4,
		MENU_PAUSE = 5,
		MENU_CREDITS = 6,
	}
	
	
	void Start () {
	
		GM = FindObjectOfType(typeof(GameManager)) as GameManager;
		GM.RegisterGameStateListener(this);
		
		IM = FindObjectOfType(typeof(InputManager)) as InputManager;
		
		// Seven slots, one for each Menu value from 0 to 6. Each slot must match its enum value,
		// because lookups cast the enum to int and then cast the entry to MenuListener,
		// InputListener or a concrete menu type.
		menuList = new MonoBehaviour[7];
		menuList[(int)Menu.MENU_MAIN] 		= FindObjectOfType(typeof(MenuMain)) as MenuMain;
		menuList[(int)Menu.MENU_INFO] 		= FindObjectOfType(typeof(MenuInfo)) as MenuInfo;
		menuList[(int)Menu.MENU_TUTORIAL] 	= FindObjectOfType(typeof(MenuTutorial)) as MenuTutorial;
		menuList[(int)Menu.MENU_LS] 		= FindObjectOfType(typeof(LevelSelection)) as LevelSelection;
		menuList[(int)Menu.MENU_LOADING]	= FindObjectOfType(typeof(MenuLoading)) as MenuLoading;
		menuList[(int)Menu.MENU_PAUSE] 		= FindObjectOfType(typeof(MenuPause)) as MenuPause;
		menuList[(int)Menu.MENU_CREDITS] 	= FindObjectOfType(typeof(MenuCredits)) as MenuCredits;
		
		
		// currentMenu already defaults to MENU_MAIN; as no input listener is set yet, this still
		// sets it and hides the other menus.
		SetCurrentMenu(Menu.MENU_MAIN, false);
	}
	
	
	public Object GetMenu(Menu menu){
		
		return menuList[(int)menu];
	}
	/// <summary>
	/// Example: going from MENU_MAIN to MENU_INFO runs MenuMain.OnMenuPause, makes slot 1 the input
	/// target and the only active object, and runs MenuInfo.OnMenuResume(true) if the game is in
	/// the MENU state. Listeners then hear MENU_INFO, and GM.FreeMemory is called.
	/// </summary>
	public void SetCurrentMenu(Menu menu, bool triggerMenuEvent = true){
		
		if(menu == currentMenu && currentInputListener != null) return;
		
		// With triggerMenuEvent false, as in Start, the old menu is not paused and the new one is
		// not resumed.
		if(triggerMenuEvent) ((MenuListener) menuList[(int)currentMenu]).OnMenuPause();
		
		currentMenu = menu;
		currentInputListener = (InputListener) menuList[(int)menu];
		
		for(int i = 0; i < menuList.Length; i++){
			
			if(i == (int)currentMenu){
				
				menuList[i].gameObject.SetActive(true);
				
			} else {
				
				menuList[i].gameObject.SetActive(false);
			}
		}
		
		// The new menu is resumed only while in the menu state; during play it waits for
		// OnGameStateChanged(MENU).
		if(GM.currentGameState == GameManager.GameState.MENU && triggerMenuEvent){
			((MenuListener) menuList[(int)currentMenu]).OnMenuResume(true);
		}
		
		// notify all listener about the menu change
		foreach(MenuChangedListener listener in menuChangedListenerList){
			listener.OnMenuChanged(currentMenu);
		}
		
		GM.FreeMemory();
	}
	
	
	public void SelectNextLevel(){
		
		GM.RemoveCurrentLevel();
		
		// The current level's number is passed as the index of the next selector; a null result
		// means there is no further level, which leads to the credits menu.
		LevelSelector nextLevelSelector = ((LevelSelection)menuList[(int)Menu.MENU_LS]).GetSelectorByIndex(currentLevelSelector.levelInfo.number);
		if(nextLevelSelector != null){
			
			// unlock the next level
			((LevelSelection)menuList[(int)Menu.MENU_LS]).NotifyNextLevelUnlocked(nextLevelSelector);
			OnLevelSelected(nextLevelSelector);
			
		} else {
			
			SetCurrentMenu(Menu.MENU_CREDITS, true);
		}
	}
	
	
		
	public void OnLevelSelected(LevelSelector levelSelector){
		
		// Locked levels are ignored entirely: there is no menu change and no load.
		if(levelSelector.levelInfo.isLocked) return;
		
		
		currentLevelSelector = levelSelector;
		// The level type is set from the level name before anything else. The loading menu is
		// shown and given the level's info, and only then does GM.LoadLevel begin the load.
		GM.setLevelType(GM.getLevelTypeForLevelName(levelSelector.levelInfo.name));
		
		
		SetCurrentMenu(Menu.MENU_LOADING);
		((MenuLoading)menuList[(int)Menu.MENU_LOADING]).SetLevelInfo(levelSelector.levelInfo);
	
		GM.LoadLevel(levelSelector.levelInfo.name);
	}
	
	
	/// <summary>
	/// Passes the finished load on to the loading menu, which then reveals its continue button.
	/// </summary>
	public void OnLevelLoaded(){
		
		((MenuLoading)menuList[(int)Menu.MENU_LOADING]).OnLevelLoaded();
	}
	
	
	public void RegisterMenuChangedListener(MenuChangedListener listener){
		
		// A listener is added at most once, so registering it again does not cause duplicate
		// notifications.
		if(!menuChangedListenerList.Contains(listener)){
			
			menuChangedListenerList.Add(listener);
		}
	}
	
	/**
	 * unregistrate the given menu changed listener
	 * @param listener - the menu changed listener object
	 */
	public void UnregisterMenuChangedListener(MenuChangedListener listener){
		
		if(menuChangedListenerList.Contains(listener)){
			menuChangedListenerList.Remove(listener);
		}
	}
	
	
	#region game states
	
	public void OnGameStateChanged(GameManager.GameState gameState){
		
		switch(gameState){
			
			case GameManager.GameState.MENU:					
				
				// Entering MENU makes this manager the input receiver again. It resumes the
				// current menu with isMenuSwitch false, which the main and pause menus use to play
				// their slide-in animations.
				IM.registrateInputListener(this);
				
				((MenuListener) menuList[(int)currentMenu]).OnMenuResume(false);
				break;
			
			case GameManager.GameState.INGAME:
				
				// Entering INGAME stops menu input and pauses the current menu; LOADING and all
				// other states change nothing.
				IM.unregistrateInputListener(this);
				
				((MenuListener) menuList[(int)currentMenu]).OnMenuPause();
				break;
			
			case GameManager.GameState.LOADING: break;
			default: break;
		}
	}
	
	public void OnLevelStateChanged(GameManager.LevelState levelState){
		
	}
	
	#endregion
	
	
	#region touch input events
	
	/// <summary>
	/// Each forwarded event goes to whichever menu SetCurrentMenu chose last.
	/// </summary>
	public void touchBegin( GameObject touchedObject, Vector3 pos){
		
		currentInputListener.touchBegin(touchedObject, pos);
	}
	public void touchEnd(int touchNr, GameObject touchedObject, Vector3 pos){
		
		currentInputListener.touchEnd(touchNr, touchedObject, pos);
	}
	public void touchClick(GameObject touchedObject, Vector3 pos){
		
		currentInputListener.touchClick(touchedObject, pos);
	}
	public void touchMove(Vector3 posDelta){
		
		currentInputListener.touchMove(posDelta);
	}
	public void multiTouchPinch(Vector3 posDelta){
		
		currentInputListener.multiTouchPinch(posDelta);
	}
	public void touchSwipe(Vector3 pos1, Vector3 pos2, float velocity){
		
		currentInputListener.touchSwipe(pos1, pos2, velocity);
	}
	
	
	#endregion
	
	
	#region GUI Button events
	
	public void touchGUIButton(GUIButton guiButton){
		
		currentInputListener.touchGUIButton(guiButton);
	}
	
	#endregion
	
	
	#region OnBackPressed pressed
	
	public void onBackPressed(){
		
		currentInputListener.onBackPressed();
	}
	
	#endregion
}
