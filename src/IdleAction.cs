/*
 * Pairs an idle animation clip with a sound, serializable for Inspector editing.
 */
using UnityEngine;

[System.Serializable]
public class IdleAction {
	public exSpriteAnimClip idleAni;
	public AudioClip idleSound;
}
