/*
 * Drives a legacy GUITexture button: Start scales its pixel rectangle to the screen height and
 * records the size, offset, position and color that later states return to. OnPressed shrinks and
 * darkens it, and a coroutine calls OnReleased one second later. PlayAnimIn and PlayAnimOut run
 * chains of coroutines in which each stage starts the next; animLoopIn and animLoopOut pick the
 * next stage and, when negative, stop the other chain.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class GUIButton : MonoBehaviour
{
	public enum Type
	{
		NONE, 
		INGAME_PAUSE, 
		INGAME_UNDO, 
		INGAME_SWITCH,
		INGAME_ZOOM, 
		MENU_START, 
		MENU_SOUND, 
		MENU_INFO, 
		MENU_TUTORIAL, 
		MENU_BACK,
		MENU_LOADING_LOAD,
		MENU_LOADING_CONTINUE,
		MENU_PAUSE_RESUME,
		MENU_PAUSE_RESTART,
		MENU_PAUSE_QUIT,
		MENU_DIALOG_POSITIVE,
		MENU_DIALOG_NEGATIVE
	}

	protected float FACTOR_SCALE = 0.9f;
	protected Vector2 startSize;
	protected Vector2 startOffset;
	public Vector3 startPosition;
	protected Color pressedColor = new Color (0.33f, 0.33f, 0.33f, 0.5f);
	protected Color startColor;

	public bool isStateAnimated = true;

	public GUIButton.Type type;

	public bool isPlayingAnimation = false;
	private int animLoopIn;
	private int animLoopOut;

	protected virtual void Start ()
	{
		// Layouts are authored for a 568-pixel-high screen, and the y shift keeps the rectangle's
		// vertical center in place: with height 1136 the factor is 2 and an inset of (10, 20, 100,
		// 50) becomes (20, -5, 200, 100).
		float heightScaleFactor = Screen.height / 568f;
		guiTexture.pixelInset = new Rect (
			guiTexture.pixelInset.x * heightScaleFactor, 
			guiTexture.pixelInset.y + (guiTexture.pixelInset.height - guiTexture.pixelInset.height * heightScaleFactor) / 2, 
			guiTexture.pixelInset.width * heightScaleFactor, 
			guiTexture.pixelInset.height * heightScaleFactor);
		
		startSize = new Vector2 (guiTexture.pixelInset.width, guiTexture.pixelInset.height);
		startOffset = new Vector2 (guiTexture.pixelInset.x, guiTexture.pixelInset.y);
		startPosition = new Vector3 (transform.position.x, transform.position.y, transform.position.z);
		startColor = guiTexture.color;
	}

	public void Reset ()
	{
		transform.position = new Vector3 (startPosition.x, startPosition.y, startPosition.z);
	}

	public bool IsPlayingAnimation ()
	{
		return isPlayingAnimation;
	}
	
	public void SetIsStateAnimated (bool isStateAnimated)
	{
		this.isStateAnimated = isStateAnimated;
	}

	public void OnPressed ()
	{
		if (!isStateAnimated) {
			return;
		}
		// the buttons will be scaled smaller
		guiTexture.pixelInset = new Rect (startOffset.x + startSize.x * (1 - FACTOR_SCALE) / 2, 
		                                  startOffset.y + startSize.y * (1 - FACTOR_SCALE) / 2, 
		                                  startSize.x * FACTOR_SCALE, 
		                                  startSize.y * FACTOR_SCALE);

		// The rectangle above is 90% of the start size, moved by 5% of it, so it shrinks around
		// its center: a 200-wide button becomes 180 wide with x moved right by 10.
		guiTexture.color = pressedColor;
		
		// wait to release
		StartCoroutine (ReleaseAfterTime (1.0f));
	}

	public void OnReleased ()
	{
		if (!isStateAnimated) {
			return;
		}

		guiTexture.pixelInset = new Rect (startOffset.x, startOffset.y, startSize.x, startSize.y);

		guiTexture.color = startColor;
	}

	public enum Interpolator
	{
		LINEAR = 0,
		ACCELERATE, 
		DECELERATE
	}

	/// <summary>
	/// Maps progress t to eased progress: linear, t squared to start slow, or square root to start
	/// fast; any other value falls back to linear.
	/// </summary>
	public float GetValueByInterpolator (float t, GUIButton.Interpolator interpolator)
	{
		switch (interpolator) {
		case GUIButton.Interpolator.LINEAR: {
			return t;
		}
		case GUIButton.Interpolator.ACCELERATE: {
			return t * t;
		}
		case GUIButton.Interpolator.DECELERATE: {
			return Mathf.Sqrt (t);
		}
		}
		return t;
	}

	public void PlayAnimIn (float delaySeconds = 0f)
	{
		animLoopIn = 0;
		animLoopOut = -1;
		isPlayingAnimation = true;
		// Starts at startPosition with its y negated, below the rest point, and rises to 0.05
		// above it; setting animLoopOut to -1 stops a running out-animation.
		StartCoroutine (AnimIn (1f, startPosition - new Vector3 (0, startPosition.y * 2, 0), startPosition + new Vector3 (0, 0.05f, 0), GUIButton.Interpolator.LINEAR, delaySeconds));
	}

	public void PlayAnimOut (float delaySeconds = 0f)
	{
		animLoopIn = -1;
		animLoopOut = 0;
		isPlayingAnimation = true;
		StartCoroutine (AnimOut (UnityEngine.Random.Range (0.5f, 1f), transform.position, startPosition + new Vector3 (0, 0.05f, 0), GUIButton.Interpolator.DECELERATE, delaySeconds));
	}

	private IEnumerator ReleaseAfterTime (float seconds)
	{
		yield return new WaitForSeconds (seconds);
		OnReleased ();
	}

	private IEnumerator AnimIn (float seconds, Vector3 fromPosition, Vector3 toPosition, GUIButton.Interpolator interpolator = GUIButton.Interpolator.LINEAR, float delaySeconds = 0f)
	{
		float t = 0.0f;
		// Duration is 0.375 times seconds, so seconds 1 lasts 0.375 s; after the optional delay t
		// grows each frame, and the exact target is set once t reaches 1.
		float duration = 0.375f * seconds;

		transform.position = fromPosition;

		if (delaySeconds > 0f) {
			yield return new WaitForSeconds (delaySeconds);
		}

		while (t < 1) {
			if (animLoopIn < 0) yield break;
			t += Time.deltaTime * (Time.timeScale / duration);

			transform.position = Vector3.Lerp (fromPosition, toPosition, GetValueByInterpolator (t, interpolator));

			yield return 0;
		}
		transform.position = toPosition;

		animLoopIn++;
		// After the first move the counter is 1 and a settle to 0.03 below rest starts; cases 2 to
		// 4 follow with +0.02, -0.01 and rest, and when the fifth move ends the counter is 5 and
		// the chain is marked finished.
		switch (animLoopIn) {
		case 1:
			{
				StartCoroutine (AnimIn (0.5f, transform.position, startPosition - new Vector3 (0, 0.03f, 0), GUIButton.Interpolator.DECELERATE, 0f));
			}
			break;
		case 2:
			{
				StartCoroutine (AnimIn (0.4f, transform.position, startPosition + new Vector3 (0, 0.02f, 0), GUIButton.Interpolator.ACCELERATE, 0f));
			}
			break;
		case 3:
			{
				StartCoroutine (AnimIn (0.25f, transform.position, startPosition - new Vector3 (0, 0.01f, 0), GUIButton.Interpolator.DECELERATE, 0f));
			}
			break;
		case 4:
			{
				StartCoroutine (AnimIn (0.15f, transform.position, startPosition, GUIButton.Interpolator.ACCELERATE, 0f));
			}
			break;
		default:
			isPlayingAnimation = false;
			break;
		}

	}

	private IEnumerator AnimOut (float seconds, Vector3 fromPosition, Vector3 toPosition, GUIButton.Interpolator interpolator = GUIButton.Interpolator.LINEAR, float delaySeconds = 0f)
	{
		float t = 0.0f;
		float duration = 0.375f * seconds;

		if (delaySeconds > 0f) {
			yield return new WaitForSeconds (delaySeconds);
		}

		while (t < 1) {
			if (animLoopOut < 0) yield break;
			t += Time.deltaTime * (Time.timeScale / duration);
			
			transform.position = Vector3.Lerp (fromPosition, toPosition, GetValueByInterpolator (t, interpolator));
			
			yield return 0;
		}
		transform.position = toPosition;

		animLoopOut++;
		// After the rise the counter is 1 and a second move drops the button to its negated-y
		// start point; when that ends the chain is marked finished.
		switch (animLoopOut) {
		case 1:
			{
				StartCoroutine (AnimOut (UnityEngine.Random.Range (0.5f, 1f), transform.position, startPosition - new Vector3 (0, startPosition.y * 2, 0), GUIButton.Interpolator.LINEAR, 0f));
			}
			break;
		default:
			isPlayingAnimation = false;
			break;
		}
	}
}
