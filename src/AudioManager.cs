/*
 * Plays looping menu and level music plus one-shot effects through the object's AudioSource,
 * choosing the loop from game state and menu changes it receives as a listener of the game and
 * menu managers. Every loop goes through loopMainClip, which records the clip, game state and menu
 * in lastMainClipInfo. SetIsSoundEnabled later reads that record to decide whether to resume or
 * start new music. A global on/off flag lives in PlayerPrefs, while a separate in-game flag gates
 * sounds marked as in-game.
 */
using UnityEngine;

[RequireComponent(typeof(AudioSource))]
public class AudioManager : MonoBehaviour, GameStateListener, MenuChangedListener {

	//simple global audio manager

	private GameManager GM;
	private MenuManager MM;

	/// <summary>
	/// PlayerPrefs key for the global switch, where 1 means on and 0 off.
	/// </summary>
	public static string PREF_AUDIO_IS_SOUND_ENABLED = "PREF_AUDIO_IS_SOUND_ENABLED";


	public AudioClip menuMusicDefault;
	private bool mainClipWasPlayedInSession = false;

	//is sound on the map enabled
	private bool inGameSoundEnabled = false;

	public AudioClip defaultGuiBtnClick;
	
	public AudioClip undoSuccessSound;
	public AudioClip undoFailedSound;

	public AudioClip zoomOutSound;
	public AudioClip zoomInSound;

	public MainSound[] mainSoundList;

	/// <summary>
	/// Holds the last looped clip with the state and menu at that moment; SetIsSoundEnabled
	/// compares against it.
	/// </summary>
	private LastMainClipInfo lastMainClipInfo = new LastMainClipInfo();

	void Awake () {
		
		// A GameManager is required here, while the MenuManager may be absent and is null-checked.
		GM = FindObjectOfType(typeof(GameManager)) as GameManager;
		GM.RegisterGameStateListener (this);

		MM = FindObjectOfType(typeof(MenuManager)) as MenuManager;

		if (MM != null) {

			MM.RegisterMenuChangedListener (this);

		} else {
			Debug.LogWarning("AM: Menue Manager could not be found, can't registrate as MenuChangedListener.");
		}
	}

	// Use this for initialization
	void Start () {
	
		if (!audio) {

			gameObject.AddComponent<AudioSource>();
			audio.playOnAwake = false;
		}

	}

	#region methods

	public void OnGameStateChanged(GameManager.GameState gameState){

		// In-game, the level's background loop plays and in-game sounds are allowed. Pause and
		// loading menus play the level's pause music and mute in-game sounds. Other menus play the
		// default music and leave the in-game flag unchanged.
		if (gameState == GameManager.GameState.INGAME) {
			playBackgroundSound(GM.getCurrentLevelType());
			inGameSoundEnabled = true;

		}else if (gameState == GameManager.GameState.MENU && MM) {
			
			if(MM.currentMenu == MenuManager.Menu.MENU_PAUSE || MM.currentMenu == MenuManager.Menu.MENU_LOADING){
				playPauseMenuMusic(GM.getCurrentLevelType());
				inGameSoundEnabled = false;
			}else{
				playMenuMusicDefault();
			}


		}
	}


	public void OnLevelStateChanged(GameManager.LevelState levelState){

	}

	public void OnMenuChanged(MenuManager.Menu menu){

		if (GM.currentGameState == GameManager.GameState.MENU) {
			
			// Going from the pause menu to level select restores the default music. A loading menu
			// plays the current level type's pause music.
			if(menu == MenuManager.Menu.MENU_LS && lastMainClipInfo.lastMenu == MenuManager.Menu.MENU_PAUSE){

				playMenuMusicDefault();

			}else if(menu == MenuManager.Menu.MENU_LOADING){
				playPauseMenuMusic(GM.getCurrentLevelType());

			}
			
		}
		
	}

	public void playDefaultGuiBtnClick(){
		playSound (defaultGuiBtnClick);
	}

	/// <summary>
	/// Plays the sound.
	/// </summary>
	/// <returns><c>true</c>, if sound played successfully.</returns>
	/// <param name="sound">Sound.</param>
	public bool playSound(AudioClip sound){

		if (IsSoundEnabled ()) {
			
			if(sound != null){
				audio.PlayOneShot(sound);

			}
			// Returns true whenever global sound is on, even if the clip is null and nothing
			// plays.
			return true;
		}
		return false;
	}

	/// <summary>
	/// Plays the sound.
	/// </summary>
	/// <param name="Sound to play"></param>
	/// <param name="is this sound during ingame or ingame gui? sounds from the main game ui are false."></param>
	/// <returns><c>true</c>, if sound played, <c>false</c> otherwise.</returns>
	public bool playSound(AudioClip sound, bool isInGameSound){
		
		// Menu sounds need only the global switch; in-game sounds also need the flag set by
		// OnGameStateChanged.
		if (!isInGameSound || IsInGameSoundEnabled ()) {
			return playSound(sound);
		}
		return false;
	}



	/// <summary>
	/// Playbacks the main menu music. (default)
	/// </summary>
	public void playMenuMusicDefault(){

		loopMainClip(menuMusicDefault);
	}

	public void playPauseMenuMusic(GameManager.LevelType levelType){

		MainSound sound = getMainSoundForLevelType(levelType);

		if (sound != null) {
						
			loopMainClip(sound.pauseMenueMusic);
			
		}else{
			Debug.LogWarning("AM: PauseMenueMusic for level type "+levelType+"Could not be found. Playing default menu music. Do you forget setting one in the inspector?");
			playMenuMusicDefault();
		}

	}

	public void playBackgroundSound(GameManager.LevelType levelType){
		
		MainSound sound = getMainSoundForLevelType(levelType);
		
		if (sound != null) {
			
			loopMainClip(sound.backgroundSound);
			
		}else{
			
			stopMainClip();
			
			Debug.LogWarning("AM: BackgroundSound for level type "+levelType+" could not be found, do you forget setting one in the inspector?");
		}
	
	}

	private MainSound getMainSoundForLevelType(GameManager.LevelType levelType){

		// The first entry with a matching level type wins. Null means none was set, and callers
		// then fall back or stop the loop.
		foreach(MainSound sound in mainSoundList){
			if(sound.levelType == levelType){
				return sound;
			}
		}

		return null;
	}


	private void stopMainClip(){

		audio.Pause();
	}


	private void loopMainClip(AudioClip clipToLoop){
		if (clipToLoop) {
			if(IsSoundEnabled()){

				// Compared with the recorded clip, so the same clip is not reassigned.
				if(clipToLoop != lastMainClipInfo.lastClip){

					audio.clip = clipToLoop; 
				}

				audio.loop = true;
								
				// Play is called only when the source is idle, so a running loop is not restarted.
				if (!audio.isPlaying) {
					audio.Play();
					mainClipWasPlayedInSession = true;
				}

				updateLastMainClipInfo(clipToLoop);
			}
			
		} else {
			Debug.LogWarning("AM: loop clip, clip is null, do you forget setting the clip in the inspector?");
		}
	}

	private void updateLastMainClipInfo(AudioClip newClip){
		lastMainClipInfo.lastClip = newClip;
		lastMainClipInfo.lastGameState = GM.currentGameState;

		if(MM != null) {
			lastMainClipInfo.lastMenu = MM.currentMenu;
		}

	
	}

	public bool IsSoundEnabled() {
		// Defaults to 1, so sound counts as on until the preference is written; any stored value
		// other than 1 reads as off.
		return PlayerPrefs.GetInt (PREF_AUDIO_IS_SOUND_ENABLED, 1) == 1 ? true : false;
	}

	/// <summary>
	/// is the sound on the map enabled?
	/// </summary>
	/// <returns><c>true</c>, if in game sound enabled was ised, <c>false</c> otherwise.</returns>
	public bool IsInGameSoundEnabled() {

		if (IsSoundEnabled () && inGameSoundEnabled) {
			return true;
		}
		return false;
	}

	public void SetIsSoundEnabled(bool isSoundEnabled) {
		
		if (GM.debugMode) {
			Debug.Log("AM: SetIsSoundEnabled " + isSoundEnabled);
		}

		PlayerPrefs.SetInt (PREF_AUDIO_IS_SOUND_ENABLED, isSoundEnabled ? 1 : 0);


		if (!isSoundEnabled) {
			
			audio.Pause();
			
		}else{
			
			// Still in the menu where music last played: resume a loop started this session, or
			// else start the level's pause music. The pause menu gets pause music, and other menus
			// get default music.
			if(MM.currentMenu == lastMainClipInfo.lastMenu){
				
				if(mainClipWasPlayedInSession){
					audio.Play();
				}else{
					playPauseMenuMusic(GM.getCurrentLevelType());
				}
				
			}else if(MM.currentMenu == MenuManager.Menu.MENU_PAUSE){
				playPauseMenuMusic(GM.getCurrentLevelType());
			}else{
				playMenuMusicDefault();
				
			}
			
		}


	}
	#endregion


	#region Class structures

	[System.Serializable]
	public class MainSound {
		public GameManager.LevelType levelType;
		
		public AudioClip pauseMenueMusic;
		public AudioClip backgroundSound;
	}
	


	public class LastMainClipInfo  {
		public AudioClip lastClip;
		public GameManager.GameState lastGameState;
		public MenuManager.Menu lastMenu;
	}

	#endregion
}
