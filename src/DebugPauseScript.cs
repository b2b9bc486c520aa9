/*
 * Pauses the editor on each frame O is held and, when PauseEachFrame is set, on every second
 * frame.
 */
using UnityEngine;

public class DebugPauseScript : MonoBehaviour {

	public bool PauseEachFrame = false;
	int pseudoFrame;

	// Update is called once per frame
	void Update (){
		if( Input.GetKey(KeyCode.O) ){
			Debug.Break();
		}
		pseudoFrame++;
		if( PauseEachFrame && pseudoFrame == 1){
			Debug.Break();
		}
		if( pseudoFrame > 1){
			pseudoFrame = 0;
		}
	}
}
