/*
 * Creates in code every object the game's scripts expect, in a fixed order: cameras, dialogs,
 * language and audio managers, the menu manager and menus, in-game buttons, development objects,
 * and last the game manager with its prefabs. Build passes BuildObjects to Engine.LoadScene. The
 * small factories Obj, Prefab, Sprite, Clip, Sound and Button create and configure the objects and
 * are shared with the level and actor builders in Levels.cs. Assets are empty objects that carry
 * only a name, plus a length for clips and sounds. The level prefabs are built before the
 * GameManager object is created.
 */
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The host's part: builds in code what the editor's scene and prefabs would hold.
/// Art is a blank placeholder: textures, clips and sounds are empty assets with a name.
/// </summary>
public static partial class Scene
{
	/// <summary>The layer of the in-game buttons, drawn by the main camera.</summary>
	public const int LAYER_INGAME_GUI = 8;

	public static Texture2D Tex(string name) { return new Texture2D(name); }
	/// <summary>
	/// A sound is half a second long unless a length is given; music and background sounds pass 60.
	/// </summary>
	public static AudioClip Sound(string name, float length = 0.5f) { return new AudioClip(name, length); }
	public static Font MakeFont(string name) { return new Font(name); }

	/// <summary>
	/// Clips also default to half a second; callers such as "magic" pass 0.6 and "blow" 1.
	/// </summary>
	public static exSpriteAnimClip Clip(string name, float length = 0.5f)
	{
		exSpriteAnimClip clip = new exSpriteAnimClip();
		clip.name = name;
		clip.length = length;
		return clip;
	}

	public static GameObject Obj(string name, Transform parent, Vector3 position, int layer = 0)
	{
		// The layer and position are set before parenting. A null parent leaves the object at the
		// root of the scene.
		GameObject go = new GameObject(name);
		go.layer = layer;
		go.transform.position = position;
		if (parent != null) go.transform.parent = parent;
		return go;
	}

	public static GameObject Prefab(string name, int layer = 0)
	{
		// A prefab starts at the origin with no parent, and Engine.MakePrefab marks it as a
		// prefab.
		GameObject go = Obj(name, null, Vector3.zero, layer);
		Engine.MakePrefab(go);
		return go;
	}

	/// <summary>An 80x80 sprite with an animation holding the given clips.</summary>
	public static exSprite Sprite(GameObject go, params exSpriteAnimClip[] clips)
	{
		exSprite sprite = go.AddComponent<exSprite>();
		// An animation component is always added, even when no clips are given, so scripts that
		// expect one find it.
		go.AddComponent<exSpriteAnimation>().animations.AddRange(clips);
		return sprite;
	}

	/// <summary>A GUI button at a viewport position (x, y), drawn on the given layer.</summary>
	public static T Button<T>(string name, GUIButton.Type type, Transform parent, float x, float y, int layer, float z = 1) where T : GUIButton
	{
		// x and y are viewport fractions and z orders the GUI element. The inset (-60,-30,120,60)
		// centres a 120x60 rectangle on that point. The texture name is "btn_" plus the lowercase
		// name, so "MENU_START" gives "btn_menu_start".
		GameObject go = Obj(name, parent, new Vector3(x, y, z), layer);
		GUITexture texture = go.AddComponent<GUITexture>();
		texture.texture = Tex("btn_" + name.ToLower());
		texture.pixelInset = new Rect(-60, -30, 120, 60);
		T button = go.AddComponent<T>();
		button.type = type;
		return button;
	}

	static GUIButton Button(string name, GUIButton.Type type, Transform parent, float x, float y, int layer = 9)
	{
		// When the caller gives no layer, 9 is used; the in-game buttons pass LAYER_INGAME_GUI
		// instead.
		return Button<GUIButton>(name, type, parent, x, y, layer);
	}

	static SoundGUIButton SoundButton(Transform parent, float x, float y)
	{
		// The sound button lives on the menu layer and holds both its on and off textures.
		SoundGUIButton button = Button<SoundGUIButton>("MENU_SOUND", GUIButton.Type.MENU_SOUND, parent, x, y, GameManager.LAYER_MENU);
		button.textureSoundOn = Tex("btn_sound_on");
		button.textureSoundOff = Tex("btn_sound_off");
		return button;
	}

	static Texture2D[] LanguageTextures(string name)
	{
		// Three textures per name, in the order EN, DE, KO, for example "btn_start_EN".
		return new Texture2D[] { Tex(name + "_EN"), Tex(name + "_DE"), Tex(name + "_KO") };
	}

	static T Menu<T>(string name) where T : MenuBase
	{
		// Each menu's root sits at the origin on the menu layer, and its script is added to that
		// root.
		return Obj(name, null, Vector3.zero, GameManager.LAYER_MENU).AddComponent<T>();
	}

	static TextMesh Text(string name, Transform parent, Vector3 position, int layer)
	{
		return Obj(name, parent, position, layer).AddComponent<TextMesh>();
	}

	/// <summary>A page indicator for a menu, with a dot prefab.</summary>
	static void Indicator(Transform parent, MenuManager.Menu menuType)
	{
		PageIndicator indicator = Obj("PageIndicator", parent, Vector3.zero, GameManager.LAYER_MENU).AddComponent<PageIndicator>();
		indicator.menuType = menuType;
		// The dot prefab is a 20x20 sprite on the menu layer.
		indicator.indicatorPointPrefab = Prefab("Dot", GameManager.LAYER_MENU);
		exSprite dot = Sprite(indicator.indicatorPointPrefab);
		dot.width = dot.height = 20;
	}

	/// <summary>Builds the scene. The objects are created in the order the scripts rely on.</summary>
	public static void Build()
	{
		Engine.LoadScene(BuildObjects);
	}

	static void BuildObjects()
	{
		int menuLayer = GameManager.LAYER_MENU;
		Font fontDefault = MakeFont("font_default"), fontKorean = MakeFont("font_korean");

		// 1. cameras
		Camera main = Obj("MainCamera", null, new Vector3(960, 720, -1000)).AddComponent<Camera>();
		// A size of 360 gives a view 720 units tall, centred on (960,720) until CameraManager
		// zooms or moves it.
		main.orthographicSize = 360;
		// Shifts bind tighter than '|', so this ORs one bit per layer. The menu layer is left out,
		// and with LAYER_INGAME_GUI at 8 its bit is 256.
		main.cullingMask = 1 << GameManager.LAYER_SOLID | 1 << GameManager.LAYER_UNSOLID | 1 << GameManager.LAYER_SOLID_MOVING | 1 << LAYER_INGAME_GUI;
		main.gameObject.AddComponent<GUILayer>();
		Camera menu = Obj("MenuCamera", null, new Vector3(540, 400, -1000)).AddComponent<Camera>();
		menu.orthographicSize = Pager.PAGE_HEIGHT / 2;
		menu.cullingMask = 1 << menuLayer;
		menu.gameObject.AddComponent<GUILayer>();
		// The array order, main first and then menu, matches the indices CAMERA_MAIN 0 and
		// CAMERA_MENU 1 in CameraManager.
		Obj("CameraManager", null, Vector3.zero).AddComponent<CameraManager>().cameras = new Camera[] { main, menu };

		// 2. dialogs
		DialogManager dialogs = Obj("DialogManager", null, Vector3.zero).AddComponent<DialogManager>();
		List<DialogManager.DialogEntry> entries = new List<DialogManager.DialogEntry>();
		foreach (DialogType type in new DialogType[] { DialogType.EXIT, DialogType.PERFORMANCE_WARNING })
		{
			// Each dialog sits at the viewport centre at z 1.5. Its two buttons sit at z 2, so
			// they are drawn over it.
			GameObject box = Obj(type + "_DIALOG", dialogs.transform, new Vector3(0.5f, 0.5f, 1.5f), menuLayer);
			GUITexture texture = box.AddComponent<GUITexture>();
			texture.texture = Tex("dialog_" + type.ToString().ToLower());
			texture.pixelInset = new Rect(-300, -150, 600, 300);
			Button<GUIButton>("MENU_DIALOG_POSITIVE", GUIButton.Type.MENU_DIALOG_POSITIVE, box.transform, 0.4f, 0.4f, menuLayer, 2);
			Button<GUIButton>("MENU_DIALOG_NEGATIVE", GUIButton.Type.MENU_DIALOG_NEGATIVE, box.transform, 0.6f, 0.4f, menuLayer, 2);
			entries.Add(new DialogManager.DialogEntry { type = type, dialog = box });
		}
		dialogs.dialogList = entries.ToArray();

		// 3. languages
		MultiLanguageHelper helper = Obj("MultiLanguageHelper", null, Vector3.zero).AddComponent<MultiLanguageHelper>();
		// The 'as' cast leaves a null entry if the resource is missing or is not a TextAsset.
		helper.languageFile = new TextAsset[] { Resources.Load("Values/strings", typeof(TextAsset)) as TextAsset };
		Obj("LanguageManager", null, Vector3.zero).AddComponent<LanguageManager>();

		// 4. sound
		AudioManager audio = Obj("AudioManager", null, Vector3.zero).AddComponent<AudioManager>();
		audio.menuMusicDefault = Sound("menu_music", 60);
		audio.defaultGuiBtnClick = Sound("click");
		audio.undoSuccessSound = Sound("undo_success");
		audio.undoFailedSound = Sound("undo_failed");
		audio.zoomInSound = Sound("zoom_in");
		audio.zoomOutSound = Sound("zoom_out");
		List<AudioManager.MainSound> mainSounds = new List<AudioManager.MainSound>();
		// There is one entry per level type, with names such as "cave_pause_music" and
		// "cave_background".
		foreach (GameManager.LevelType type in new GameManager.LevelType[] { GameManager.LevelType.CAVE, GameManager.LevelType.CASTLE, GameManager.LevelType.MACHINE })
		{
			string name = type.ToString().ToLower();
			mainSounds.Add(new AudioManager.MainSound { levelType = type, pauseMenueMusic = Sound(name + "_pause_music", 60), backgroundSound = Sound(name + "_background", 60) });
		}
		audio.mainSoundList = mainSounds.ToArray();

		// 5. menu manager
		Obj("MenuManager", null, Vector3.zero).AddComponent<MenuManager>();

		// 6. menus
		MenuMain menuMain = Menu<MenuMain>("MenuMain");
		// The start button swaps its texture per language, using the three textures from
		// LanguageTextures.
		MultiLangGUIButton start = Button<MultiLangGUIButton>("MENU_START", GUIButton.Type.MENU_START, menuMain.transform, 0.5f, 0.55f, menuLayer);
		start.MultiLanguageTextures = LanguageTextures("btn_start");
		SoundButton(menuMain.transform, 0.1f, 0.12f);
		Button("MENU_TUTORIAL", GUIButton.Type.MENU_TUTORIAL, menuMain.transform, 0.5f, 0.35f);
		Button("MENU_INFO", GUIButton.Type.MENU_INFO, menuMain.transform, 0.9f, 0.12f);
		menuMain.audioClipButtonSlideIn = Sound("slide_in");
		menuMain.backgroundPrefabNameList = new string[] { "main" };
		GameObject background = Prefab("Background", menuLayer);
		// The background is centred on the menu camera's x and y at z 10. It is registered under
		// "menu/background/main", matching the name "main" in the list above.
		background.tag = "Recyclable";
		background.transform.position = new Vector3(540, 400, 10);
		Sprite(background).width = 1420;
		Engine.RegisterResource("menu/background/main", background);

		MenuInfo menuInfo = Menu<MenuInfo>("MenuInfo");
		GameObject title = Obj("Title", menuInfo.transform, new Vector3(0.5f, 0.85f, 1), menuLayer);
		title.AddComponent<GUITexture>().pixelInset = new Rect(-200, -40, 400, 80);
		title.AddComponent<MultiLangGUIText>().MultiLanguageTextures = LanguageTextures("info_title");
		GameObject infoText = Obj("InfoText", menuInfo.transform, new Vector3(0.5f, 0.5f, 1), menuLayer);
		infoText.AddComponent<GUIText>();
		MultiLangGUITextString infoString = infoText.AddComponent<MultiLangGUITextString>();
		infoString.textStringResource = "info_text";
		infoString.fontDefault = fontDefault;
		infoString.fontKorean = fontKorean;

		MenuTutorial tutorial = Menu<MenuTutorial>("MenuTutorial");
		// Two page prefabs are built. On each, only Text1, at y 100, gets a MultiLanguageText with
		// both fonts; Text2 sits at y -50.
		for (int i = 1; i <= 2; i++)
		{
			GameObject page = Prefab("Page" + i, menuLayer);
			TextMesh first = Text("Text1", page.transform, new Vector3(0, 100, 0), menuLayer);
			MultiLanguageText multi = first.gameObject.AddComponent<MultiLanguageText>();
			multi.fontDefault = fontDefault;
			multi.fontKorean = fontKorean;
			Text("Text2", page.transform, new Vector3(0, -50, 0), menuLayer);
			tutorial.pagePrefabList.Add(page);
		}
		Indicator(tutorial.transform, MenuManager.Menu.MENU_TUTORIAL);
		Button("MENU_BACK", GUIButton.Type.MENU_BACK, tutorial.transform, 0.08f, 0.75f);
		tutorial.audioClipSlidePage = Sound("slide_page");

		LevelSelection levelSelection = Menu<LevelSelection>("LevelSelection");
		// The level list comes from the TextAsset resource "levels"; if it is missing, the field
		// is null.
		levelSelection.xmlFile = Resources.Load("levels", typeof(TextAsset)) as TextAsset;
		levelSelection.selectorPrefab = SelectorPrefab();
		Indicator(levelSelection.transform, MenuManager.Menu.MENU_LS);
		Button("MENU_BACK", GUIButton.Type.MENU_BACK, levelSelection.transform, 0.08f, 0.75f);
		levelSelection.audioClipSlidePage = Sound("slide_page");
		levelSelection.audioClipJiggle = Sound("jiggle");

		// The buttons come first, so that their Start runs before the menu's Start hides one of them.
		GameObject loadingMenu = Obj("MenuLoading", null, Vector3.zero, menuLayer);
		Button("MENU_LOADING_LOAD", GUIButton.Type.MENU_LOADING_LOAD, loadingMenu.transform, 0.5f, 0.2f);
		Button("MENU_LOADING_CONTINUE", GUIButton.Type.MENU_LOADING_CONTINUE, loadingMenu.transform, 0.5f, 0.2f);
		Text("Title", loadingMenu.transform, new Vector3(540, 600, 0), menuLayer);
		Text("Description", loadingMenu.transform, new Vector3(540, 450, 0), menuLayer);
		loadingMenu.AddComponent<MenuLoading>().audioClipButtonSlideIn = Sound("slide_in");

		MenuPause pause = Menu<MenuPause>("MenuPause");
		SoundButton(pause.transform, 0.1f, 0.12f);
		Button("MENU_TUTORIAL", GUIButton.Type.MENU_TUTORIAL, pause.transform, 0.9f, 0.12f);
		Button("MENU_PAUSE_RESUME", GUIButton.Type.MENU_PAUSE_RESUME, pause.transform, 0.5f, 0.7f);
		Button("MENU_PAUSE_RESTART", GUIButton.Type.MENU_PAUSE_RESTART, pause.transform, 0.5f, 0.5f);
		Button("MENU_PAUSE_QUIT", GUIButton.Type.MENU_PAUSE_QUIT, pause.transform, 0.5f, 0.3f);
		pause.audioClipButtonSlideIn = Sound("slide_in");
		pause.audioClipButtonSlideOut = Sound("slide_out");

		MenuCredits credits = Menu<MenuCredits>("MenuCredits");
		GameObject creditsText = Obj("Credits", credits.transform, Vector3.zero, menuLayer);
		creditsText.AddComponent<Credits>();
		creditsText.AddComponent<TextMesh>().text = "Credits";
		// The hidden easter-egg collider is a 100x100 box at (1000,700) on the menu layer.
		GameObject easterEgg = Obj("CreditsEasterEggCollider", credits.transform, new Vector3(1000, 700, 0), menuLayer);
		easterEgg.AddComponent<BoxCollider>().size = new Vector3(100, 100, 1);

		// 7. in-game buttons
		GameObject ingame = Obj("IngameGUI", null, Vector3.zero, LAYER_INGAME_GUI);
		// These buttons sit on LAYER_INGAME_GUI, which the main camera's culling mask includes and
		// the menu camera's does not.
		Button("INGAME_PAUSE", GUIButton.Type.INGAME_PAUSE, ingame.transform, 0.94f, 0.9f, LAYER_INGAME_GUI);
		Button("INGAME_UNDO", GUIButton.Type.INGAME_UNDO, ingame.transform, 0.06f, 0.1f, LAYER_INGAME_GUI);
		Button("INGAME_SWITCH", GUIButton.Type.INGAME_SWITCH, ingame.transform, 0.94f, 0.1f, LAYER_INGAME_GUI);
		Button("INGAME_ZOOM", GUIButton.Type.INGAME_ZOOM, ingame.transform, 0.06f, 0.75f, LAYER_INGAME_GUI);

		// 8. development objects
		BuildDevelopmentObjects(LevelPrefabs());

		// 9. the game manager (its InputManager comes with it)
		GameManager gm = Obj("GameManager", null, Vector3.zero).AddComponent<GameManager>();
		// The GameManager object is created after the menus, the in-game buttons and the level
		// prefabs.
		gm.selectorPrefab = Prefab("Selector", GameManager.LAYER_UNSOLID);
		Sprite(gm.selectorPrefab);
		gm.selectorPrefab.AddComponent<Selector>();
		gm.touchIndicatorPrefab = Prefab("TouchIndicator", GameManager.LAYER_UNSOLID);
		Sprite(gm.touchIndicatorPrefab).width = 40;
		gm.touchIndicatorPrefab.AddComponent<TouchIndicator>();
		// The actor prefabs are built here, through SceneObjectPrefabs in Levels.cs.
		gm.sceneObjectPrefabs = SceneObjectPrefabs();
	}

	/// <summary>The level selector: a root with LevelSelector and its jiggle clip, three levels of empty
	/// children down to ItemSprite (a sprite with a box on the menu layer), and a number.</summary>
	static GameObject SelectorPrefab()
	{
		int menuLayer = GameManager.LAYER_MENU;
		GameObject root = Prefab("LevelSelector", menuLayer);
		LevelSelector selector = root.AddComponent<LevelSelector>();
		// The jiggle clip does not play automatically; it is stored on LevelSelector as well as on
		// the Animation.
		Animation animation = root.AddComponent<Animation>();
		selector.animationClip = new AnimationClip { name = "jiggle", length = 0.5f };
		animation.clip = selector.animationClip;
		animation.playAutomatically = false;
		Transform parent = root.transform;
		// Each pass reparents the next holder under the previous one, which gives the chain
		// LevelSelector/Holder1/Holder2/Holder3/ItemSprite.
		for (int i = 1; i <= 3; i++) parent = Obj("Holder" + i, parent, Vector3.zero, menuLayer).transform;
		GameObject item = Obj("ItemSprite", parent, Vector3.zero, menuLayer);
		exSprite sprite = Sprite(item);
		sprite.atlas = new exAtlas();
		// Six element names, locked before unlocked for each stage, for example
		// "Level_selector_cave_locked".
		List<string> names = new List<string>();
		foreach (string stage in new string[] { "cave", "castle", "machine" })
		{
			names.Add("Level_selector_" + stage + "_locked");
			names.Add("Level_selector_" + stage + "_unlocked");
		}
		sprite.atlas.elementNames = names.ToArray();
		item.AddComponent<BoxCollider>();
		// Number is a direct child of the root, not of the holder chain.
		Text("Number", root.transform, Vector3.zero, menuLayer);
		return root;
	}

	static void BuildDevelopmentObjects(GameObject[] levelPrefabs)
	{
		AudioPlayOneShotTest oneShots = Obj("AudioPlayOneShotTest", null, Vector3.zero).AddComponent<AudioPlayOneShotTest>();
		oneShots.clipList = new AudioClip[] { Sound("test_clip_1"), Sound("test_clip_2"), Sound("test_clip_3") };
		Obj("DebugPauseScript", null, Vector3.zero).AddComponent<DebugPauseScript>();
		Obj("VideoTestScript", null, Vector3.zero).AddComponent<VideoTestScript>();
		MenuLoadNewScenesScript loadScenes = Obj("MenuLoadNewScenesScript", null, Vector3.zero).AddComponent<MenuLoadNewScenesScript>();
		// This script receives the same level prefabs that LevelPrefabs registered as resources.
		loadScenes.levelPrefabs = levelPrefabs;

		// A player whose animation event plays a clip of its sprite; that clip's event emits the effect.
		GameObject player = Obj("Player", null, Vector3.zero);
		GameObject character = Obj("Character", player.transform, Vector3.zero);
		exSpriteAnimClip effectClip = Clip("effect");
		// At 0.1 s this clip calls ShowEffect, which the handle on the character receives.
		effectClip.eventInfos.Add(new exSpriteAnimClip.EventInfo { time = 0.1f, methodName = "ShowEffect" });
		player.AddComponent<Player>().character = Sprite(character, effectClip);
		character.AddComponent<SpAnimEventHandle>().fx = character.AddComponent<ParticleEmitter>();
		AnimationClip idle = new AnimationClip { name = "player_idle", length = 1f };
		// The event's string parameter "effect" names the sprite clip built above, so the player's
		// idle animation starts that clip at 0.1 s.
		idle.AddEvent(new AnimationEvent { time = 0.1f, functionName = "PlaySpriteAnim", stringParameter = "effect" });
		player.AddComponent<Animation>().clip = idle;
	}
}
