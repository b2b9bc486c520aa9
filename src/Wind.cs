/*
 * A faded sprite that forwards actors crossing its trigger to an IWindListener set through
 * setBlowFather. Entering actors are reported by addActor after 0.3 s if they are still inside;
 * exits call removeActor only for actors already reported. Fades run one at a time because fade
 * stops every coroutine first, and fadeOutAndKill disables the collider, then destroys the object
 * at once or after fading out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Wind : SceneObject {
	IWindListener blowFather;
	float fadeSpeed = 8f;
	bool killAfterFadeOut;
	float fadeValue;
	RaycastHit hitFront;
	bool killed;
	List<Actor> enteringActors = new List<Actor>();

	public bool log;

	public void setBlowFather(IWindListener blowFatherNew){
		blowFather = blowFatherNew;
	}
	
	void OnTriggerEnter(Collider other) {
		Actor actor = other.transform.GetComponent<Actor>();
		if(actor != null && blowFather != null){
			// start the coroutine because when an actor is teleported it triggers several harmful BlowEvents
			enteringActors.Add(actor);
			StartCoroutine(informBlowFatherAboutActor(actor));			
		}
		
	}
	
	void OnTriggerExit(Collider other) {
		Actor actor = other.transform.GetComponent<Actor>();
		if(actor != null && blowFather != null){
			// remove actor from noloop; one still waiting for its delayed report was never added
			if(!enteringActors.Remove(actor)){
				blowFather.removeActor(actor);
			}
		}
	}
	
	IEnumerator informBlowFatherAboutActor(Actor actor){
		yield return new WaitForSeconds(0.3f);
		// Entering actors are reported after 0.3 s, unless they have exited meanwhile.
		if(enteringActors.Remove(actor)){
			blowFather.addActor(actor);
		}
	}
	
	public override void starting ()
	{
		base.starting ();
		
		fadeValue = 0;
		fade(true);
	}
	
	public void fadeOutAndKill(bool useFading){
		if(gameObject.collider){
			gameObject.collider.enabled = false;
		}
		
		if(useFading){
			killAfterFadeOut = true;
			fade(false);
		}else{
			kill();
		}
	}
	
	public void fade(bool fadeIn){
		
		StopAllCoroutines();
		StartCoroutine(fadeCoroutine(fadeIn));
		
	}
	
	/// <summary>
	/// Jumps straight to fully shown or hidden, and a jump to hidden still kills when
	/// killAfterFadeOut is set.
	/// </summary>
	public void setFadeIn(bool fadedIn){
		if(fadedIn){
			fadeValue = 1.0f;
		}else{
			fadeValue = 0;
		}
		
		applyFadeValue(fadeValue);
		
		fadingComplete(fadedIn);
	}
	
	IEnumerator fadeCoroutine(bool fadeIn){
		
		bool finished = false;
		
		if(fadeIn){
			// At fadeSpeed 8 per second a full fade takes about 0.125 s; each unfinished step
			// yields once and then starts a fresh coroutine for the next step.
			fadeValue = fadeValue + (fadeSpeed * Time.deltaTime);
			
			if(fadeValue >= 1){
				fadeValue = 1;
				finished = true;
			}
		}else{
			fadeValue = fadeValue - (fadeSpeed * Time.deltaTime);
			
			if(fadeValue <= 0){
				fadeValue = 0;
				finished = true;
			}
		}
		
		applyFadeValue (fadeValue);
		
		if(finished){
			
			fadingComplete(fadeIn);
			
		}else{
			yield return new WaitForSeconds(0);
			
			StartCoroutine(fadeCoroutine(fadeIn));
		}
		
	}
	
	void applyFadeValue(float fadeValueNew){
		sprite.color = new Color(sprite.color.r, sprite.color.g, sprite.color.b, fadeValue);
	}
	
	void fadingComplete(bool fadeIn){
		// Only the end of a fade-out with killAfterFadeOut destroys the object; a completed
		// fade-in does nothing.
		if(fadeIn == false && killAfterFadeOut){
			kill();
		}
	}
	
	public bool isKilled(){
		return killed;
	}
	
	void kill(){
		StopAllCoroutines();
		killed = true;
		Destroy(gameObject);
	}
}
