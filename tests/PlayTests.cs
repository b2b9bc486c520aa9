/*
 * Plays levels end to end: loading from the level selection, the beam-in start, walking,
 * selecting, talking, undo, the pause menu, restart, zoom and background motion. Positions are
 * checked as tile coordinates obtained from the GameManager. Timed waits sit between taps so that
 * moves and animations finish before each assertion. Helpers look up the GameManager and actors
 * again on every call, so they see whatever objects exist after a restart or a level change.
 */
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Loading and playing a level, as a player taps and types it.</summary>
public class PlayTests
{
	static GameManager GM { get { return Game.Find<GameManager>(); } }

	/// <summary>
	/// The tile under the selector, which marks the selected player or its walk target.
	/// </summary>
	static Vector2 SelectorTile() { return GM.getTileCoords(GM.GetCursorPos()); }

	static Vector2 V(float x, float y) { return new Vector2(x, y); }

	/// <summary>
	/// True when at least one actor of the type exists, whatever its state.
	/// </summary>
	static bool Exists(SceneObject.Type type) { return Object.FindObjectsOfType(typeof(Actor)).Cast<Actor>().Any(a => a.type == type); }

	/// <summary>The main menu's start button, then the level selection.</summary>
	static void OpenLevelSelection(int unlocked)
	{
		Play.New(unlocked);
		Game.Do(Taps.Start, "wait 1");
	}

	[Fact]
	public void TappingALevelLoadsItAndContinueStartsIt()
	{
		OpenLevelSelection(1);
		Game.Screen();
		Play.TapLevel(1);
		Game.Do("wait 0.2");
		string loading = Game.Screen();
		// After 0.2 s the loading screen already shows the level's title and description, but not
		// yet its continue button.
		Assert.Contains("textmesh MenuLoading/Title \"Level 1\"", loading);
		Assert.Contains("textmesh MenuLoading/Description \"Deep in a dark cave, the two friends look for the red button.\"", loading);
		Assert.DoesNotContain("MENU_LOADING_CONTINUE", loading);
		// At 2.5 s in total the continue button is fully shown at its final rect.
		Game.Do("wait 2.3");
		string loaded = Game.Screen();
		Assert.Contains("gui MenuLoading/MENU_LOADING_CONTINUE texture=btn_menu_loading_continue alpha=1 rect=(500, 94, 135, 68)", loaded);
		Assert.Equal("slide_in", Game.Sounds(loaded));
		Assert.NotNull(Game.Find<LevelImporter>());
		// The normal placeholders are replaced; the beam ones (LOVE, HATE, RED_BUTTON) wait for the start.
		Assert.True(Exists(SceneObject.Type.LAZY) && Exists(SceneObject.Type.TELEPORT) && Game.Find<Cloud>() != null);
		// Sorted by name, so the expected order is alphabetical.
		Assert.Equal(new[] { SceneObject.Type.HATE, SceneObject.Type.LOVE, SceneObject.Type.RED_BUTTON },
			Object.FindObjectsOfType(typeof(Placeholder)).Cast<Placeholder>().Select(p => p.type).OrderBy(t => t.ToString()).ToArray());
		Assert.Equal(MenuManager.Menu.MENU_LOADING, Game.Find<MenuManager>().currentMenu);
		Game.Do(Taps.Continue, "wait 0.3");
		// Once the level starts, the current menu is the pause menu and the game state is in-game.
		Assert.Equal(MenuManager.Menu.MENU_PAUSE, Game.Find<MenuManager>().currentMenu);
		Assert.Equal(GameManager.GameState.INGAME, GM.currentGameState);
		Assert.Contains("gui IngameGUI/INGAME_PAUSE", Game.Screen());
		Game.NoException();
	}

	[Fact]
	public void LevelStartBeamsInAndSelectsHate()
	{
		OpenLevelSelection(1);
		Play.TapLevel(1);
		Game.Do("wait 2.5", Taps.Continue);
		Game.Screen();
		Game.Do("wait 0.7");
		// The players beam in one after the other: LOVE by 0.7 s, HATE by 1.5 s, the red button by
		// 2.3 s.
		Assert.True(Exists(SceneObject.Type.LOVE) && !Exists(SceneObject.Type.HATE));
		Game.Do("wait 0.8");
		Assert.True(Exists(SceneObject.Type.HATE) && Game.Find<RedButton>() == null);
		Game.Do("wait 0.8");
		string start = Game.Screen();
		Assert.NotNull(Game.Find<RedButton>());
		// Three beams, one each for LOVE, HATE and the red button, then the camera zooms in.
		Assert.Equal("beam, beam, beam, zoom_in", Game.Sounds(start));
		// HATE is selected first, at its start tile (3,3), and the selector is still fading in.
		Assert.Equal(V(3, 3), SelectorTile());
		Assert.Matches(@"sprite GameManager/Selector\(Clone\) Selector\(Clone\) alpha=0\.\d+ at=\(177\.78, 177\.78\)", start);
		Assert.Equal(new Vector3(639, 360, -1000), Play.Camera(CameraManager.CAMERA_MAIN).transform.position);
		Assert.Contains("music cave_background playing", start);
		Game.Do("wait 1");
		// A second later the selector is fully opaque.
		Assert.Contains("sprite GameManager/Selector(Clone) Selector(Clone) alpha=1 ", Game.Screen());
		Game.NoException();
	}

	[Fact]
	public void WalkJumpsStepDropsIntoGapStopsAtCliffRefusesEndlessDrop()
	{
		Play.Start(1);
		// Tapping (8,4) targets the gap below it: the selector moves to (8,3).
		Play.TapTile(8, 4);
		Assert.Contains("sprite GameManager/TouchIndicator(Clone)", Game.Screen());
		Game.Do("wait 0.5");
		Assert.Equal(V(8, 3), SelectorTile());
		Game.Do("wait 0.6");
		// After 1.1 s HATE is part way, on (6,4), and the touch indicator has gone.
		Assert.Equal(V(6, 4), Play.TileOf(SceneObject.Type.HATE));
		Assert.DoesNotContain("TouchIndicator", Game.Screen());
		// The landing tile stays reserved from the frame the drop ends.
		Actor hate = Object.FindObjectsOfType(typeof(Actor)).Cast<Actor>().First(a => a.type == SceneObject.Type.HATE);
		// Steps one frame at a time, at most 300 frames, until the drop into (8,3) has ended.
		for (int i = 0; i < 300 && (hate.isActorFalling() || Play.TileOf(SceneObject.Type.HATE) != V(8, 3)); i++) Engine.Step();
		Assert.Same(hate, GM.getReservationInformationFor(Scene.Tile(8, 3)).reserver);
		Game.Do("wait 4");
		Assert.Equal(V(8, 3), Play.TileOf(SceneObject.Type.HATE));
		// Tapping beyond the cliff stops the walk at its edge, (11,4).
		Play.TapTile(16, 4);
		Game.Do("wait 0.5");
		Assert.Equal(V(11, 4), SelectorTile());
		Game.Do("wait 5");
		Assert.Equal(V(11, 4), Play.TileOf(SceneObject.Type.HATE));
		// LOVE at the level's left end: a tap at the screen's left edge, above LOVE's row.
		Game.Do(Taps.Switch, "wait 1");
		Play.Tap(Play.Camera(CameraManager.CAMERA_MAIN), new Vector3(0, 280, 0));
		Game.Do("wait 0.1");
		Assert.Contains("LOVE(Clone) anim=wont_fall", Game.Screen());
		Game.Do("wait 2");
		Assert.Equal(V(1, 3), Play.TileOf(SceneObject.Type.LOVE));
		Assert.Equal(V(1, 3), SelectorTile());
		Game.NoException();
	}

	[Fact]
	public void TappingTheOtherPlayerOrSwitchSelectsIt()
	{
		Play.Start(1);
		// Tapping LOVE's tile selects it without moving anyone.
		Play.TapTile(1, 3);
		Game.Do("wait 0.5");
		Assert.Equal(V(1, 3), SelectorTile());
		Play.TapTile(2, 3);
		Game.Do("wait 1.5");
		Assert.Equal(V(2, 3), Play.TileOf(SceneObject.Type.LOVE));
		Assert.Equal(V(3, 3), Play.TileOf(SceneObject.Type.HATE));
		Game.Screen();
		Game.Do(Taps.Switch, "wait 0.5");
		// Switch puts the selection back on HATE, with a click.
		Assert.Equal(V(3, 3), SelectorTile());
		Assert.Equal("click", Game.Sounds(Game.Screen()));
		Game.NoException();
	}

	[Fact]
	public void TalkFliesToTheTargetButNotToOneStraightBelow()
	{
		Play.Start(2);
		// HATE jumps onto SCARED and taps it: less than half a tile sideways, no talk.
		Play.TapTile(4, 3);
		Game.Do("wait 2");
		Assert.Equal(V(4, 3), Play.TileOf(SceneObject.Type.HATE));
		// Tapping the creature straight below gives no talk, so SCARED stays solid.
		Play.TapTile(4, 2);
		Assert.Null(Game.Find<Talk>());
		Game.Do("wait 1");
		Assert.True(Game.Find<Scared>().isSolid);
		Play.TapTile(2, 2);
		Game.Do("wait 3");
		Assert.Equal(V(2, 2), Play.TileOf(SceneObject.Type.HATE));
		Game.Screen();
		Play.TapTile(4, 2);
		Talk talk = Game.Find<Talk>();
		Assert.Equal(Talk.TalkType.HATE_TALK, talk.talkType);
		float start = talk.transform.position.x;
		Game.Do("wait 0.2");
		// The talk flies right, moving more than 50 units in 0.2 s, and SCARED does not react
		// before it arrives.
		Assert.True(talk.transform.position.x > start + 50);
		Assert.True(Game.Find<Scared>().isSolid);
		Game.Do("wait 0.5");
		// By 0.7 s the talk has reached SCARED and is gone, and SCARED ducks.
		Assert.Null(Game.Find<Talk>());
		string heard = Game.Screen();
		Assert.Contains("SCARED(Clone) anim=go_down", heard);
		Assert.Equal("scared_down", Game.Sounds(heard));
		Game.NoException();
	}

	[Fact]
	public void LazyStepsTowardLoveTalkAndAwayFromHateTalk()
	{
		Play.Start(1);
		// HATE walks to the cliff and talks to the Lazy, which steps away from hate talk, from 15
		// to 16.
		Play.TapTile(11, 4);
		Game.Do("wait 6");
		Play.TapTile(15, 2);
		Game.Do("wait 3");
		Assert.Equal(V(16, 2), Play.TileOf(SceneObject.Type.LAZY));
		// HATE waits in the gap; LOVE walks over it to the cliff and talks.
		Play.TapTile(8, 3);
		Game.Do("wait 4", Taps.Switch, "wait 1");
		Play.TapTile(11, 4);
		Game.Do("wait 8");
		Assert.Equal(V(11, 4), Play.TileOf(SceneObject.Type.LOVE));
		Play.TapTile(16, 2);
		Game.Do("wait 3");
		// LOVE's talk from the same spot draws it one tile back, toward the talker.
		Assert.Equal(V(15, 2), Play.TileOf(SceneObject.Type.LAZY));
		Game.NoException();
	}

	[Fact]
	public void ScaredDucksOnHateTalkAndStandsUpOnLoveTalk()
	{
		Play.Start(2);
		Game.Screen();
		Play.TapTile(4, 2);
		Game.Do("wait 0.7");
		Scared scared = Game.Find<Scared>();
		string down = Game.Screen();
		Assert.Contains("SCARED(Clone) anim=go_down", down);
		Assert.Equal("scared_down", Game.Sounds(down));
		// Ducking makes SCARED passable.
		Assert.False(scared.isSolid);
		// LOVE walks through the freed tile and talks from the other side.
		Game.Do(Taps.Switch, "wait 0.5");
		Play.TapTile(3, 2);
		Game.Do("wait 3");
		Assert.Equal(V(3, 2), Play.TileOf(SceneObject.Type.LOVE));
		Game.Screen();
		Play.TapTile(4, 2);
		Game.Do("wait 0.3");
		string up = Game.Screen();
		Assert.Contains("SCARED(Clone) anim=go_up", up);
		Assert.Equal("scared_up", Game.Sounds(up));
		// Love talk makes it solid again.
		Assert.True(scared.isSolid);
		Game.NoException();
	}

	[Fact]
	public void UndoPutsActorsBackThenFails()
	{
		Play.Start(1);
		Play.TapTile(8, 4);
		Game.Do("wait 5", Taps.Switch, "wait 0.5");
		Play.TapTile(2, 3);
		Game.Do("wait 2");
		Assert.Equal(V(2, 3), Play.TileOf(SceneObject.Type.LOVE));
		Game.Screen();
		// Undo reverts the moves newest first: LOVE's walk first, while HATE stays on (8,3).
		Game.Do(Taps.Undo, "wait 0.5");
		Assert.Equal("undo_success", Game.Sounds(Game.Screen()));
		Assert.Equal(V(1, 3), Play.TileOf(SceneObject.Type.LOVE));
		Assert.Equal(V(8, 3), Play.TileOf(SceneObject.Type.HATE));
		Game.Do(Taps.Undo, "wait 0.5");
		// The second undo reverts HATE's earlier walk back to (3,3).
		Assert.Equal(V(3, 3), Play.TileOf(SceneObject.Type.HATE));
		Assert.Equal(V(1, 3), Play.TileOf(SceneObject.Type.LOVE));
		Game.Screen();
		// Both moves are undone, so a third undo fails. The Switch was not a move to take back.
		Game.Do(Taps.Undo, "wait 0.5");
		Assert.Equal("undo_failed", Game.Sounds(Game.Screen()));
		Assert.Equal(V(3, 3), Play.TileOf(SceneObject.Type.HATE));
		Game.NoException();
	}

	[Fact]
	public void PauseMenuResumesRestartsAndQuits()
	{
		Play.Start(2);
		Play.TapTile(4, 2);
		Game.Do("wait 2");
		Assert.False(Game.Find<Scared>().isSolid);
		Game.Screen();
		Game.Do(Taps.Pause, "wait 1.5");
		string paused = Game.Screen();
		Assert.Contains("gui MenuPause/MENU_PAUSE_RESUME texture=btn_menu_pause_resume alpha=1 rect=(500, 414, 135, 68)", paused);
		Assert.Contains("music castle_pause_music playing", paused);
		// The pause menu swaps the level music for the pause music, and resuming swaps it back.
		Assert.Equal("click, click, slide_in", Game.Sounds(paused));
		Game.Do(Taps.Resume, "wait 1");
		string resumed = Game.Screen();
		Assert.DoesNotContain("MenuPause", resumed);
		Assert.Contains("music castle_background playing", resumed);
		// Escape opens the pause menu; a second Escape resumes the game.
		Game.Do("key Escape", "wait 1.5");
		Assert.Contains("gui MenuPause/MENU_PAUSE_RESTART", Game.Screen());
		Game.Do("key Escape", "wait 1");
		Assert.Equal(GameManager.GameState.INGAME, GM.currentGameState);
		Game.Do(Taps.Pause, "wait 1.5", Taps.Restart, "wait 4");
		Assert.Equal(GameManager.GameState.INGAME, GM.currentGameState);
		// Restart undoes the duck, and HATE is selected again on its start tile (2,2).
		Assert.True(Game.Find<Scared>().isSolid);
		Assert.Equal(V(2, 2), SelectorTile());
		Game.Do(Taps.Pause, "wait 1.5", Taps.Quit, "wait 1.5");
		string quit = Game.Screen();
		// Quit removes the level and returns to the level selection with the menu music.
		Assert.Null(Game.Find<LevelImporter>());
		Assert.Contains("LevelSelection/Pager/LevelSelector(Clone)", quit);
		Assert.Contains("music menu_music playing", quit);
		Game.NoException();
	}

	// cave_02: HATE steps to (3,2); the restart comes while the Ambitious (14,2) still runs toward
	// LOVE; the level is put back
	[Fact]
	public void RestartWhileAnActorRunsPutsTheLevelBack()
	{
		Play.Start(4);
		Play.TapTile(3, 2);
		Game.Do("wait 1");
		Play.TapTile(8, 2);
		Game.Do("wait 1");
		Play.TapTile(14, 2);
		Game.Do("wait 0.3", Taps.Pause, "wait 1.5", Taps.Restart, "wait 0.8");
		// 0.8 s after the restart the Ambitious is still moving; after 4 s more it is back on
		// (14,2) and HATE is back on (4,2).
		Assert.False(Object.FindObjectsOfType(typeof(Ambitious)).Cast<Actor>().Single().IsStill());
		Game.Do("wait 4");
		Assert.Equal(V(14, 2), Play.TileOf(SceneObject.Type.AMBITIOUS));
		Assert.Equal(V(4, 2), Play.TileOf(SceneObject.Type.HATE));
		Game.Screen();
		Game.Do(Taps.Undo, "wait 0.5");
		// The restart clears the undo history, so undo fails.
		Assert.Equal("undo_failed", Game.Sounds(Game.Screen()));
		Game.NoException();
	}

	[Fact]
	public void ZoomShowsTheWholeLevelAndBackOnTheSelectorWithParallax()
	{
		Play.Start(1);
		Camera camera = Play.Camera(CameraManager.CAMERA_MAIN);
		// The layer was placed at (680, 600) with the camera at (960, 720); its ratio is 0.5.
		Transform parallax = Game.Find<ParallaxLayer>().transform;
		Play.TapTile(11, 4);
		Game.Do("wait 6");
		// The camera moved by (-120, -360) from the layer's reference; at ratio 0.5 the layer
		// moves by (-60, -180).
		Assert.Equal(new Vector3(840, 360, -1000), camera.transform.position);
		Assert.Equal(new Vector3(680 - 60, 600 - 180, 50), parallax.position);
		Game.Screen();
		Game.Do(Taps.Zoom, "wait 0.2");
		Assert.Equal("zoom_out", Game.Sounds(Game.Screen()));
		Assert.Equal(720, camera.orthographicSize);
		Assert.Equal(new Vector3(960, 720, -1000), camera.transform.position);
		Assert.Equal(new Vector3(680, 600, 50), parallax.position);
		// While zoomed out, a tile tap shows no indicator and HATE does not move.
		Play.TapTile(8, 4);
		Assert.DoesNotContain("TouchIndicator", Game.Screen());
		Game.Do("wait 2");
		Assert.Equal(V(11, 4), Play.TileOf(SceneObject.Type.HATE));
		// LOVE is selected while zoomed out; zooming in centres on it.
		Game.Do(Taps.Switch, "wait 0.5");
		// Switching while zoomed out leaves the camera where it is.
		Assert.Equal(new Vector3(960, 720, -1000), camera.transform.position);
		Game.Screen();
		Game.Do(Taps.Zoom, "wait 0.2");
		Assert.Equal("zoom_in", Game.Sounds(Game.Screen()));
		Assert.Equal(360, camera.orthographicSize);
		Assert.Equal(new Vector3(639, 360, -1000), camera.transform.position);
		// Centred on LOVE at (639, 360), the offset from (960, 720) is (-321, -360); halved, that
		// gives (-160.5, -180).
		Assert.Equal(new Vector3(680 - 160.5f, 600 - 180, 50), parallax.position);
		Game.NoException();
	}

	[Fact]
	public void CloudDriftsAndWrapsAround()
	{
		Play.Start(1);
		Transform cloud = Game.Find<Cloud>().transform;
		float y = cloud.position.y;
		bool wrapped = false;
		// 50 half-second steps, 25 s in all, during which at least one wrap must occur.
		for (int i = 0; i < 50; i++)
		{
			float x = cloud.position.x;
			Game.Do("wait 0.5");
			if (cloud.position.x < x)
			{
				// A wrap happens only past the right edge, from x at least 1950 to x at most -30.
				Assert.True(x >= 1920 + 80 - 50 && cloud.position.x <= -80 + 50);
				wrapped = true;
			}
			else Assert.Equal(50, cloud.position.x - x, 1);
			Assert.Equal(y, cloud.position.y);
		}
		Assert.True(wrapped);
		Game.NoException();
	}
}
