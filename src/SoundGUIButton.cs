/*
 * A GUIButton that toggles the AudioManager's sound flag and shows textureSoundOn or
 * textureSoundOff to match; Invalidate rereads the flag, so call it after sound is changed
 * elsewhere.
 */
using UnityEngine;

public class SoundGUIButton : GUIButton
{

	private AudioManager AM;

	public Texture2D textureSoundOn;
	public Texture2D textureSoundOff;

	protected override void Start ()
	{
		base.Start ();
		
		AM = FindObjectOfType(typeof(AudioManager)) as AudioManager;

		Invalidate ();
	}

	private void SetTexture (bool isSoundEnabled)
	{
		guiTexture.texture = isSoundEnabled ? textureSoundOn : textureSoundOff;
	}

	public void Switch ()
	{
		AM.SetIsSoundEnabled (!AM.IsSoundEnabled ());
		Invalidate ();
	}

	public void Invalidate ()
	{
		SetTexture (AM.IsSoundEnabled ());
	}
}
