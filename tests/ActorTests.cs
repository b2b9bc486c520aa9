using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>The actors that react to talk, the red button, the credits and the "Load next Level" button, played
/// through the example's scene with taps on tiles, actors and the printed buttons.</summary>
public class ActorTests
{
	const SceneObject.Type HATE = SceneObject.Type.HATE, LOVE = SceneObject.Type.LOVE;

	// love talk from LOVE (8,2) sends the Ambitious (14,2) toward it until LOVE blocks it;
	// an undo typed while it runs is refused and the run goes on
	[Fact]
	public void AmbitiousRunsTowardLoveTalkUntilBlockedAndUndoCannotStopIt()
	{
		Play.Start(4);
		Play.TapTile(8, 2);
		Game.Do("wait 1");
		Play.TapTile(14, 2);
		Game.Do("wait 1.8");
		Assert.InRange(Play.TileOf(SceneObject.Type.AMBITIOUS).x, 10, 13);
		Game.Screen();
		Game.Do(Taps.Undo);
		Assert.Contains("undo_failed", Game.Sounds(Game.Screen()));
		Game.Do("wait 4");
		Assert.Equal(new Vector2(9, 2), Play.TileOf(SceneObject.Type.AMBITIOUS));
		Game.NoException();
	}

	// hate talk from HATE (4,2) pushes the Magic (2,2) left into the Lazy (1,2): the Lazy
	// disappears and the Magic takes its tile
	[Fact]
	public void MagicRemovesTheBlockingActorAndTakesItsTile()
	{
		Play.Start(4);
		Play.TapTile(2, 2);
		Game.Do("wait 3");
		Assert.Equal(new Vector2(1, 2), Play.TileOf(SceneObject.Type.MAGIC));
		Assert.True(Game.Find<Lazy>().isDisappeared());
		Assert.Contains("magic", Game.Sounds(Game.Screen()));
		Game.NoException();
	}

	// castle_01: LOVE (6,2) steps left, love talk makes the Magic (7,2) step one tile after it;
	// a second love talk runs it into LOVE, who stays
	[Fact]
	public void MagicStepsOneTileButCannotRemoveAPlayer()
	{
		Play.Start(2);
		Play.TapTile(6, 2);
		Game.Do("wait 1");
		Play.TapTile(5, 2);
		Game.Do("wait 2");
		Play.TapTile(7, 2);
		Game.Do("wait 3");
		Assert.Equal(new Vector2(6, 2), Play.TileOf(SceneObject.Type.MAGIC));
		Game.Screen();
		Play.TapTile(6, 2);
		Game.Do("wait 3");
		Assert.Equal(new Vector2(6, 2), Play.TileOf(SceneObject.Type.MAGIC));
		Assert.Equal(new Vector2(5, 2), Play.TileOf(LOVE));
		Assert.DoesNotContain("magic", Game.Sounds(Game.Screen()));
		Game.NoException();
	}

	// cave_02's Breakable (6,2) reacts to HATE_TALK only: LOVE's talk leaves it solid, HATE's
	// breaks it, and HATE then walks into its tile
	[Fact]
	public void BreakableBreaksOnHateTalkOnlyAndBecomesPassable()
	{
		Play.Start(4);
		Breakable breakable = Game.Find<Breakable>();
		Play.TapTile(8, 2);
		Game.Do("wait 1");
		Play.TapTile(6, 2);
		Game.Do("wait 2");
		Assert.True(breakable.isSolid && breakable.collider.enabled);
		Play.TapTile(4, 2);
		Game.Do("wait 1");
		Play.TapTile(6, 2);
		Game.Do("wait 2");
		Assert.False(breakable.isSolid || breakable.collider.enabled);
		Play.TapTile(6, 2);
		Game.Do("wait 3");
		Assert.Equal(new Vector2(6, 2), Play.TileOf(HATE));
		Game.NoException();
	}

	// machine_01: hate talk moves the fan (5,2) to (6,2) and the wind follows up to the
	// ceiling (y 8); HATE floats in it; LOVE joining blocks the wind until it leaves
	[Fact]
	public void BlowingWindFollowsTheFanCarriesOnePlayerAndTwoBlockIt()
	{
		Play.Start(3);
		Assert.Equal("5,3 5,4 5,5 5,6 5,7", WindTiles());
		Play.TapTile(5, 2);
		Game.Do("wait 2");
		Assert.Equal(new Vector2(6, 2), Play.TileOf(SceneObject.Type.BLOWING));
		Assert.Equal("6,3 6,4 6,5", WindTiles());
		Play.TapTile(6, 5);
		Game.Do("wait 4");
		Assert.Equal(new Vector2(6, 5), Play.TileOf(HATE));
		Play.TapTile(1, 2);
		Game.Do("wait 0.5");
		Play.TapTile(6, 3);
		Game.Do("wait 5");
		Assert.Equal("", WindTiles());
		Play.TapTile(4, 2);
		Game.Do("wait 3");
		Assert.Equal(new Vector2(4, 2), Play.TileOf(LOVE));
		Assert.Equal("6,3 6,4 6,5", WindTiles());
		Game.NoException();
	}

	// LOVE's talk pulls the lazy actor off its ledge into the wind: an actor that is no player
	// blocks the wind, and it lands on the fan
	[Fact]
	public void BlowingIsBlockedByAnotherActorInTheWind()
	{
		Play.Start(3);
		// Put into the wind and out again within 0.3 s, as a teleport moves it, the lazy actor blocks nothing.
		Actor lazy = Game.Find<Lazy>();
		lazy.switchToPosition(Scene.Tile(5, 5), false);
		Engine.Step();
		lazy.switchToPosition(Scene.Tile(6, 7), false);
		Game.Do("wait 0.5");
		Assert.Equal("5,3 5,4 5,5 5,6 5,7", WindTiles());
		Play.TapTile(1, 2);
		Game.Do("wait 0.5");
		Play.TapTile(6, 7);
		Game.Do("wait 4");
		Assert.Equal(new Vector2(5, 3), Play.TileOf(SceneObject.Type.LAZY));
		Assert.Equal("", WindTiles());
		Game.NoException();
	}

	// HATE at the cliff (11,4) talks to the Teleport (18,2): a beam line runs from it to HATE,
	// and 0.7 s later the two swap tiles
	[Fact]
	public void TeleportBeamsToTheTalkerAndSwapsAfterPointSevenSeconds()
	{
		Play.Start(1);
		Play.TapTile(16, 4);
		Game.Do("wait 7");
		Assert.Equal(new Vector2(11, 4), Play.TileOf(HATE));
		Play.TapTile(18, 2);
		for (int i = 0; i < 300 && BeamParts().Length == 0; i++) Game.Do("wait 0.0167");
		Vector3 hate = Scene.Tile(11, 4), teleport = Scene.Tile(18, 2);
		Transform[] parts = BeamParts();
		Assert.True(parts.Min(p => Vector2.Distance(p.position, hate)) < GameManager.TILE_SIZE);
		Assert.True(parts.Min(p => Vector2.Distance(p.position, teleport)) < GameManager.TILE_SIZE);
		// No gaps: each part lies within a part's width (40) of the next one along the line.
		Vector2[] line = parts.Select(p => (Vector2)p.position).OrderBy(p => Vector2.Distance(p, teleport)).ToArray();
		Assert.True(line.Zip(line.Skip(1), Vector2.Distance).Max() <= 40);
		Game.Do("wait 0.6");
		Assert.Equal(new Vector2(11, 4), Play.TileOf(HATE));
		Game.Do("wait 0.2");
		Assert.Equal(new Vector2(18, 2), Play.TileOf(HATE));
		Assert.Equal(new Vector2(11, 4), Play.TileOf(SceneObject.Type.TELEPORT));
		Assert.Empty(BeamParts());
		Game.NoException();
	}

	// HATE drops from the cliff onto the red button (12,1): camera out, input off, every beam
	// object beamed out, level 2 unlocked and stored, its loading screen shows
	[Fact]
	public void RedButtonBeamsOutUnlocksAndLoadsTheNextLevel()
	{
		Play.Start(1);
		Play.TapTile(16, 4);
		Game.Do("wait 7");
		Game.Screen();
		Play.TapTile(14, 2);
		Game.Do("wait 2");
		CameraManager cameras = Game.Find<CameraManager>();
		Assert.Equal(CameraManager.STATE.ZOOMED_OUT, cameras.state);
		Assert.False(cameras.isInputEnabled);
		Game.Do("wait 6");
		string screen = Game.Screen();
		Assert.Contains("red_button, zoom_out, beam, beam, beam", Game.Sounds(screen));
		Assert.Contains("MenuLoading/Title \"Level 2\"", screen);
		Assert.Contains("MenuLoading/MENU_LOADING_CONTINUE", screen);
		Assert.Equal(2, PlayerPrefs.GetInt(LevelSelection.PREF_UNLOCKED_LEVEL_COUNT));
		Game.NoException();
	}

	// with the credits special the red button of level 5 leads to the main menu, level removed,
	// nothing unlocked; the next time the loading screen of level 6 shows again
	[Fact]
	public void CreditsSpecialReturnsToTheMainMenuOnce()
	{
		Play.Start(5);
		Game.Find<GameManager>().EnableCreditsSpecial();
		Play.TapTile(5, 2);
		Game.Do("wait 8");
		string screen = Game.Screen();
		Assert.Contains("MenuMain/MENU_START", screen);
		Assert.DoesNotContain("MenuLoading", screen);
		Assert.Null(Game.Find<LevelImporter>());
		Assert.Equal(5, PlayerPrefs.GetInt(LevelSelection.PREF_UNLOCKED_LEVEL_COUNT));
		Play.FromMainMenu(5);
		Play.TapTile(5, 2);
		Game.Do("wait 8");
		Assert.Contains("MenuLoading/Title \"Level 6\"", Game.Screen());
		Assert.Equal(6, PlayerPrefs.GetInt(LevelSelection.PREF_UNLOCKED_LEVEL_COUNT));
		Game.NoException();
	}

	// the red button of the last level (11) shows the credits; they scroll up, and 3 s
	// after their end (3050 units at 60/s) the main menu shows; a tap on the easter egg changes nothing
	[Fact]
	public void CreditsAfterTheLastLevelScrollAndReturnToTheMainMenu()
	{
		float start = ToCredits();
		Play.Tap(Play.Camera(CameraManager.CAMERA_MENU), new Vector3(1000, 700, 0));
		float y = Game.Find<Credits>().transform.position.y;
		Game.Do("wait " + (53.5f - (Time.time - start)).ToString(System.Globalization.CultureInfo.InvariantCulture));
		Assert.Contains("MenuCredits/Credits", Game.Screen());
		Assert.True(Game.Find<Credits>().transform.position.y > y + 2500);
		Game.Do("wait 0.5");
		string screen = Game.Screen();
		Assert.DoesNotContain("MenuCredits", screen);
		Assert.Contains("MenuMain/MENU_START", screen);
		Game.NoException();
	}

	// a tap anywhere but the easter egg leaves the credits at once, with a click
	[Fact]
	public void CreditsTapReturnsToTheMainMenuAtOnce()
	{
		ToCredits();
		Game.Screen();
		Game.Do("tap 300 300");
		string screen = Game.Screen();
		Assert.DoesNotContain("MenuCredits", screen);
		Assert.Contains("MenuMain/MENU_START", screen);
		Assert.Contains("click", Game.Sounds(screen));
		Game.NoException();
	}

	// "Load next Level" (GUI rect 200,10,200,50; tapped at its top, clear of the movie button)
	// loads castle_01 from the main menu and starts it; a second press replaces it with machine_01
	[Fact]
	public void LoadNextLevelButtonLoadsAndStartsTheNextLevelPrefab()
	{
		Game.Start();
		Game.Do("wait 1", "tap 300 620", "wait 4");
		Assert.Contains("castle_01(Clone)/HATE(Clone)", Game.Screen());
		Assert.Equal(new Vector2(2, 2), Play.TileOf(HATE));
		Play.TapTile(3, 2);
		Game.Do("wait 2");
		Assert.Equal(new Vector2(3, 2), Play.TileOf(HATE));
		Game.Do("tap 300 620", "wait 4");
		string screen = Game.Screen();
		Assert.Contains("machine_01(Clone)/HATE(Clone)", screen);
		Assert.DoesNotContain("castle_01", screen);
		Assert.Single(Object.FindObjectsOfType(typeof(LevelImporter)));
		Play.TapTile(4, 2);
		Game.Do("wait 2");
		Assert.Equal(new Vector2(4, 2), Play.TileOf(HATE));
		Game.NoException();
	}

	/// <summary>Plays level 11 (the last) up to its red button and waits until the credits show; returns
	/// the game time they appeared at.</summary>
	static float ToCredits()
	{
		Play.Start(11);
		Play.TapTile(5, 2);
		for (int i = 0; i < 900 && !Game.Screen().Contains("MenuCredits/Credits"); i++) Game.Do("wait 0.0167");
		Assert.Equal(11, PlayerPrefs.GetInt(LevelSelection.PREF_UNLOCKED_LEVEL_COUNT));
		return Time.time;
	}

	static string WindTiles()
	{
		GameManager gm = Game.Find<GameManager>();
		return string.Join(" ", Object.FindObjectsOfType(typeof(Wind)).Cast<Wind>()
			.Select(w => gm.getTileCoords(w.transform.position)).OrderBy(t => t.x).ThenBy(t => t.y).Select(t => t.x + "," + t.y));
	}

	static Transform[] BeamParts()
	{
		return Object.FindObjectsOfType(typeof(exSprite)).Cast<exSprite>()
			.Where(s => s.gameObject.name == "BeamLinePart(Clone)").Select(s => s.transform).ToArray();
	}
}
