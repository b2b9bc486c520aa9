/*
 * Shows one level button. Init stores the level info, sets the number label and sprite camera, and
 * records the start scale and colour that a release restores. Pressing shrinks and greys the
 * button, and it restores itself after 0.33 seconds. Jiggle plays its clip at a random speed for
 * each animation state, and Reset samples the default clip at time zero.
 */
using UnityEngine;
using System.Collections;

public class LevelSelector : MonoBehaviour {

	private exSprite sprite;
	private TextMesh text;
	public AnimationClip animationClip;
	public LevelSelection.LevelInfo levelInfo;
	
	private Vector3 startScale;
	private Color startColor;
	
	private float pressedScaleFactor = 0.9f;
	private Color pressedColor = new Color(0.6f, 0.6f, 0.6f, 1);
	
	public void Init(LevelSelection.LevelInfo li, Camera camera)
	{
		levelInfo = li;
		sprite = GetComponentInChildren<exSprite>();
		sprite.renderCamera = camera;
		text = GetComponentInChildren<TextMesh>();
		text.text = levelInfo.number.ToString();
		
		startScale = transform.localScale;
		startColor = sprite.color;
		
		NotifyLockedStateChanged();
	}
	
	public void NotifyLockedStateChanged()
	{
		// The sprite name is Level_selector_, then the level name up to the first underscore, then
		// locked or unlocked.
		sprite.SetSprite(
			sprite.atlas, 
			sprite.atlas.GetIndexByName("Level_selector_"+ levelInfo.name.Split(new char[]{"_"[0]})[0] + "_" + (levelInfo.isLocked ? "locked" : "unlocked")), 
			false
		);
	}
	
	private IEnumerator ReleaseAfterTime(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		
		OnReleased();
	}
	
	public void OnPressed()
	{
		transform.localScale = startScale * pressedScaleFactor;
		
		sprite.color = pressedColor;
		
		StartCoroutine(ReleaseAfterTime(0.33f));
	}

	public void OnReleased()
	{
		transform.localScale = startScale;
		
		sprite.color = startColor;
	}
	
	public void Jiggle()
	{
		foreach (AnimationState anim in animation){
			anim.speed = Random.Range(1.25f,2.25f);
		}
		animation.Play(animationClip.name);	
	}

	public void Reset()
	{
		gameObject.SampleAnimation(animation.clip, 0.0f);
	}
}
