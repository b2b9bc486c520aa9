/*
 * Plays a beam sound and animation, then destroys its own GameObject when the clip's playing time
 * has passed, or after a zero-second wait if no clip is set.
 */
using UnityEngine;
using System.Collections;

[RequireComponent(typeof(AudioSource))]
public class Beam : MonoBehaviour {
	
	public exSpriteAnimation ani { get; set; }
	public exSpriteAnimClip beamAni;
	
	public AudioClip beamSound;
	private AudioManager AM;
	
	void Awake() {
		ani = GetComponent<exSpriteAnimation>();
		AM = FindObjectOfType(typeof(AudioManager)) as AudioManager;
	}
	
	public void startBeam() {
		AM.playSound(beamSound, true);
		if(beamAni){
			ani.Play(beamAni.name);
		}else{
			Debug.LogWarning("Missing beam animation clip, forgotton to set it in inspector?");
		}
		
		StartCoroutine (DestroyAfterCurrentAnimation());
	}
	
	IEnumerator DestroyAfterCurrentAnimation() {
		if(beamAni != null){
			yield return new WaitForSeconds(getBeamAniLenght());
		}else{
			yield return new WaitForSeconds(0.0f);
		}
		Destroy(gameObject);
	}
	
	/// <summary>
	/// Playing time is clip length over speed, plus 0.1 s: a 1 s clip at speed 2 gives 0.6 s.
	/// </summary>
	public float getBeamAniLenght(){
		// add this value an delay so the beam will not be destroied to early
		return (beamAni.length / beamAni.speed) + 0.1f;
	}
}
