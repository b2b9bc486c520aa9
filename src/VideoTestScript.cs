using UnityEngine;

public class VideoTestScript : MonoBehaviour {

	public string testVideoFileName = "intro.mp4";
	
	// Use this for initialization
	void Start () {
		
	}
	
	// Update is called once per frame
	void Update () {
		
	}
	
	void OnGUI(){
		if( GUI.Button(new Rect(10, 30, 400, 50), "PlayFullScreenMovie") ){
			Debug.Log("Handheld.PlayFullScreenMovie "+testVideoFileName);
			// CancelOnInput lets any touch end the movie early.
			Handheld.PlayFullScreenMovie(testVideoFileName, Color.black, FullScreenMovieControlMode.CancelOnInput);
		}
	}
}
