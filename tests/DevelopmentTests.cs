/*
 * Drives the development helpers that ride along in the scene: a sound-clip cycler, a debug pause,
 * two movie buttons and an animation event. Each test starts a fresh run, types keys or taps, then
 * reads the console or the sounds line of a screen print.
 */
using UnityEngine;
using Xunit;

/// <summary>The development scripts in the scene.</summary>
public class DevelopmentTests
{
	[Fact]
	public void RightArrowPlaysNextClipAndWraps()
	{
		Game.Start();
		Game.Screen();
		// Four presses step through three clips, so the fourth wraps back to the first.
		string screen = Game.Show("key RightArrow", "key RightArrow", "key RightArrow", "key RightArrow");
		Assert.Equal("test_clip_1, test_clip_2, test_clip_3, test_clip_1", Game.Sounds(screen));
		Game.NoException();
	}

	[Fact]
	public void DebugPauseBreaksOnOAndEveryOtherFrame()
	{
		const string pause = "Debug.Break";
		Game.Start();
		Assert.Equal(0, Game.Count(pause));
		Game.Do("key O");
		Assert.Equal(1, Game.Count(pause));
		Game.Find<DebugPauseScript>().PauseEachFrame = true;
		Game.Do("wait 0.5");
		// The O key adds one break. Switching PauseEachFrame on then adds 15 more over the half
		// second, which is one break every other frame at 60 frames a second.
		Assert.Equal(1 + 15, Game.Count(pause));
		Game.NoException();
	}

	[Fact]
	public void MovieButtonsPlayTheMovie()
	{
		const string movie = "Handheld.PlayFullScreenMovie intro.mp4 (CancelOnInput)";
		Game.Start();
		string screen = Game.Screen();
		Assert.Contains("VideoTestScript button \"PlayFullScreenMovie\"", screen);
		Assert.Contains("MenuLoadNewScenesScript button \"PlayFullScreenMovie\"", screen);
		Game.Do("tap 100 585");
		Assert.Equal(1, Game.Count(movie));
		Game.Do("tap 300 540");
		Assert.Equal(2, Game.Count(movie));
		// Neither movie tap may load a scene; each one only plays the movie.
		Assert.Equal(0, Game.Count("LoadLevel"));
		Game.NoException();
	}

	[Fact]
	public void AnimationEventsPlaySpriteClipThatEmitsEffect()
	{
		Game.Start();
		// The clip's event runs once during start-up and emits on the player's character without
		// logging an error.
		Assert.Equal(1, Game.Count("ParticleEmitter.Emit Player/Character"));
		Assert.Equal(0, Game.Count("Error"));
		Game.NoException();
	}
}
