/*
 * Runs the same menu path under three LANG values and compares the printed screens and console.
 * Each run gets a fresh game, so one language's state does not carry into the next.
 */
using Xunit;

/// <summary>Texts, fonts and textures follow the system language (LANG).</summary>
public class LanguageTests
{
	/// <summary>Starts the game under LANG and visits the main menu, the info screen and the
	/// tutorial; gives their screens and the console.</summary>
	static string Visit(string lang)
	{
		string seen = null;
		Game.InLanguage(lang, () =>
		{
			Game.Start();
			// The tap at 200,300 leaves the info screen (any touch returns), so the tutorial tap
			// lands on the main menu. The console is appended so its log lines can be searched
			// together with the screens.
			seen = Game.Screen() + Game.Show(Taps.Info, "wait 1") + Game.Show("tap 200 300", "wait 1", Taps.Tutorial, "wait 1")
				+ string.Join("\n", UnityEngine.Engine.console);
			Game.NoException();
		});
		return seen;
	}

	[Fact]
	public void TextsFontsAndTexturesFollowLanguage()
	{
		string german = Visit("de_DE");
		Assert.Contains("MenuMain/MENU_START texture=btn_start_DE", german);
		Assert.Contains("MenuInfo/Title texture=info_title_DE", german);
		Assert.Contains("InfoText \"Ein Puzzlespiel über Liebe und Hass. Danke fürs Spielen!\" font=font_default size=69", german);
		Assert.Contains("Page1(Clone)/Text1 \"Tippe auf das Level, um dorthin zu laufen.\" font=font_default", german);
		// German is fully supported, so no language-detection note is logged.
		Assert.DoesNotContain("Sprachdatei", german);

		string spanish = Visit("es_ES");
		Assert.Contains("InfoText \"A puzzle game about love and hate. Thanks for playing!\"", spanish);
		Assert.Contains("Page1(Clone)/Text1 \"Tap the level to walk there.\"", spanish);
		// Spanish has no texts of its own: English is shown and the detection line naming ES is
		// logged.
		Assert.Contains("Sprachdatei 0 (strings) erkannte Sprache: ES", spanish);

		string korean = Visit("ko_KR");
		Assert.Contains("MenuMain/MENU_START texture=btn_start_KO", korean);
		Assert.Contains("MenuInfo/Title texture=info_title_KO", korean);
		// Korean keeps the English texts but swaps in its own textures and a separate font at size
		// 50 instead of 69.
		Assert.Contains("InfoText \"A puzzle game about love and hate. Thanks for playing!\" font=font_korean size=50", korean);
		Assert.Contains("Page1(Clone)/Text1 \"Tap the level to walk there.\" font=font_korean", korean);
	}
}
