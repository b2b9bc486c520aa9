/*
 * Walks the menus the way a player would: the start screen, the dialogs, the sound switch, the
 * info screen, the tutorial pager and the level selection. Taps use the fixed button centres of
 * Taps and are followed by waits so that slide animations finish. Helper parsers read element
 * names, sprites and positions out of the printed screen lines, for example "at=(x, y)".
 */
using System;
using System.Linq;
using UnityEngine;
using Xunit;

/// <summary>Start, dialogs, sound switch and the menus.</summary>
public class MenuTests
{
	[Fact]
	public void StartShowsMainMenuSlidingInWithMusic()
	{
		// Only 0.2 s have run, so the start button is still sliding in. The 1.5 s wait lets it
		// reach its final rect.
		Game.Start(seconds: 0.2f);
		string early = Game.Screen();
		string main = Game.Show("wait 1.5");
		Assert.Equal("slide_in", Game.Sounds(early));
		Assert.Contains("rect=(500, 318, 135, 68)", Game.Line(main, "MenuMain/MENU_START"));
		Assert.DoesNotContain("rect=(500, 318,", Game.Line(early, "MenuMain/MENU_START"));
		foreach (string button in new[] { "MENU_START texture=btn_start_EN", "MENU_SOUND texture=btn_sound_on", "MENU_TUTORIAL", "MENU_INFO" })
			Assert.Contains("gui MenuMain/" + button, main);
		foreach (string hidden in new[] { "MenuInfo", "MenuTutorial", "LevelSelection", "MenuLoading", "MenuPause", "MenuCredits", "IngameGUI" })
			Assert.DoesNotContain(hidden, main);
		Assert.Contains("music menu_music playing", main);
		Assert.Equal(0, Game.Count("Warning") + Game.Count("Error"));
		Game.NoException();
	}

	[Fact]
	public void PerformanceWarningOnlyBelowMinimumUntilAccepted()
	{
		string key = MenuMain.PREF_PERFORMANCE_DIALOG_WAS_SHOWN;
		// The warning is triggered by system memory alone here: 343 shows no dialog and 342 shows
		// it, both with 128 of graphics memory.
		Game.Start(343, 128);
		Assert.DoesNotContain("DIALOG", Game.Screen());
		Game.Start(342, 128);
		Assert.Contains("gui DialogManager/PERFORMANCE_WARNING_DIALOG ", Game.Screen());
		// Accepting stores the "shown" pref and keeps the game running.
		Assert.DoesNotContain("DIALOG", Game.Show(Taps.Positive, "wait 1"));
		Assert.Equal(1, PlayerPrefs.GetInt(key));
		Assert.False(Engine.HasQuit);
		Game.NoException();

		// With the pref already set before the scene loads, the same low memory shows no dialog.
		Game.Start(342, 128, () => PlayerPrefs.SetInt(key, 1));
		Assert.DoesNotContain("DIALOG", Game.Screen());

		Game.Start(342, 128);
		// Declining quits with a delay: the game is still running at 0.4 s and has quit by 0.6 s.
		Game.Do(Taps.Negative, "wait 0.4");
		Assert.False(Engine.HasQuit);
		Game.Do("wait 0.2");
		Assert.True(Engine.HasQuit);
		Game.NoException();
	}

	[Fact]
	public void BackShowsExitDialog()
	{
		Game.Start();
		Assert.Contains("gui DialogManager/EXIT_DIALOG ", Game.Show("key Escape"));
		// A second Escape closes the dialog again.
		Assert.DoesNotContain("DIALOG", Game.Show("key Escape"));
		Game.Do("key Escape");
		string closed = Game.Show(Taps.Negative, "wait 1");
		Assert.DoesNotContain("DIALOG", closed);
		Assert.Contains("gui MenuMain/MENU_START", closed);
		// Confirming the exit dialog quits after the same 0.4 to 0.6 s delay as the performance
		// dialog.
		Game.Do("key Escape", Taps.Positive, "wait 0.4");
		Assert.False(Engine.HasQuit);
		Game.Do("wait 0.2");
		Assert.True(Engine.HasQuit);
		Game.NoException();
	}

	[Fact]
	public void SoundSwitchStoresSettingAndSilences()
	{
		Game.Start();
		// This print is taken first so that the next print's sounds line holds only what the tap
		// caused.
		Game.Screen();
		string off = Game.Show(Taps.Sound);
		Assert.Contains("gui MenuMain/MENU_SOUND texture=btn_sound_off", off);
		Assert.Contains("music menu_music paused", off);
		Assert.Equal(0, PlayerPrefs.GetInt(AudioManager.PREF_AUDIO_IS_SOUND_ENABLED));
		// This tap's click falls while the sound is still off.
		string on = Game.Show(Taps.Sound);
		Assert.Equal("", Game.Sounds(on));
		Assert.Contains("gui MenuMain/MENU_SOUND texture=btn_sound_on", on);
		Assert.Contains("music menu_music playing", on);
		Assert.Equal(1, PlayerPrefs.GetInt(AudioManager.PREF_AUDIO_IS_SOUND_ENABLED));
		// The third tap turns the sound off while it is still on, so its click is heard.
		Assert.Equal("click", Game.Sounds(Game.Show(Taps.Sound)));
		Game.NoException();
	}

	[Fact]
	public void InfoScreenShowsTextAndAnyTouchReturns()
	{
		Game.Start();
		string info = Game.Show(Taps.Info, "wait 1");
		Assert.Contains("gui MenuInfo/Title texture=info_title_EN", info);
		Assert.Contains("guitext MenuInfo/InfoText \"A puzzle game about love and hate. Thanks for playing!\" font=font_default", info);
		Assert.DoesNotContain("MenuMain", info);
		// Any tap, here one away from every button, leaves the info screen with a click.
		string main = Game.Show("tap 200 300", "wait 1");
		Assert.Contains("gui MenuMain/MENU_START", main);
		Assert.DoesNotContain("MenuInfo", main);
		Assert.Equal("click", Game.Sounds(main));
		Game.NoException();
	}

	/// <summary>The tutorial page whose first text is in the middle of the screen.</summary>
	static string Page(string screen)
	{
		// The page in view is the one whose Text1 sits at x 568, half the 1136-pixel screen width.
		// First throws if no page is centred.
		string line = screen.Split('\n').First(l => l.Contains("/Text1 ") && l.Contains("at=(568,"));
		// "textmesh MenuTutorial/Pager/Page1(Clone)/Text1 ..." splits on '/' into "textmesh
		// MenuTutorial", "Pager" and "Page1(Clone)", so index 2 is the page name.
		return line.Split('/')[2];
	}

	/// <summary>The index of the highlighted dot of the tutorial's page indicator.</summary>
	static int Dot()
	{
		exSprite[] dots = Game.Find<MenuTutorial>().GetComponentsInChildren<exSprite>();
		Assert.Equal(2, dots.Length);
		// The highlighted dot is the one with green above 0.5. The result is -1 if neither dot is
		// highlighted.
		return Array.FindIndex(dots, d => d.color.g > 0.5f);
	}

	[Fact]
	public void TutorialTurnsPagesAndBackReturnsToPageOne()
	{
		Game.Start();
		string first = Game.Show(Taps.Tutorial, "wait 1");
		foreach (string text in new[] { "Page1(Clone)/Text1 \"Tap the level to walk there.\"", "Page1(Clone)/Text2 \"Tap another creature to talk to it.\"",
			"Page2(Clone)/Text1 \"Made a wrong move? Tap undo to take it back.\"", "Page2(Clone)/Text2 \"Tap switch to play the other friend.\"" })
			Assert.Contains("textmesh MenuTutorial/Pager/" + text, first);
		Assert.Equal(("Page1(Clone)", 0), (Page(first), Dot()));

		string swiped = Game.Show("swipe 900 300 300 300", "wait 1");
		Assert.Equal(("Page2(Clone)", 1, "slide_page"), (Page(swiped), Dot(), Game.Sounds(swiped)));
		string dragged = Game.Show("drag 300 300 700 300", "wait 1");
		Assert.Equal(("Page1(Clone)", 0, "slide_page"), (Page(dragged), Dot(), Game.Sounds(dragged)));
		// A 100-pixel drag is too short to turn the page: it snaps back without a sound.
		string snapped = Game.Show("drag 700 300 600 300", "wait 1");
		Assert.Equal(("Page1(Clone)", 0, ""), (Page(snapped), Dot(), Game.Sounds(snapped)));

		Game.Do("swipe 900 300 300 300", "wait 1");
		string main = Game.Show(Taps.Back, "wait 1");
		Assert.Contains("gui MenuMain/MENU_START", main);
		Assert.DoesNotContain("MenuTutorial", main);
		// Reopening the tutorial from page 2 starts on page 1 again.
		Assert.Equal(("Page1(Clone)", 0), (Page(Game.Show(Taps.Tutorial, "wait 1")), Dot()));
		Game.NoException();
	}

	/// <summary>The selector of the level with the number: its atlas element and its screen position.</summary>
	static (string sprite, float x, float y) Selector(string screen, int number)
	{
		string[] lines = screen.Split('\n');
		// The text after " at=" of the number's line, for example "(177.78, 177.78)", is the
		// selector's position. It is then used to find the sprite printed at the same spot.
		string at = lines.First(l => l.Contains("/Number \"" + number + "\"")).Split(" at=")[1];
		// In a line like "sprite .../ItemSprite Level_selector_cave_locked at=(...)", the third
		// space-separated token is the sprite name.
		string sprite = lines.First(l => l.Contains("/ItemSprite ") && l.EndsWith(at)).Split(' ')[2];
		// Parsed with the invariant culture so that "177.78" reads the same under any system
		// language.
		float[] xy = at.Trim('(', ')').Split(", ").Select(v => float.Parse(v, System.Globalization.CultureInfo.InvariantCulture)).ToArray();
		return (sprite, xy[0], xy[1]);
	}

	[Fact]
	public void LevelSelectionShowsTenLevelsAPageLockedAboveUnlockedCount()
	{
		// With 3 levels unlocked, level 4 and every level above it show as locked.
		Play.New(3);
		string page = Game.Show(Taps.Start, "wait 1");
		Assert.Equal(11, page.Split('\n').Count(l => l.Contains("/ItemSprite ")));
		Assert.Equal("Level_selector_machine_unlocked", Selector(page, 3).sprite);
		Assert.Equal("Level_selector_cave_locked", Selector(page, 4).sprite);
		var one = Selector(page, 1);
		var six = Selector(page, 6);
		var ten = Selector(page, 10);
		// Levels are laid out in rows of five: 2 sits right of 1, 6 sits below 1, 10 shares 6's
		// row and is still on screen.
		Assert.True(Selector(page, 2).x > one.x && six.x == one.x && six.y < one.y && ten.y == six.y && ten.x < 1136);
		// Level 11 lies past the screen's right edge, on the next page.
		Assert.True(Selector(page, 11).x > 1136);

		var locked = Selector(page, 4);
		// Tapping a locked selector keeps the level selection open and loads nothing.
		string still = Game.Show(FormattableString.Invariant($"tap {locked.x} {locked.y}"), "wait 1");
		Assert.Contains("LevelSelection/Pager", still);
		Assert.DoesNotContain("MenuLoading", still);

		string next = Game.Show("swipe 900 300 300 300", "wait 1");
		// After one swipe, level 11 takes level 1's place, so a page holds ten levels.
		Assert.Equal((one.x, one.y), (Selector(next, 11).x, Selector(next, 11).y));
		Assert.Equal("slide_page, jiggle", Game.Sounds(next));

		string main = Game.Show("key Escape", "wait 1");
		Assert.Contains("gui MenuMain/MENU_START", main);
		Assert.DoesNotContain("LevelSelection", main);
		Game.NoException();
	}
}

