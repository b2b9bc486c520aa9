using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The rules of the game, through the example's scene: the game's own public methods on
/// the objects the scene holds, and typed input.</summary>
public class RuleTests
{
	static GameManager GM { get { return Game.Find<GameManager>(); } }

	static Vector3 T(float x, float y) { return Scene.Tile(x, y); }

	static Actor ActorOf(SceneObject.Type type)
	{
		return UnityEngine.Object.FindObjectsOfType(typeof(Actor)).Cast<Actor>().FirstOrDefault(a => a.type == type);
	}

	/// <summary>The tile where the actor's planned route to the tile ends.</summary>
	static Vector2 Plan(Actor actor, float x, float y) { return GM.getTileCoords(actor.calculateMoveTo(T(x, y))); }

	/// <summary>Prints the screen: the music line and the one-shot sounds since the last print.</summary>
	static (string music, string sounds) Audio()
	{
		string[] lines = Game.Screen().Split('\n');
		string music = lines.FirstOrDefault(l => l.StartsWith("music ")) ?? "";
		return (music, lines.First(l => l.StartsWith("sounds:")).Substring(7).Trim());
	}

	/// <summary>One touch: begins at the first x, moves to each next x one frame each, ends at the last.</summary>
	static void Stroke(float y, params float[] xs)
	{
		for (int i = 0; i < xs.Length; i++)
		{
			TouchPhase phase = i == 0 ? TouchPhase.Began : i == xs.Length - 1 ? TouchPhase.Ended : TouchPhase.Moved;
			Engine.SetTouch(new Vector2(xs[i], y), phase);
			Engine.Step();
		}
	}

	/// <summary>Starts the game with the unlocked level count stored (none stored when null) and opens
	/// the level selection.</summary>
	static LevelSelection OpenLevelSelection(int? unlocked)
	{
		Game.Start(setup: () => { if (unlocked != null) PlayerPrefs.SetInt(LevelSelection.PREF_UNLOCKED_LEVEL_COUNT, unlocked.Value); });
		Game.Do(Taps.Start, "wait 1");
		Assert.Equal(MenuManager.Menu.MENU_LS, Game.Find<MenuManager>().currentMenu);
		return Game.Find<LevelSelection>();
	}

	static Pager PagerOf(MonoBehaviour menu) { return menu.GetComponentInChildren<Pager>(); }

	// ---------------------------------------------------------------- GameManager

	[Fact]
	public void TileCoordsRoundTripAndHalfTileBoundary()
	{
		Game.Start();
		GameManager gm = GM;
		foreach (Vector2 tile in new[] { new Vector2(1, 1), new Vector2(7, 3), new Vector2(24, 18) })
		{
			Vector3 centre = gm.getTileCenterWorldPos(tile, 5);
			Assert.Equal(new Vector3(tile.x * 80 - 40, tile.y * 80 - 40, 5), centre);
			Assert.Equal(tile, gm.getTileCoords(centre));
			// Up to half a tile from the centre stays in the tile; past it is the next tile.
			Assert.Equal(tile, gm.getTileCoords(centre + new Vector3(39.9f, -39.9f, 0)));
			Assert.Equal(tile, gm.getTileCoords(centre + new Vector3(-39.9f, 39.9f, 0)));
			Assert.Equal(new Vector2(tile.x + 1, tile.y - 1), gm.getTileCoords(centre + new Vector3(40.1f, -40.1f, 0)));
		}
		// Tile 1 starts at 0: the level's tiles are 1-based.
		Assert.Equal(new Vector2(1, 1), gm.getTileCoords(new Vector3(0.1f, 0.1f, 0)));
		Assert.Equal(new Vector2(0, 0), gm.getTileCoords(new Vector3(-0.1f, -0.1f, 0)));
	}

	[Fact]
	public void ReserveTileKeepsOneHolderAndCalculationsStoreNothing()
	{
		// Level 1 loaded (not started): its lazy and teleport actors stand at (15, 2) and (18, 2).
		Game.Start();
		Game.Do(Taps.Start, "wait 1");
		Play.TapLevel(1);
		Game.Do("wait 1");
		GameManager gm = GM;
		Actor lazy = ActorOf(SceneObject.Type.LAZY), teleport = ActorOf(SceneObject.Type.TELEPORT);
		Assert.Same(lazy, gm.getReservationInformationFor(T(15, 2)).reserver);

		TileReservation held = gm.reserveTile(T(10, 6), lazy, false);
		Assert.Same(lazy, held.reserver);
		Assert.Equal(new Vector2(10, 6), held.tileCoords);
		Assert.Same(held, gm.reserveTile(T(10, 6) + new Vector3(30, -30, 0), lazy, false));
		Assert.Null(gm.reserveTile(T(10, 6), teleport, false));
		Assert.Null(gm.reserveTile(T(10, 6), teleport, true));
		Assert.Same(lazy, gm.getReservationInformationFor(T(10, 6)).reserver);

		TileReservation probe = gm.reserveTile(T(11, 6), teleport, true);
		Assert.Same(teleport, probe.reserver);
		Assert.Null(gm.getReservationInformationFor(T(11, 6)).reserver);
		Assert.NotNull(gm.reserveTile(T(11, 6), lazy, false));

		gm.unreserveTile(held);
		Assert.Same(teleport, gm.reserveTile(T(10, 6), teleport, false).reserver);
		Game.NoException();
	}

	[Fact]
	public void LevelWaitsForNormalPlaceholdersThenInitWaitsForBeams()
	{
		Play.New(2);
		Game.Do(Taps.Start, "wait 1");
		Play.TapLevel(2);
		Engine.Step();
		// The level's copy is made; its placeholders have not started. One normal placeholder is held back.
		Placeholder scared = UnityEngine.Object.FindObjectsOfType(typeof(Placeholder)).Cast<Placeholder>().Single(p => p.type == SceneObject.Type.SCARED);
		scared.enabled = false;
		Game.Do("wait 3");
		Assert.NotNull(ActorOf(SceneObject.Type.MAGIC));
		Assert.Null(ActorOf(SceneObject.Type.SCARED));
		Assert.DoesNotContain("MenuLoading/MENU_LOADING_CONTINUE", Game.Screen());

		scared.enabled = true;
		Game.Do("wait 2");
		Assert.NotNull(ActorOf(SceneObject.Type.SCARED));
		// The beam placeholders (LOVE, HATE, RED_BUTTON) are not awaited while loading.
		Assert.Null(ActorOf(SceneObject.Type.HATE));
		Assert.Contains("MenuLoading/MENU_LOADING_CONTINUE", Game.Screen());

		Game.Do(Taps.Continue);
		Actor hate = null;
		for (int i = 0; i < 300 && hate == null; i++) { Engine.Step(); hate = ActorOf(SceneObject.Type.HATE); }
		Assert.NotNull(hate);
		Assert.Null(Game.Find<RedButton>());
		Assert.Equal(Vector3.zero, GM.GetCursorPos());
		for (int i = 0; i < 300 && Game.Find<RedButton>() == null; i++) Engine.Step();
		Assert.NotNull(Game.Find<RedButton>());
		// init ran in the frame the last beam object came: the cursor is on the HATE player.
		Assert.Equal(hate.transform.position, GM.GetCursorPos());
		Assert.Equal(0, Game.Count("no playable actors"));
		Game.NoException();
	}

	[Fact]
	public void UndoKeepsBaseStateAndWaitsForStillnessAndBlockingActions()
	{
		Play.Start(1);
		GameManager gm = GM;
		Actor hate = ActorOf(SceneObject.Type.HATE);
		Assert.False(gm.undo(1));

		Play.TapTile(4, 3);
		Game.Do("wait 2");
		Assert.Equal(new Vector2(4, 3), Play.TileOf(SceneObject.Type.HATE));
		foreach (Action.ActionType type in new[] { Action.ActionType.FLY, Action.ActionType.TELEPORT, Action.ActionType.FALL_TO_DEATH, Action.ActionType.CLIMB })
		{
			Action blocking = new Action { actionType = type };
			gm.registrateAction(blocking);
			Assert.False(gm.undo(1));
			gm.unregistrateAction(blocking);
		}
		Assert.Equal(new Vector2(4, 3), Play.TileOf(SceneObject.Type.HATE));

		Play.TapTile(2, 3);
		Assert.False(hate.IsStill());
		Assert.False(gm.undo(1));
		Game.Do("wait 2");
		Assert.Equal(new Vector2(2, 3), Play.TileOf(SceneObject.Type.HATE));

		// Walking and talking do not block.
		Action walk = new Action { actionType = Action.ActionType.WALK }, talk = new Action { actionType = Action.ActionType.TALK };
		gm.registrateAction(walk);
		gm.registrateAction(talk);
		Assert.True(gm.undo(1));
		gm.unregistrateAction(walk);
		gm.unregistrateAction(talk);
		Assert.Equal(new Vector2(4, 3), Play.TileOf(SceneObject.Type.HATE));
		Game.Do("wait 0.5");
		Assert.True(gm.undo(1));
		Assert.Equal(new Vector2(3, 3), Play.TileOf(SceneObject.Type.HATE));
		Game.Do("wait 0.5");
		Assert.False(gm.undo(1));
		Assert.Equal(new Vector2(3, 3), Play.TileOf(SceneObject.Type.HATE));
		Game.NoException();
	}

	// ---------------------------------------------------------------- Actor

	[Fact]
	public void ActorWayChecksStepDropCliffEdgeAndReservedTile()
	{
		// Level 1: HATE at (3, 3), LOVE at (1, 3) on the left edge; a block at (5..7, 3), a gap at
		// (8, 3), blocks at (9..11, 3), then a deep cliff down to the red button at (12, 1).
		Play.Start(1);
		GameManager gm = GM;
		Actor hate = ActorOf(SceneObject.Type.HATE), love = ActorOf(SceneObject.Type.LOVE), lazy = ActorOf(SceneObject.Type.LAZY);

		Assert.True(hate.isNothingOnWay(T(10, 3), T(3, 3)));
		Assert.Equal(new Vector2(4, 3), Plan(hate, 4, 3));
		// A one-tile step: the block ahead is jumped onto.
		Assert.False(hate.isNothingOnWay(T(10, 3), T(4, 3)));
		Assert.Equal(new Vector2(5, 4), Plan(hate, 5, 4));
		// A one-tile drop is walked into.
		Assert.True(hate.isNothingOnWay(T(10, 4), T(7, 4)));
		Assert.Equal(new Vector2(8, 3), Plan(hate, 8, 3));
		// A deep cliff after the first tile stops the route at its edge.
		Assert.True(hate.isNothingOnWay(T(16, 4), T(11, 4)));
		Assert.Equal(new Vector2(11, 4), Plan(hate, 16, 4));
		// An endless edge is refused.
		Assert.Equal(new Vector2(1, 3), Plan(love, 0, 3));
		Assert.Equal(new Vector2(1, 3), Plan(love, -5, 3));

		// A tile reserved by another actor blocks like a solid: a player jumps onto it, a non-jumper stops.
		TileReservation held = gm.reserveTile(T(4, 3), love, false);
		TileReservation held2 = gm.reserveTile(T(14, 2), love, false);
		Assert.False(hate.isNothingOnWay(T(10, 3), T(3, 3)));
		Assert.Equal(new Vector2(4, 4), Plan(hate, 4, 3));
		Assert.False(lazy.isNothingOnWay(T(12, 2), T(15, 2)));
		Assert.Equal(new Vector2(15, 2), Plan(lazy, 12, 2));
		gm.unreserveTile(held);
		gm.unreserveTile(held2);
		Assert.True(hate.isNothingOnWay(T(10, 3), T(3, 3)));
		Assert.Equal(new Vector2(12, 2), Plan(lazy, 12, 2));

		// A deep cliff as the first tile of an ordered move is stepped off.
		hate.switchToPosition(T(11, 4), false);
		Assert.Equal(new Vector2(12, 2), Plan(hate, 12, 2));

		// A real walk into a reserved tile waits, and tries again 3 s later.
		held2 = gm.reserveTile(T(14, 2), love, false);
		lazy.moveTo(T(12, 2), true);
		Game.Do("wait 1");
		Assert.Equal(new Vector2(15, 2), Play.TileOf(SceneObject.Type.LAZY));
		gm.unreserveTile(held2);
		Game.Do("wait 4");
		Assert.Equal(new Vector2(12, 2), Play.TileOf(SceneObject.Type.LAZY));
		Game.NoException();
	}

	// ---------------------------------------------------------------- LevelSelection

	[Fact]
	public void LevelSelectionLocksPageAndGrid()
	{
		foreach (int? stored in new int?[] { null, 0 })
		{
			LevelSelection ls = OpenLevelSelection(stored);
			Assert.False(ls.GetSelectorByIndex(0).levelInfo.isLocked);
			Assert.True(ls.GetSelectorByIndex(1).levelInfo.isLocked);
			Assert.Equal(0, PagerOf(ls).GetCurrentPage());
		}

		// Grid by number: five columns 2.5 tiles apart, ten to a page, pages a screen width (1420) apart.
		LevelSelection selection = Game.Find<LevelSelection>();
		Func<int, Vector3> at = i => selection.GetSelectorByIndex(i).transform.position - selection.GetSelectorByIndex(0).transform.position;
		for (int i = 0; i < 11; i++) Assert.Equal(i + 1, selection.GetSelectorByIndex(i).levelInfo.number);
		Assert.Null(selection.GetSelectorByIndex(11));
		Assert.Equal(new Vector3(200, 0, 0), at(1));
		Assert.Equal(new Vector3(800, 0, 0), at(4));
		Assert.Equal(new Vector3(0, -200, 0), at(5));
		Assert.Equal(new Vector3(800, -200, 0), at(9));
		Assert.Equal(new Vector3(1136f / 640 * 800, 0, 0), at(10));
		Assert.Equal(new Vector3(140, 800 / 1.75f + 100, 0), selection.GetSelectorByIndex(0).transform.position - PagerOf(selection).transform.position);

		// Tapping a locked level does nothing.
		Play.TapLevel(2);
		Game.Do("wait 3");
		Assert.Equal(MenuManager.Menu.MENU_LS, Game.Find<MenuManager>().currentMenu);
		Assert.Equal(GameManager.GameState.MENU, GM.currentGameState);
		Assert.Null(Game.Find<LevelImporter>());

		// The page of the highest unlocked level opens.
		LevelSelection ten = OpenLevelSelection(10);
		Assert.Equal(0, PagerOf(ten).GetCurrentPage());
		Assert.False(ten.GetSelectorByIndex(9).levelInfo.isLocked);
		Assert.True(ten.GetSelectorByIndex(10).levelInfo.isLocked);
		LevelSelection eleven = OpenLevelSelection(11);
		Assert.Equal(1, PagerOf(eleven).GetCurrentPage());
		Assert.False(eleven.GetSelectorByIndex(10).levelInfo.isLocked);
		Game.NoException();
	}

	// ---------------------------------------------------------------- Pager

	[Fact]
	public void PagerTurnsPastQuarterPageAndSwipeCountsFiveTimes()
	{
		Game.Start();
		Game.Do("tap 567 224", "wait 1");
		Pager pager = PagerOf(Game.Find<MenuTutorial>());
		Assert.Equal(2, pager.Count());
		Game.Do("drag 700 300 501 300", "wait 1");
		Assert.Equal(0, pager.GetCurrentPage());
		Game.Do("drag 700 300 499 300", "wait 1");
		Assert.Equal(1, pager.GetCurrentPage());
		Game.Do("drag 700 300 300 300", "wait 1");
		Assert.Equal(1, pager.GetCurrentPage());
		Game.Do("drag 300 300 499 300", "wait 1");
		Assert.Equal(1, pager.GetCurrentPage());
		Game.Do("drag 300 300 501 300", "wait 1");
		Assert.Equal(0, pager.GetCurrentPage());
		Game.Do("drag 300 300 700 300", "wait 1");
		Assert.Equal(0, pager.GetCurrentPage());

		// A swipe (a fast first step) counts 5x the distance from before it to the end: 39 px
		// snaps back, 41 px turns; a drag of 100 px does not turn, a swipe of 100 px does.
		Stroke(300, 700, 630, 661);
		Game.Do("wait 1");
		Assert.Equal(0, pager.GetCurrentPage());
		Stroke(300, 700, 630, 659);
		Game.Do("wait 1");
		Assert.Equal(1, pager.GetCurrentPage());
		Game.Do("drag 400 300 500 300", "wait 1");
		Assert.Equal(1, pager.GetCurrentPage());
		Game.Do("swipe 400 300 500 300", "wait 1");
		Assert.Equal(0, pager.GetCurrentPage());
		Game.NoException();
	}

	// ---------------------------------------------------------------- AudioManager

	[Fact]
	public void MusicFollowsGameStateMenuAndLevelType()
	{
		Play.New(2);
		Game.Do(Taps.Start, "wait 1");
		Assert.Equal("music menu_music playing", Audio().music);
		Play.TapLevel(2);
		Game.Do("wait 2.5");
		Assert.Equal("music castle_pause_music playing", Audio().music);
		Game.Do(Taps.Continue, "wait 4");
		Assert.Equal("music castle_background playing", Audio().music);
		Game.Do(Taps.Pause, "wait 1");
		Assert.Equal("music castle_pause_music playing", Audio().music);

		// A level type without a MainSound: no background (warning), the default menu music in the pause.
		GM.setLevelType(GameManager.LevelType.ICE);
		Game.Do(Taps.Resume, "wait 1");
		Assert.Equal(GameManager.GameState.INGAME, GM.currentGameState);
		Assert.Equal("music castle_pause_music paused", Audio().music);
		Assert.Equal(1, Game.Count("BackgroundSound for level type ICE could not be found"));
		Game.Do(Taps.Pause, "wait 1");
		Assert.Equal("music menu_music playing", Audio().music);
		Assert.Equal(1, Game.Count("PauseMenueMusic for level type ICE"));

		GM.setLevelType(GameManager.LevelType.CASTLE);
		Game.Do(Taps.Resume, "wait 1");
		Assert.Equal("music castle_background playing", Audio().music);
		Game.Do(Taps.Pause, "wait 1");
		Assert.Equal("music castle_pause_music playing", Audio().music);
		// Quitting from the pause menu to the level selection brings back the menu music.
		Game.Do(Taps.Quit, "wait 1");
		Assert.Equal(MenuManager.Menu.MENU_LS, Game.Find<MenuManager>().currentMenu);
		Assert.Equal("music menu_music playing", Audio().music);
		Game.NoException();
	}

	[Fact]
	public void SoundOffSilencesGameAndOnResumesMusic()
	{
		Play.Start(1);
		Game.Do(Taps.Pause, "wait 1");
		Assert.Equal("music cave_pause_music playing", Audio().music);
		Game.Do(Taps.Sound, "wait 1");
		Assert.Equal(0, PlayerPrefs.GetInt(AudioManager.PREF_AUDIO_IS_SOUND_ENABLED));
		Assert.Equal(("music cave_pause_music paused", "click"), Audio());

		// Off: the background does not start, and no button, step or undo sound plays.
		Game.Do(Taps.Resume, "wait 1");
		Assert.Equal(GameManager.GameState.INGAME, GM.currentGameState);
		Play.TapTile(4, 3);
		Game.Do("wait 2");
		Assert.Equal(new Vector2(4, 3), Play.TileOf(SceneObject.Type.HATE));
		Game.Do(Taps.Undo, "wait 0.5", Taps.Undo, "wait 0.5");
		Assert.Equal(new Vector2(3, 3), Play.TileOf(SceneObject.Type.HATE));
		Assert.Equal(("music cave_pause_music paused", ""), Audio());

		// On again (in the pause menu): the music resumes; the next tap clicks.
		Game.Do(Taps.Pause, "wait 1", Taps.Sound, "wait 1");
		Assert.Equal(1, PlayerPrefs.GetInt(AudioManager.PREF_AUDIO_IS_SOUND_ENABLED));
		Assert.Equal(("music cave_pause_music playing", ""), Audio());
		Game.Do(Taps.Resume, "wait 1");
		Assert.Equal(("music cave_background playing", "click, slide_out"), Audio());
		Game.NoException();
	}

	// ---------------------------------------------------------------- languages

	[Fact]
	public void IoXmlFirstFileWithTheKeyWinsAndMissingTextIsNull()
	{
		Game.Start();
		IoXML io = Game.Find<MultiLanguageHelper>().GetComponent<IoXML>();
		TextAsset en = (TextAsset)Resources.Load("Values/strings", typeof(TextAsset));
		TextAsset de = (TextAsset)Resources.Load("Values_DE/strings", typeof(TextAsset));
		string xml = "<resources><string name=\"only_here\">Only here</string><string name=\"info_text\">Extra</string></resources>";
		TextAsset extra = new TextAsset { name = "extra", text = xml, bytes = System.Text.Encoding.UTF8.GetBytes(xml) };

		Assert.Equal("Ein Puzzlespiel über Liebe und Hass. Danke fürs Spielen!", io.getText("info_text", new[] { de, en, extra }));
		Assert.Equal("A puzzle game about love and hate. Thanks for playing!", io.getText("info_text", new[] { en, de, extra }));
		Assert.Equal("Only here", io.getText("only_here", new[] { en, de, extra }));
		Assert.Equal(0, Game.Count("Sprachtext"));

		Assert.Null(io.getText("no_such_text", new[] { en, extra }));
		Assert.Equal(1, Game.Count("Sprachtext"));
		Assert.Equal(1, Game.Count("Sprachtext no_such_text fehlt"));
		Game.NoException();
	}

	[Fact]
	public void LanguageHelperFallsBackWithoutLanguageFolder()
	{
		Game.InLanguage("es_ES", () =>
		{
			Game.Start();
			MultiLanguageHelper helper = Game.Find<MultiLanguageHelper>();
			Assert.False(helper.isSystemLanguageSupported());
			Assert.Equal("Values", helper.pathToLanguageFile);
			Assert.Equal("A puzzle game about love and hate. Thanks for playing!", helper.getText("info_text"));
			Assert.Equal(1, Game.Count("Es fehlt Sprachdatei 0 (strings) erkannte Sprache: ES"));
		});
		Game.InLanguage("de_DE", () =>
		{
			Game.Start();
			MultiLanguageHelper helper = Game.Find<MultiLanguageHelper>();
			Assert.True(helper.isSystemLanguageSupported());
			Assert.Equal("Values_DE", helper.pathToLanguageFile);
			Assert.Equal("Ein Puzzlespiel über Liebe und Hass. Danke fürs Spielen!", helper.getText("info_text"));
			Assert.Equal(0, Game.Count("Sprachdatei"));
		});
	}

	// ---------------------------------------------------------------- InputManager

	/// <summary>Records the input events it gets.</summary>
	class Recorder : InputListener
	{
		public List<string> log = new List<string>();
		static string N(GameObject o) { return o ? o.name : "-"; }
		public void touchBegin(GameObject touchedObject, Vector3 pos) { log.Add("begin " + N(touchedObject)); }
		public void touchEnd(int touchNr, GameObject touchedObject, Vector3 pos) { log.Add("end " + N(touchedObject)); }
		public void touchClick(GameObject touchedObject, Vector3 pos) { log.Add("click " + N(touchedObject)); }
		public void touchMove(Vector3 posDelta) { log.Add("move " + posDelta.x); }
		public void multiTouchPinch(Vector3 posDelta) { log.Add("pinch"); }
		public void touchSwipe(Vector3 pos1, Vector3 pos2, float velocity) { log.Add("swipe " + pos1.x + ">" + pos2.x + " v" + Mathf.RoundToInt(velocity)); }
		public void touchGUIButton(GUIButton guiButton) { log.Add("gui " + guiButton.type); }
		public void onBackPressed() { log.Add("back"); }

		public string Take() { string s = string.Join(", ", log); log.Clear(); return s; }
	}

	[Fact]
	public void InputThresholdsMakeClickDragSwipeAndBack()
	{
		LevelSelection ls = OpenLevelSelection(1);
		Recorder r = new Recorder();
		Game.Find<InputManager>().registrateInputListener(r);
		// The locked level 2's selector: a tap on it does nothing but click.
		Vector3 p = Play.Camera(CameraManager.CAMERA_MENU).WorldToScreenPoint(ls.GetSelectorByIndex(1).transform.position);
		float x = (float)Math.Round(p.x), y = (float)Math.Round(p.y);

		Stroke(y, x, x);
		Assert.Equal("begin ItemSprite, end ItemSprite, click ItemSprite", r.Take());
		// Up to 10 px from the start still clicks; the moves carry the offset from the start.
		Stroke(y, x, x - 5, x - 10, x - 10);
		Assert.Equal("begin ItemSprite, move 5, move 10, end ItemSprite, click ItemSprite", r.Take());
		Game.Do("wait 1");
		Stroke(y, x, x - 10, x - 20, x - 20);
		Assert.Equal("begin ItemSprite, move 10, move 20, end ItemSprite", r.Take());
		Game.Do("wait 1");
		Stroke(y, x, x - 11, x - 11);
		Assert.Equal("begin ItemSprite, move 11, end ItemSprite", r.Take());
		Game.Do("wait 1");
		// 66 px in a frame (3960 px/s) is no swipe; 67 px (4020 px/s) is.
		Stroke(y, x, x - 66, x - 66);
		Assert.Equal("begin ItemSprite, move 66, end ItemSprite", r.Take());
		Game.Do("wait 1");
		Stroke(y, x, x + 67, x + 67);
		Assert.Equal("begin ItemSprite, move -67, swipe " + x + ">" + (x + 67) + " v4020", r.Take());
		// Input is off for SWIPE_DELAY_SECONDS after the swipe's fast step.
		Game.Do("tap 300 300", "key Escape", "wait 0.2", "key Escape");
		Assert.Equal("", r.Take());
		Game.Do("wait 0.1", "tap 300 300");
		Assert.Equal("begin -, end -", r.Take());
		// A fast step held past SWIPE_DELAY_SECONDS is no swipe when released, whatever the frame times.
		for (int i = 0; i < 32; i++)
		{
			if (i == 20) Engine.frameStep = 1f / 120;
			Engine.SetTouch(new Vector2(i == 0 ? x : x + 67, y), i == 0 ? TouchPhase.Began : i == 31 ? TouchPhase.Ended : TouchPhase.Moved);
			Engine.Step();
		}
		Engine.frameStep = 1f / 60;
		Assert.DoesNotContain("swipe", r.Take());
		Game.Do("wait 1");

		// The distance threshold: at 600 frames a second, 15 px is fast enough but too short.
		float step = Engine.frameStep;
		try
		{
			Engine.frameStep = 1f / 600;
			Stroke(y, x, x + 15, x + 15);
			Assert.Equal("begin ItemSprite, move -15, end ItemSprite", r.Take());
			Game.Do("wait 1");
			Stroke(y, x, x + 16, x + 16);
			Assert.Equal("begin ItemSprite, move -16, swipe " + x + ">" + (x + 16) + " v9600", r.Take());
			Game.Do("wait 1");
		}
		finally { Engine.frameStep = step; }

		Game.Do("key Escape");
		Assert.Equal("back", r.Take());
		Assert.Equal(MenuManager.Menu.MENU_MAIN, Game.Find<MenuManager>().currentMenu);
		Game.NoException();
	}
}
