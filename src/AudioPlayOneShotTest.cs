/*
 * Each right-arrow press plays the next clip of clipList once, wrapping back to the first after
 * the last.
 */
using UnityEngine;

[RequireComponent (typeof (AudioSource))]
public class AudioPlayOneShotTest : MonoBehaviour {

	public AudioClip[] clipList;
	int nr;

	void Update () {
		if( Input.GetKeyDown(KeyCode.RightArrow) && clipList != null && nr < clipList.Length ){
			audio.PlayOneShot(clipList[nr]);
			nr++;
			if( nr > clipList.Length-1 ){ nr = 0; }
		}
	}
}
