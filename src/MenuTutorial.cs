/*
 * A paged tutorial. At Start it builds one page per prefab under a new Pager object, fills each
 * page's two texts from localized keys, and hands touch input to the Pager, which reports slides
 * back so that a sound plays. The back button or key resets the pager and returns to previuosMenu,
 * which the pause menu sets before opening this menu and which otherwise stays MENU_MAIN.
 */
using UnityEngine;
using System.Collections.Generic;

public class MenuTutorial : MenuBase, InputListener, MenuListener, Pager.PagerListener {
	
	private MenuManager 		MM;
	private CameraManager		CM;
	private AudioManager		AM;
	private LanguageManager		LM;
	
	private Pager				pager;
	private PageIndicator 		pageIndicator;
	
	public AudioClip 			audioClipSlidePage;
	
	private float				screenAspect;
	
	public List<GameObject>		pagePrefabList = new List<GameObject>();
	
	/// <summary>
	/// Defaults to MENU_MAIN, the enum's zero value, and is set back to it after each return.
	/// </summary>
	private MenuManager.Menu 	previuosMenu;
	
	
	void Start () {
		
		MM = (MenuManager)		FindObjectOfType(typeof(MenuManager));
		CM = (CameraManager) 	FindObjectOfType(typeof(CameraManager));
		AM = (AudioManager) 	FindObjectOfType(typeof(AudioManager));
		LM = (LanguageManager) FindObjectOfType(typeof(LanguageManager));
		
		// Uses the first PageIndicator whose menuType is MENU_TUTORIAL; if none matches,
		// pageIndicator stays null when it is passed to the pager.
		PageIndicator[] pageIndicators = FindObjectsOfType(typeof(PageIndicator)) as PageIndicator[];
		foreach(PageIndicator pI in pageIndicators){
			
			if(pI.menuType == MenuManager.Menu.MENU_TUTORIAL){
				
				pageIndicator = pI;
				break;
			}
		}
		
		GameObject pgr = new GameObject();
		pgr.name = "Pager";
		pgr.transform.parent = transform;
		pgr.gameObject.layer = GameManager.LAYER_MENU;
		
		// Needs at least one prefab: the first prefab's position, moved by half a page in x and in
		// y, anchors all pages.
		Vector3 startPos = pagePrefabList[0].transform.position;
		startPos += new Vector3(Pager.PAGE_WIDTH / 2, 0, 0);
		startPos += new Vector3(0, Pager.PAGE_HEIGHT/2, 0);
		
		// Width over height, so 1920 by 1080 gives 1.78; GetPagePosition uses it to space the
		// pages.
		screenAspect = (float)Screen.width/Screen.height;
		
		for(int i = 0; i < pagePrefabList.Count; i++){
			
			CreatePage(i, startPos, pgr.transform);
		}
		
		pager = pgr.AddComponent<Pager>();
		
		pager.Init(pagePrefabList.Count, pageIndicator, CM.GetCamera(CameraManager.CAMERA_MENU));
		pager.SetPagerListener(this);
	}
	
	private void CreatePage(int page, Vector3 startPosition, Transform parent){
		
		GameObject go = Instantiate(pagePrefabList[page], startPosition + GetPagePosition(page), Quaternion.identity) as GameObject;
		go.transform.parent = parent;
		
		TextMesh[] textMeshList =  go.GetComponentsInChildren<TextMesh>();
		if(textMeshList.Length > 1){
			
			// The keys count pages from 1, so page 0 uses tutorial_slide_01_text_01 and
			// tutorial_slide_01_text_02. Pages with fewer than two TextMesh children keep their
			// prefab text.
			textMeshList[0].text = LM.getText("tutorial_slide_0"+(page+1)+"_text_01");
			textMeshList[1].text = LM.getText("tutorial_slide_0"+(page+1)+"_text_02");
		}
	}
	
	private Vector3 GetPagePosition(int page){
		
		// Each page sits one screen width further right, measured as aspect times page height;
		// with an aspect of 1.78, page 2 is offset by 3.56 page heights.
		return new Vector3(page * screenAspect * Pager.PAGE_HEIGHT, 0, 0);
	}
	
	
	public void SetPreviousMenu(MenuManager.Menu previuosMenu){
		
		this.previuosMenu = previuosMenu;
	}
	
	
	#region MenuManager.MenuListener
	
	public void OnMenuPause(){
		
		OnRecycle();
	}
	
	public void OnMenuResume(bool isMenuSwitch){
		
		OnBuild();
	}
	
	#endregion
	
	
	#region Pager.PagerListener
	
	public void onPageChanged(int page){
		
	}
	
	public void onSlide() {
		AM.playSound(audioClipSlidePage);
	}
	
	public void onReset() {
		
	}
	
	#endregion
	
	
	#region InputListener
	
	public void touchBegin( GameObject touchedObject, Vector3 pos){
		
		pager.touchBegin(touchedObject, pos);
	}
	public void touchEnd(int touchNr, GameObject touchedObject, Vector3 pos){
		
		pager.touchEnd(touchNr, touchedObject, pos);
	}
	public void touchClick(GameObject touchedObject, Vector3 pos){
		
		pager.touchClick(touchedObject, pos);
	}
	public void touchMove(Vector3 posDelta){
		
		pager.touchMove(posDelta);
	}
	public void multiTouchPinch(Vector3 posDelta){
		
	}
	public void touchSwipe(Vector3 pos1, Vector3 pos2, float velocity){
		
		pager.touchSwipe(pos1, pos2, velocity);
	}
	
	public void touchGUIButton(GUIButton guiButton){
		
		if(guiButton.type == GUIButton.Type.MENU_BACK){
			
			onBackPressed();
		}
	}
	
	public void onBackPressed(){
		
		AM.playDefaultGuiBtnClick();
		
		pager.Reset(false);
		MM.SetCurrentMenu(previuosMenu);
		previuosMenu = MenuManager.Menu.MENU_MAIN;
	}
	
	#endregion
}
