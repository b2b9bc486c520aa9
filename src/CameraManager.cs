using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Holds the main (game) and the menu camera, enables the one that fits the game state, and zooms
/// and moves the main camera over the level.
/// </summary>
public class CameraManager : MonoBehaviour, GameStateListener, InputListener {
	
	public static int CAMERA_MAIN = 0;
	public static int CAMERA_MENU = 1;
	
	private GameManager 		GM;
	private InputManager		IM;
	private AudioManager		AM;
	
	// indexed by CAMERA_MAIN and CAMERA_MENU, set in the inspector
	public Camera[] 			cameras;
	
	public enum STATE {
		ZOOMED_IN,
		ZOOMED_OUT
	}
	
	public STATE state;
	
	// RedButton turns the zoom button off during its beam sequence
	public bool isInputEnabled = true;
	
	private Vector3 cursorPos = Vector3.zero;
	
	private List<ParallaxLayer> parallaxLayerList = new List<ParallaxLayer>();
	
	
	void Start () {
		
		GM = FindObjectOfType(typeof(GameManager)) as GameManager;
		GM.RegisterGameStateListener(this);
		
		IM = FindObjectOfType(typeof(InputManager)) as InputManager;
		IM.registrateInputListener(this);
		
		AM = FindObjectOfType(typeof(AudioManager)) as AudioManager;
		
		EnableActiveCamera();
	}
	
	
	public Camera GetCamera(int index){
		
		return cameras[index];
	}
	
	/// <summary>
	/// The main camera in game; the menu camera in the menus and while loading.
	/// </summary>
	public Camera GetActiveCamera(){
		
		if(GM != null && GM.currentGameState == GameManager.GameState.INGAME){
			return cameras[CAMERA_MAIN];
		}
		return cameras[CAMERA_MENU];
	}
	
	private void EnableActiveCamera(){
		
		Camera activeCamera = GetActiveCamera();
		
		foreach(Camera cam in cameras){
			cam.enabled = (cam == activeCamera);
		}
	}
	
	
	#region zoom and position
	
	// The level is made of the tiles 1..TILES_X and 1..TILES_Y: tile n's centre lies at
	// n*TILE_SIZE - TILE_SIZE/2 (GameManager.getTileCenterWorldPos), so tile 1 starts at 0 and the
	// level covers x from 0 to TILES_X*TILE_SIZE and y from 0 to TILES_Y*TILE_SIZE.
	private float GetLevelWidth(){
		
		return GameManager.TILES_X * GameManager.TILE_SIZE;
	}
	private float GetLevelHeight(){
		
		return GameManager.TILES_Y * GameManager.TILE_SIZE;
	}
	
	/// <summary>
	/// The orthographic size at which the given width and height both fit on the screen.
	/// </summary>
	private float GetSizeToFit(Camera cam, float width, float height){
		
		return Mathf.Max(height / 2f, width / 2f / cam.aspect);
	}
	
	/// <summary>
	/// The main camera shows the whole level, centred.
	/// </summary>
	public void ZoomOut(){
		
		Camera mainCamera = cameras[CAMERA_MAIN];
		
		mainCamera.orthographicSize = GetSizeToFit(mainCamera, GetLevelWidth(), GetLevelHeight());
		MoveMainCamera(GetLevelWidth() / 2f, GetLevelHeight() / 2f);
		
		state = STATE.ZOOMED_OUT;
		AM.playSound(AM.zoomOutSound);
	}
	
	/// <summary>
	/// The main camera shows half the level's width and height (the screen's aspect may add to
	/// one of them), centred on the cursor but kept inside the level.
	/// </summary>
	public void ZoomIn(){
		
		Camera mainCamera = cameras[CAMERA_MAIN];
		
		mainCamera.orthographicSize = GetSizeToFit(mainCamera, GetLevelWidth() / 2f, GetLevelHeight() / 2f);
		MoveMainCameraInsideLevel(cursorPos);
		
		state = STATE.ZOOMED_IN;
		AM.playSound(AM.zoomInSound);
	}
	
	/// <summary>
	/// Keeps the cursor position; while zoomed in the main camera follows it.
	/// </summary>
	public void OnCursorChanged(Vector3 pos){
		
		cursorPos = pos;
		
		if(state == STATE.ZOOMED_IN){
			MoveMainCameraInsideLevel(cursorPos);
		}
	}
	
	/// <summary>
	/// Centres the main camera on pos, shifted so that its view stays inside the level; on an axis
	/// where the view is larger than the level, it is centred on the level.
	/// </summary>
	private void MoveMainCameraInsideLevel(Vector3 pos){
		
		Camera mainCamera = cameras[CAMERA_MAIN];
		
		float halfHeight = mainCamera.orthographicSize;
		float halfWidth = halfHeight * mainCamera.aspect;
		
		MoveMainCamera(ClampInside(pos.x, halfWidth, GetLevelWidth()), ClampInside(pos.y, halfHeight, GetLevelHeight()));
	}
	
	private float ClampInside(float value, float halfView, float levelSize){
		
		if(halfView * 2f >= levelSize){
			return levelSize / 2f;
		}
		return Mathf.Clamp(value, halfView, levelSize - halfView);
	}
	
	/// <summary>
	/// Moves the main camera, keeping its z, and lets every parallax layer follow.
	/// </summary>
	private void MoveMainCamera(float x, float y){
		
		Transform cameraTransform = cameras[CAMERA_MAIN].transform;
		cameraTransform.position = new Vector3(x, y, cameraTransform.position.z);
		
		foreach(ParallaxLayer layer in parallaxLayerList){
			layer.Invalidate();
		}
	}
	
	#endregion
	
	
	#region parallax layers
	
	public void RegisterParallaxLayer(ParallaxLayer layer){
		
		if(!parallaxLayerList.Contains(layer)){
			parallaxLayerList.Add(layer);
		}
	}
	
	public void UnregisterParallaxLayer(ParallaxLayer layer){
		
		if(parallaxLayerList.Contains(layer)){
			parallaxLayerList.Remove(layer);
		}
	}
	
	#endregion
	
	
	#region game states
	
	public void OnGameStateChanged(GameManager.GameState gameState){
		
		EnableActiveCamera();
	}
	
	public void OnLevelStateChanged(GameManager.LevelState levelState){
		
	}
	
	#endregion
	
	
	#region input events
	
	public void touchBegin(GameObject touchedObject, Vector3 pos){}
	public void touchEnd(int touchNr, GameObject touchedObject, Vector3 pos){}
	public void touchClick(GameObject touchedObject, Vector3 pos){}
	public void touchMove(Vector3 posDelta){}
	public void multiTouchPinch(Vector3 posDelta){}
	public void touchSwipe(Vector3 pos1, Vector3 pos2, float velocity){}
	
	public void touchGUIButton(GUIButton guiButton){
		
		// The zoom button toggles the zoom, only in game and while input is enabled.
		if(guiButton.type == GUIButton.Type.INGAME_ZOOM && isInputEnabled && GM.currentGameState == GameManager.GameState.INGAME){
			
			if(state == STATE.ZOOMED_IN){
				ZoomOut();
			} else {
				ZoomIn();
			}
		}
	}
	
	public void onBackPressed(){}
	
	#endregion
}
