/*
 * Each click of the first button advances a level counter, sets the GameManager to MENU, has it
 * remove its level, and reloads sceneName. When a scene loads, the counter wraps to zero past the
 * last prefab, that prefab is instantiated, and the GameManager goes INGAME and gets OnStartLevel
 * at once and again 0.6 seconds later. The second button plays testVideoFileName fullscreen.
 */
using UnityEngine;
using System.Collections;

public class MenuLoadNewScenesScript : MonoBehaviour {

	public string sceneName = "LoadNewSceneForEachLevelTest_NewScene";
	public GameObject[] levelPrefabs;
	int currentLevel;
	GameManager GM;
	public string testVideoFileName = "intro.mp4";
	
	void Awake(){
		GM = FindObjectOfType( typeof(GameManager) ) as GameManager;
	}
	void OnGUI(){
		if( GUI.Button(new Rect(200, 10, 200, 50), "Load next Level") ){
			
			currentLevel++;
			
			if( GM ){
				GM.OnGameStateChanged(GameManager.GameState.MENU);
				GM.RemoveCurrentLevel();
			}
			Application.LoadLevel(sceneName);
		}
		if( GUI.Button(new Rect(200, 65, 200, 50), "PlayFullScreenMovie") ){
			Debug.Log("Handheld.PlayFullScreenMovie "+testVideoFileName);
			Handheld.PlayFullScreenMovie(testVideoFileName, Color.black, FullScreenMovieControlMode.CancelOnInput);
		}
	}
	
	void OnLevelWasLoaded(int level){
		
		if( !GM ){
			GM = FindObjectOfType( typeof(GameManager) ) as GameManager;
		}
		
		// With three prefabs, a counter of 3 wraps back to 0.
		if(currentLevel >= levelPrefabs.Length){
			currentLevel = 0;
		}
		
		Debug.Log("OnLevelWasLoaded currentLevel: "+currentLevel +" levelPrefabs.Length: "+levelPrefabs.Length);
		Instantiate(levelPrefabs[currentLevel]);
		
		GM.OnGameStateChanged(GameManager.GameState.INGAME);
		GM.OnStartLevel();
		
		StartCoroutine( startLevel() );
	}
	
	IEnumerator startLevel(){
		yield return new WaitForSeconds(0.6f);
		GM.OnStartLevel();
	}
}
