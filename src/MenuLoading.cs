/*
 * Shows the title and description of the level being loaded and, once MenuManager passes on the
 * end of the load, swaps the load button for a continue button. The calls run in order:
 * SetLevelInfo, then OnLevelLoaded, whose coroutine finally sets isLevelLoaded. After that, a
 * touch end anywhere or the continue button starts the level and switches to the pause menu.
 * isLevelLoaded makes sure this start happens only once per load.
 */
using UnityEngine;
using System.Collections;

public class MenuLoading : MenuBase, InputListener, MenuListener {
	
	private GameManager   		GM;
	private MenuManager			MM;
	private AudioManager		AM;
	private LanguageManager		LM;

	private GUIButton			btnLoad;
	private GUIButton			btnContine;
	
	public LevelSelection.LevelInfo levelInfo;			
	
	private TextMesh 			textTitle;
	private TextMesh			textDescription;
	
	/// <summary>
	/// True from the moment the continue button has slid in until the first start request; both
	/// touchEnd and the continue button check it.
	/// </summary>
	private bool				isLevelLoaded;
	
	
	public AudioClip 			audioClipButtonSlideIn;
	
	
	void Awake () {
	
		GM = FindObjectOfType(typeof(GameManager)) as GameManager;
		MM = FindObjectOfType(typeof(MenuManager)) as MenuManager;
		AM = FindObjectOfType(typeof(AudioManager)) as AudioManager;
		LM = FindObjectOfType(typeof(LanguageManager)) as LanguageManager;
		
		// Children are taken in hierarchy order: the first GUIButton is the load button and the
		// second the continue button. Likewise the first TextMesh is the title and the second the
		// description, which show "none" until SetLevelInfo runs.
		GUIButton[] guiBtnList = GetComponentsInChildren<GUIButton>();
		if(guiBtnList.Length > 1){
			btnContine = guiBtnList[1];
			btnLoad = guiBtnList[0];
		}
		btnContine.SetIsStateAnimated(false);
		btnLoad.SetIsStateAnimated(false);
		
		
		TextMesh[] textMeshList = GetComponentsInChildren<TextMesh>();
		if(textMeshList.Length > 1){
			textTitle = textMeshList[0];
			textDescription = textMeshList[1];
			textTitle.text = "none";
			textDescription.text = "none";
		}
	}
	
	void Start(){
		
		btnContine.gameObject.SetActive(false);
	}
	
	public void SetLevelInfo(LevelSelection.LevelInfo levelInfo){
		
		this.levelInfo = levelInfo;
		
		if(textTitle != null && textTitle != null){
			
			// The title joins the localized label, a space and the level number, so level 3 ends
			// in " 3"; the description uses the level name as its text key.
			textTitle.text = LM.getText("label_level")+" "+levelInfo.number;
			textDescription.text = LM.getText(levelInfo.name);
		}
	}
	
	public void OnLevelLoaded(){
		
		StartCoroutine(SwitchStateAfterSleep(1.0f));
	}
	private void StartLoadedLevel(){
		
		// Cleared at once, so a second tap, or a later touch on a reused loading screen, cannot
		// start the level again.
		if(!isLevelLoaded) return;
		isLevelLoaded = false;
		StartCoroutine(StartLoadedLevelAfterSleep(0.1f));
	}
	/// <summary>
	/// Waits one second after the load, plays the level's video if it has one, then slides the load
	/// button out and, half a second later, the continue button in. Only at the very end does the
	/// level become startable.
	/// </summary>
	private IEnumerator SwitchStateAfterSleep(float seconds){
		
		yield return new WaitForSeconds(seconds);
		
		if(levelInfo.hasVideo){
			
			Handheld.PlayFullScreenMovie(levelInfo.videoPath, Color.black, FullScreenMovieControlMode.CancelOnInput);
			
			yield return new WaitForSeconds(1.0f);
		}
		
		btnLoad.PlayAnimOut();
		yield return new WaitForSeconds(0.5f);
		AM.playSound(audioClipButtonSlideIn);
		
		btnContine.gameObject.SetActive(true);
		btnContine.PlayAnimIn(0.0f);
		
		isLevelLoaded = true;
	}
	private IEnumerator StartLoadedLevelAfterSleep(float seconds){
		
		yield return new WaitForSeconds(seconds);
		
		// The level is started before the switch to the pause menu, so the pause menu is the
		// current menu while the game runs.
		GM.OnStartLevel();
		
		btnContine.gameObject.SetActive(false);
		btnLoad.Reset();
		
		MM.SetCurrentMenu(MenuManager.Menu.MENU_PAUSE);
	}
	
	public void OnMenuPause(){
		
		OnRecycle();
	}
	
	public void OnMenuResume(bool isMenuSwitch){
		
		OnBuild();
	}
	
	public void touchBegin(GameObject touchedObject, Vector3 pos){
		
	}
	public void touchEnd(int touchNr, GameObject touchedObject, Vector3 pos){
		
		if(isLevelLoaded){
			StartLoadedLevel();
		}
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
		
		if(guiButton.type == GUIButton.Type.MENU_LOADING_CONTINUE){
			
			AM.playDefaultGuiBtnClick();
			StartLoadedLevel();
		}
	}
	public void onBackPressed(){
		
	}
}
