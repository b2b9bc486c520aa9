/*
 * Builds the level-selection menu. In Awake it reads level entries from an XML asset, marks each
 * one locked or unlocked against a count stored in PlayerPrefs, and places one selector prefab per
 * level in a paged grid under a Pager object it creates. Input events it receives as an
 * InputListener go on to the pager, and a touch down and a click on a selector's sprite press it
 * and then hand the level to the menu manager. Pager callbacks jiggle the current page's items,
 * play sounds or reset animations. Resuming the menu opens the page that holds the highest
 * unlocked level.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Xml;

public class LevelSelection : MenuBase,InputListener, MenuListener, Pager.PagerListener
{
	/// <summary>
	/// PlayerPrefs key for the count of unlocked levels; it is read in Init and written each time a
	/// further level is unlocked.
	/// </summary>
	public static string PREF_UNLOCKED_LEVEL_COUNT = "PREF_UNLOCKED_LEVEL_COUNT";
	/// <summary>
	/// Ten items on five columns give two rows per page; the start position, page count and grid
	/// math all depend on these values.
	/// </summary>
	public static int	SELECTOR_PAGE_ITEM_COUNT = 10;
	public static int SELECTOR_PAGE_COLUMNS = 5;
	
	public TextAsset xmlFile;
	private XmlDocument xmlDoc;
	
	private CameraManager CM;
	private MenuManager MM;
	private AudioManager AM;
	
	private List<LevelInfo> levelInfoList = new List<LevelInfo>();
	
	private Pager pager;
	private PageIndicator pageIndicator;
	
	private List<LevelSelector> levelSelectorList = new List<LevelSelector>();
	
	public GameObject selectorPrefab;
	
	private GameObject selectorPager;	
	
	private Vector3 selectorStartPosition;
	private float screenAspect;
	private float spacingSelector = 2.5f;
	
	private int unlockedLevelCount;
	
	[System.SerializableAttribute]
	public class LevelInfo{
		public string name;
		public int number;
		public string description;
		public bool hasVideo;
		public string stage;
		public string videoPath;
		public bool isLocked;
	}
	
	public AudioClip audioClipSlidePage;
	public AudioClip audioClipJiggle;
	
	//-------------------------------------------------------------------
	// Mono
	//-------------------------------------------------------------------
	
	void Awake () {
		Init();
	}
	
	void Init()
	{	
		CM = FindObjectOfType(typeof(CameraManager)) as CameraManager;
		MM = FindObjectOfType(typeof(MenuManager)) as MenuManager;
		AM = FindObjectOfType(typeof(AudioManager)) as AudioManager;
		
		// Read before the XML is parsed, because GetLevelInfo compares each level number against
		// it.
		unlockedLevelCount = ReadUnlockedLevelCount();
		
		//---get pageIndicator---
		PageIndicator[] tmpPageIndicators = FindObjectsOfType(typeof(PageIndicator)) as PageIndicator[];
		// Keeps the first indicator whose menu type is the level-selection menu; if none matches,
		// the pager receives a null indicator.
		foreach(PageIndicator tmpPageIndicator in tmpPageIndicators)
		{
			if(tmpPageIndicator.menuType == MenuManager.Menu.MENU_LS){
				pageIndicator = tmpPageIndicator;
				break;
			}
		}
		
		//---loading XML---
		xmlDoc = new XmlDocument();
		xmlDoc.LoadXml(xmlFile.text);
		// Every element named level, at any depth, becomes one LevelInfo in document order, and
		// selectors are created in that same order, so list index and selector index match.
		XmlNodeList levelNodes = xmlDoc.GetElementsByTagName("level");
		foreach (XmlNode levelNode in levelNodes)
		{
			levelInfoList.Add(GetLevelInfo(levelNode));
		}
		
		//--- level selector / pager creation
		selectorPager = new GameObject();
		selectorPager.name = "Pager";
		selectorPager.transform.parent = transform;
		selectorPager.gameObject.layer = GameManager.LAYER_MENU;
		
		selectorStartPosition = selectorPrefab.transform.position;
		// With five columns and spacing 2.5, the span between the first and last column centres is
		// 10 tile sizes, so x moves by half a page width minus 5 tile sizes.
		selectorStartPosition += new Vector3(Pager.PAGE_WIDTH/2 - GameManager.TILE_SIZE/2f * spacingSelector * (SELECTOR_PAGE_COLUMNS - 1), 0,0);	// left outside x-axis
		// With two rows, y rises by the page height divided by 1.75 plus 1.25 tile sizes, because
		// rows are then placed downward from this point.
		selectorStartPosition += new Vector3(0, Pager.PAGE_HEIGHT/1.75f + GameManager.TILE_SIZE/2f * spacingSelector * (Mathf.CeilToInt((float)SELECTOR_PAGE_ITEM_COUNT / SELECTOR_PAGE_COLUMNS) - 1), 0);	// left above y-axis
		
		
		// Rounded up, so 23 levels give 3 pages, the last holding three selectors.
		int tmpPageCount = Mathf.CeilToInt((float)levelInfoList.Count / SELECTOR_PAGE_ITEM_COUNT);
		
		// GetSelectorPosition uses this to offset whole pages, so it must be set before any
		// selector is created.
		screenAspect = (float)Screen.width / Screen.height;
		
		for(int i = 0; i < levelInfoList.Count; i++)
		{
			CreateLevelSelector(i, levelInfoList[i]);
		}
		
		// The pager is added only after every selector is parented under selectorPager.
		pager = selectorPager.AddComponent<Pager>();
		pager.Init(tmpPageCount, pageIndicator, CM.GetCamera(CameraManager.CAMERA_MENU));
		pager.SetPagerListener(this);
	}
	
	//---read XML
	LevelInfo GetLevelInfo(XmlNode node)
	{
		LevelInfo tmpLevelInfo = new LevelInfo();
		foreach (XmlNode child in node)
		{
			if(child.Name == "xmlpath"){
				// The name keeps only the text before the first dot, so "forest_3.xml" gives
				// "forest_3".
				tmpLevelInfo.name = child.InnerText.Split(new char[]{"."[0]})[0];
			}
			else if(child.Name == "number"){
				// int.Parse throws on text that is not a number, which aborts the rest of Init.
				tmpLevelInfo.number = int.Parse(child.InnerText);
			}
			else if(child.Name == "description"){
				tmpLevelInfo.description = child.InnerText;
			}
			else if(child.Name == "hasVideo"){
				// Only a case-insensitive "yes" counts as true; any other text, or a missing
				// element, leaves false.
				tmpLevelInfo.hasVideo = child.InnerText.ToLower().Equals("yes");
			}				
			else if(child.Name == "stage"){
				tmpLevelInfo.stage = child.InnerText;
			}
			else if(child.Name == "videoPath"){
				tmpLevelInfo.videoPath = child.InnerText;
			}
		}
		
		// Levels numbered above the stored count are locked; with a count of 1, only level 1 is
		// open.
		tmpLevelInfo.isLocked = tmpLevelInfo.number > unlockedLevelCount ? true : false;
		
		// easter egg
		if(MM.unLockAllLevels)
		{
			tmpLevelInfo.isLocked = false;	
		}
		
		return tmpLevelInfo;
	}
	
	//---create level selector item 
	void CreateLevelSelector(int index,LevelInfo levelInfo)
	{
		// The position comes from the level's number, not from its index, so placement follows the
		// numbering even if the XML order differs.
		GameObject selector =  Instantiate(selectorPrefab, GetSelectorPosition(levelInfo), Quaternion.identity) as GameObject;
		LevelSelector tmpLevelSelector = selector.GetComponent<LevelSelector>();
		levelSelectorList.Add(tmpLevelSelector);
		tmpLevelSelector.transform.parent = selectorPager.transform;
		tmpLevelSelector.Init(levelInfo, CM.GetCamera(CameraManager.CAMERA_MENU));
	}
	
	//---calculate level selector position
	Vector3 GetSelectorPosition(LevelInfo levelInfo)
	{
		Vector3 tmpSelectorPosition = selectorStartPosition;
		
		int tmpPageIndex		= (levelInfo.number - 1) / SELECTOR_PAGE_ITEM_COUNT;
		int tmpRowIndex			= (levelInfo.number - 1 - tmpPageIndex*SELECTOR_PAGE_ITEM_COUNT) / SELECTOR_PAGE_COLUMNS;	
		// Example for level 13: page (13-1)/10 = 1, remainder 2, row 2/5 = 0, column 2%5 = 2.
		int tmpColumnIndex		= (levelInfo.number - 1 - tmpPageIndex*SELECTOR_PAGE_ITEM_COUNT) % SELECTOR_PAGE_COLUMNS;
		
		// Each page shifts x by screenAspect times the page height, and each column adds 2.5 tile
		// sizes.
		tmpSelectorPosition.x	+= tmpPageIndex*screenAspect*Pager.PAGE_HEIGHT + tmpColumnIndex * spacingSelector * GameManager.TILE_SIZE;
		// Rows are laid out downward from the start position.
		tmpSelectorPosition.y	+= tmpRowIndex * spacingSelector * GameManager.TILE_SIZE * -1;
		
		return tmpSelectorPosition;
	}


	public LevelSelector GetSelectorByIndex(int index)
	{
		// An index past the last selector returns null.
		if(index < levelSelectorList.Count)
		{
			return levelSelectorList[index];
		}
		return null;
	}

	public void NotifyNextLevelUnlocked(LevelSelector nextSelector)
	{
		// Only a locked selector raises the count, so a repeated notification for the same level
		// unlocks it once.
		if(nextSelector.levelInfo.isLocked)
		{
			// The count grows by one rather than being set to the level's number, and it is saved
			// straight away.
			unlockedLevelCount++;
			CommitUnlockedLevelCount(unlockedLevelCount);
			nextSelector.levelInfo.isLocked = false;
			nextSelector.NotifyLockedStateChanged();
		}
	}

	
	private void CommitUnlockedLevelCount(int count)
	{
		PlayerPrefs.SetInt(PREF_UNLOCKED_LEVEL_COUNT,count);
	}
	
	private int ReadUnlockedLevelCount()
	{
		// A missing key gives 1, and a stored 0 is also read as 1, so level 1 is always reachable.
		return PlayerPrefs.GetInt(PREF_UNLOCKED_LEVEL_COUNT,1) == 0 ? 1 : PlayerPrefs.GetInt(PREF_UNLOCKED_LEVEL_COUNT,1);
	}

	
	public void onPageChanged(int page)
	{
		// Jiggle and sound happen only if the pager reports that it is scrolling when the page
		// changes.
		if(pager.IsScrolling())
		{
			for(int i = 0; i < SELECTOR_PAGE_ITEM_COUNT; i++)
			{
				// The last page may hold fewer than ten selectors; slots past the end of the list
				// are skipped.
				if((page * SELECTOR_PAGE_ITEM_COUNT + i) < levelSelectorList.Count)
				{
					levelSelectorList[page * SELECTOR_PAGE_ITEM_COUNT +i].Jiggle();
				}
			}
			AM.playSound(audioClipJiggle);
		}
	}
	
	public void onSlide()
	{
		AM.playSound(audioClipSlidePage);
	}

	public void onReset()
	{
		// Resets the animation of each selector on the current page, using the same bounds check
		// as onPageChanged.
		for(int i = 0; i < SELECTOR_PAGE_ITEM_COUNT; i++)
		{
			if((pager.GetCurrentPage() * SELECTOR_PAGE_ITEM_COUNT + i) < levelSelectorList.Count)
			{
				levelSelectorList[pager.GetCurrentPage() * SELECTOR_PAGE_ITEM_COUNT +i].Reset();
			}
		}

	}
	
	public void OnMenuPause()
	{
		OnRecycle();
	}
	
	public void OnMenuResume(bool isMenuSwitch)
	{
		OnBuild();

		// Opens the page that holds the highest unlocked level. Example: count 10 gives page 0 and
		// count 11 gives page 1.
		int tmpMenuPage = (unlockedLevelCount % SELECTOR_PAGE_ITEM_COUNT == 0 ? unlockedLevelCount - 1 : unlockedLevelCount) / SELECTOR_PAGE_ITEM_COUNT;
		// The page is changed only when the pager is not already showing it.
		if(pager.GetCurrentPage() != tmpMenuPage)
		{
			pager.SetCurrentPage(tmpMenuPage, true);
		}
	}
	
	/// <summary>
	/// Press feedback comes on touch down, but a level is selected only on touchClick, which
	/// InputManager raises only when the touch ended without moving past its click threshold.
	/// </summary>
	public void touchBegin(GameObject touchedObject, Vector3 pos){
		HandleObjectEvent(touchedObject, InputManager.ClickEvent.DOWN);
		pager.touchBegin(touchedObject, pos);
	}
	public void touchEnd(int touchNr, GameObject touchedObject, Vector3 pos){
		pager.touchEnd(touchNr, touchedObject,pos);
	}
	public void touchClick(GameObject touchedObject, Vector3 pos){
		HandleObjectEvent(touchedObject, InputManager.ClickEvent.UP);
		pager.touchClick(touchedObject, pos);
	}
	public void touchMove(Vector3 posDelta){		
		pager.touchMove(posDelta);
	}
	public void multiTouchPinch(Vector3 posDelta){}
	public void touchSwipe(Vector3 pos1, Vector3 pos2, float velocity){
		pager.touchSwipe(pos1, pos2, velocity);
	}
	public void touchGUIButton(GUIButton guiButton){
		// Only the menu back button is handled here; other GUI buttons are ignored.
		if(guiButton.type == GUIButton.Type.MENU_BACK)
		{
			AM.playDefaultGuiBtnClick();
			// Resets the pager before switching to the main menu, just as onBackPressed does.
			pager.Reset(true);
			MM.SetCurrentMenu(MenuManager.Menu.MENU_MAIN, true);
		}
	}
	public void onBackPressed(){
		pager.Reset(true);
		MM.SetCurrentMenu(MenuManager.Menu.MENU_MAIN, true);
	}
	
	private void HandleObjectEvent(GameObject gameObject, InputManager.ClickEvent clickEvent)
	{
		// check for  touched object
		if(gameObject == null || !gameObject.name.Equals("ItemSprite"))
		{
			return;
		}
			
		// The LevelSelector is looked up exactly four parents above the touched sprite, so this
		// depends on the prefab's nesting depth.
		LevelSelector tmpLevelSelector = gameObject.transform.parent.parent.parent.parent.GetComponent<LevelSelector>();
			
		if(tmpLevelSelector == null)
		{
			return;
		}
		
		if(clickEvent == InputManager.ClickEvent.DOWN)
		{
			tmpLevelSelector.OnPressed();
		}
		else if(clickEvent == InputManager.ClickEvent.UP)
		{
			// On release, the selector is restored, a click plays, the pager is reset and the
			// level goes to the menu manager.
			tmpLevelSelector.OnReleased();
			AM.playDefaultGuiBtnClick();
			pager.Reset(true);
			MM.OnLevelSelected(tmpLevelSelector);
		}
	}

}
