/*
 * Runs a tile-grid game scene. Loading a level first loads an empty scene, then instantiates the
 * level prefab and waits until its placeholders are replaced. After that it picks a controlled
 * actor, saves a base undo state and sends touch and GUI input to that actor. Game and level state
 * changes go out to registered listeners, and CLEAN_UP clears the per-level lists. Undo uses
 * numbered snapshots: addState raises stateNr and asks each registered IStateObject to save, while
 * undo asks them all to roll back and freezes time until each one reports undoFinished.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

[RequireComponent(typeof(InputManager))]

public class GameManager : MonoBehaviour, IActorMovementListener, InputListener
{

   
    /// <summary>
    /// World units per grid cell, used by getTileCoords and getTileCenterWorldPos to convert
    /// between positions and tile coordinates.
    /// </summary>
    public static float TILE_SIZE = 80f;
    public static int TILES_X = 24;
    public static int TILES_Y = 18;
    public static int LAYER_MENU = 9;
    public static int LAYER_SOLID = 19;
    public static int LAYER_UNSOLID = 20;
    public static int LAYER_SOLID_MOVING = 21;
    public static float GRAVITY = 1000;

    //scene managment and level state
    public GameState currentGameState = GameState.MENU;
    /// <summary>
    /// Assigned only after listeners have been told of a change, so during the callbacks it still
    /// holds the previous level state.
    /// </summary>
    public LevelState currentLevelState = LevelState.EMPTY;
    public LevelType levelType = LevelType.CAVE;
    private List<GameStateListener> gameStateListenerList = new List<GameStateListener>();

    //actor managment
    private Actor player;

    //reservations
    private List<TileReservation> tileReservationList = new List<TileReservation>();

    //Input and Sound
    private InputManager IM;
    private AudioManager AM;
    private MenuManager MM;
    private CameraManager CM;

    //selector
    public GameObject selectorPrefab;
    /// <summary>
    /// Cursor that follows the controlled actor or the previewed move target. It is created in
    /// Start and parented to this manager.
    /// </summary>
    private Selector selector;

    //level preloaded placeholders
    private bool waitForNormalPlaceholders = true;
    private bool waitForBeamPlaceholders = false; //needed for objects that must be placed BEFORE other objects are spawned, e.g. pipes that spawn bubble streams

    //level preloaded objects, e.g. Prefabs which are always in all levels (Hero, Treasure ...)
    //... each referenced with path to its instance in the Resources folder (if it shall NOT be loaded from Resources folder, put it into the preload-placeholders in inspector!)
    public GameObject touchIndicatorPrefab;
    /// <summary>
    /// Looked up by SceneObject.Type in declaration order; the first entry with a matching type
    /// wins.
    /// </summary>
    public GamePrefabWeakReference[] sceneObjectPrefabs;
    /// <summary>
    /// Scene loaded before every level prefab is instantiated.
    /// </summary>
    private string emptySceneName = "FinalGameSceneLoadingBox";

    //Debug
    public bool debugMode = false;


	//everything that is registered for undo mechanism
	private int stateNr = 0;
    /// <summary>
    /// Objects reported through registerBeamObject. RestartLevel kills or destroys them, and
    /// CLEAN_UP clears the list.
    /// </summary>
    private List<SceneObject> beamObjectList = new List<SceneObject>();
    /// <summary>
    /// Running actions. Any CLIMB, FLY, TELEPORT or FALL_TO_DEATH entry blocks undo, and
    /// isActionsFinished reports whether the list is empty.
    /// </summary>
    private List<Action> actionList = new List<Action>();
    private bool undoInProgress = false;
    /// <summary>
    /// Counts saved snapshots: 0 means nothing is saved, and 1 is the base state saved by init().
    /// undo refuses unless the value is above 1.
    /// </summary>
    private List<IStateObject> stateObjectList = new List<IStateObject>();
    /// <summary>
    /// Number of state objects still to report undoFinished. Time stays frozen until this falls to
    /// zero.
    /// </summary>
    private int undoObjectCount = 0;
    /// <summary>
    /// Mirrors whether setTimeFreeze last set Time.timeScale to 0.
    /// </summary>
    public bool isTimeFreeze = false;

    //player/actor management
    private List<Actor> playAbleActorList = new List<Actor>();

    /// <summary>
    /// Decides which branch onRedButtonPressedFinished takes: the next level, or back to the main
    /// menu.
    /// </summary>
    private bool creditsSpecial = false;

    /// <summary>
    /// Lets touchClick actually move the player; the selector preview is controlled separately by
    /// selectorCalculation.
    /// </summary>
    public bool moveTo = true;
    public bool selectorCalculation = true;

    //data structures

    /*
     * structure for loading prefabs that are always needed in every level e.g. Hero or Treasure
     * takes preload prefab if it's referenced, else takes the prefab from instance of path to Resource folder
     */
    [System.Serializable]
    public class GamePrefabWeakReference
    {
        public string prefabPath;
        public GameObject preloadPrefab; //in the beginning there is no prefab. so in the inspector a object must be dragged in here.
        public SceneObject.Type type;

        /// <summary>
        /// A prefab dragged in through the inspector wins. Otherwise the asset is loaded from
        /// Resources by prefabPath, and Resources.Load gives null if nothing is at that path.
        /// </summary>
        public GameObject getPrefab()
        {
            if (this.preloadPrefab != null)
            {
                return this.preloadPrefab;
            }
            else
            {
                return Resources.Load(this.prefabPath, typeof(GameObject)) as GameObject;
            }
        }

        /// <summary>
        /// Follows the same choice as getPrefab, but instantiates the chosen prefab at the given
        /// position and rotation.
        /// </summary>
        public GameObject getPrefabInstance(Vector3 startPos, Quaternion startRot)
        {
            if (preloadPrefab != null)
            {
                return Instantiate(preloadPrefab, startPos, startRot) as GameObject;
            }
            else
            {
                return Instantiate(Resources.Load(this.prefabPath, typeof(GameObject)), startPos, startRot) as GameObject;
            }
        }
    }

    

    public enum GameState
    {
        MENU,
        INGAME,
        LOADING
    }

    public enum LevelState
    {
        EMPTY,
        CLEAN_UP,
        START,
        RESTART
    }

    public enum LevelType
    {
        CAVE,
        CASTLE,
        MACHINE,
        ICE,
        SPRING,
        JUNGLE
    }


    // Use this for initialization
    void Start()
    {
        // The InputManager is required on the same object, so it is always present. Registering
        // here sends the touch callbacks below to this manager.
        IM = GetComponent<InputManager>();
        IM.registrateInputListener(this);

        AM = FindObjectOfType(typeof(AudioManager)) as AudioManager;
        MM = FindObjectOfType(typeof(MenuManager)) as MenuManager;
        CM = FindObjectOfType(typeof(CameraManager)) as CameraManager;

        // The selector starts at the origin; init() later moves it straight onto the player.
        GameObject selectorGameObject = Instantiate(this.selectorPrefab, Vector3.zero, Quaternion.identity) as GameObject;
        this.selector = selectorGameObject.GetComponent<Selector>();
        this.selector.transform.parent = transform;

        // Sends the initial inspector values to listeners. The sleep timeout is then set back to
        // the system setting.
        OnGameStateChanged(currentGameState);
        OnLevelStateChanged(currentLevelState);

        disableSleepMode(false);
    }

    /// <summary>
    /// Set true to keep the screen awake during play, false to restore the system timeout.
    /// OnGameStateChanged calls it with true for every state other than MENU.
    /// </summary>
    private void disableSleepMode(bool disable){
        if(disable){
            Screen.sleepTimeout = SleepTimeout.NeverSleep;
        }else{
            Screen.sleepTimeout = SleepTimeout.SystemSetting;
        }
    }

    /// <summary>
    /// A HATE actor is preferred as the first controlled actor; otherwise the first actor found is used.
    /// With no controllable actors, player keeps its previous value.
    /// </summary>
    public void initCurrentActor()
    {
        this.findPlayAbleActors();

        if (this.playAbleActorList.Count > 0)
        {
            foreach (Actor playAbleActor in this.playAbleActorList)
            {
                if (playAbleActor.type == SceneObject.Type.HATE)
                {
                    this.switchPlayerActor(playAbleActor);
                    return;
                }
            }
            this.switchPlayerActor(playAbleActorList[0]);

        }
    }

    /// <summary>
    /// Reached from checkIfPlaceholderFinished once no placeholder it is waiting for remains. It
    /// ends by saving a snapshot, so the level begins at stateNr 1 when stateNr was 0 beforehand.
    /// </summary>
    public void init()
    {
        this.initCurrentActor();
        // A nonzero stateNr means a restart whose undo was refused, so the objects are rolled back
        // to their earliest saved state before the new base state is saved.
        if (this.stateNr > 0 && this.undo(this.stateNr - 1))
        {
            this.stateNr = 0;
        }

        if (this.player != null)
        {
            this.setSelectorVisible(true);
            this.setSelectorTarget(this.player.transform.position , true);
        }
        else
        {
            Debug.LogWarning("GameManager: init, no playable actors found!");
        }

        // Internal save: it does not need a registered caller, and if something is still moving it
        // retries after a second.
        this.addState(true, null);

        if(this.CM != null){
            this.CM.ZoomIn();
        }
    }

    public void setSelectorVisible(bool visible){
        if(!visible){
            this.selector.setFadeOut();
        }else{
            this.selector.beginFadeIn();
        }
    }
   

    /// <summary>
    /// Lets remaining placeholders count as pending. If none remain, init() runs right away, before
    /// START and INGAME are broadcast.
    /// </summary>
    public void OnStartLevel()
    {
        this.waitForBeamPlaceholders = true;
        this.checkIfPlaceholderFinished();
        this.OnLevelStateChanged(LevelState.START);
        this.OnGameStateChanged(GameState.INGAME);
    }

    /// <summary>
    /// Reached through CLEAN_UP. It clears every per-level list and the snapshot counter, but keeps
    /// listeners, the current player and the level type.
    /// </summary>
    public void resetSettings()
    {
        if(this.selector != null){
            this.setSelectorVisible(false);
        }
        this.waitForBeamPlaceholders = false;
        this.waitForNormalPlaceholders = false;
        this.stateNr = 0;
        this.playAbleActorList.Clear();
        this.stateObjectList.Clear();
        this.actionList.Clear();
        this.tileReservationList.Clear();
        this.beamObjectList.Clear();
        

    }

    /// <summary>
    /// Rolls the level back to its base state and lets init() pick the actor and save a fresh base
    /// state again. Example: stateNr 4 runs undo(3), which lands on 1, and it is then reset to 0.
    /// </summary>
    public void RestartLevel()
    {

        this.OnLevelStateChanged(LevelState.RESTART);

        //prepare for coming init() call
        this.setSelectorVisible(false);

        this.removeOldBeamObjects();

        this.waitForBeamPlaceholders = true;

        // undo the actual in-game progress/state before actual coming init()-call (but stop if the already stateNr = 1 (the base state for starting to play)
        // , because the init()-call will already handle the loading of base-state from stateobjects in stateObjectList
        int undoSteps = 0;
        // Starts as "undone" only if nothing moves, so a level at stateNr 0 or 1 that is still
        // counts as already reset.
        bool undone = this.AllStateObjectsStill();
        
        if(this.stateNr > 1)
        {
            undoSteps = this.stateNr - 1;
            undone = this.undo(undoSteps);
        }
        

        // Reset to 0 so that init()'s internal save makes the restarted level's base state 1
        // again. It also keeps init() from undoing a second time, since it only undoes while
        // stateNr > 0. While something still moves the undo is refused, and stateNr is kept for
        // init() to undo.
        if (undone) this.stateNr = 0;
        this.undoInProgress = false;
        this.setTimeFreeze(false);

        this.OnGameStateChanged(GameState.INGAME);
        this.OnLevelStateChanged(LevelState.START);
    }

    /// <summary>
    /// Runs backwards so removing entry i leaves the indices still to be visited unchanged. Actors
    /// go through kill(); other objects are destroyed directly.
    /// </summary>
    private void removeOldBeamObjects()
    {
        for (int i = this.beamObjectList.Count - 1; i >= 0; i--)
        {
            Actor actor = this.beamObjectList[i].gameObject.GetComponent(typeof(Actor)) as Actor;

            if (actor != null)
            {
                actor.kill();
            }
            else
            {
                Destroy(this.beamObjectList[i].gameObject);
            }

            this.beamObjectList.Remove( this.beamObjectList[i] );
        }
    }

    public void LoadLevel(string levelName)
    {
        // loads an empty first to clear memory (otherwise physix engine got a massive problem on later levels loaded)
        this.StartCoroutine(loadLevelCoroutine(levelName));
    }

    /// <summary>
    /// Waits for the empty scene to finish loading, then instantiates the level from Resources
    /// under "level/". It then unloads unused assets and checks whether any non-beam placeholders
    /// are still waiting.
    /// </summary>
    IEnumerator loadLevelCoroutine(string levelName)
    {
        AsyncOperation async = Application.LoadLevelAsync(this.emptySceneName);

        yield return async;

        GameObject newLevel = (GameObject)Instantiate(Resources.Load("level/" + levelName, typeof(GameObject)));

        if (newLevel == null)
        {
            Debug.Log("Level loading failed! (" + levelName + ")");
        }

        this.FreeMemory();

        this.waitForNormalPlaceholders = true;
        this.checkIfPlaceholderFinished();
    }

    public void FreeMemory()
    {
        Resources.UnloadUnusedAssets();
    }

    public static void ExitGame()
    {
        Application.Quit();
    }

    /// <summary>
    /// CLEAN_UP calls resetSettings before the listeners hear of it. Only the first LevelImporter
    /// found has its GameObject destroyed.
    /// </summary>
    public void RemoveCurrentLevel()
    {
        this.OnLevelStateChanged(LevelState.CLEAN_UP);

        LevelImporter levelImporter = FindObjectOfType(typeof(LevelImporter)) as LevelImporter;

        if (levelImporter != null)
        {
            Destroy(levelImporter.gameObject);
        }
    }

    public GameObject getSceneObjectPrefab(SceneObject.Type type)
    {
        foreach (GamePrefabWeakReference prefab in this.sceneObjectPrefabs)
        {
            if (prefab.type == type)
            {
                return prefab.getPrefab();
            }
        }

        return null;
    }

    public GameObject getSceneObjectInstance(SceneObject.Type type)
    {
        return this.getSceneObjectInstance(type, Vector3.zero, Quaternion.identity);
    }

    /// <summary>
    /// Goes through the same table as getSceneObjectPrefab; returns null if no entry has the type.
    /// </summary>
    public GameObject getSceneObjectInstance(SceneObject.Type type, Vector3 starPos, Quaternion startRotation)
    {


        foreach (GamePrefabWeakReference prefab in this.sceneObjectPrefabs)
        {
            if (prefab.type == type)
            {
                return prefab.getPrefabInstance(starPos, startRotation);
            }
        }
        return null;
    }

    /// <summary>
    /// Counts unreplaced placeholders that still matter. Non-beam ones count while normal
    /// placeholders are awaited, and any other counts while beam placeholders are awaited. At zero,
    /// the normal stage ends by telling MenuManager the level is loaded; otherwise init() is
    /// called.
    /// </summary>
    private void checkIfPlaceholderFinished()
    {
        int placeholderCounter = 0;

        Object[] placeholders = FindObjectsOfType(typeof(Placeholder));

        foreach (Placeholder placeholder in placeholders)
        {
            if (!placeholder.isReplaced())
            {

                if (waitForNormalPlaceholders && !placeholder.usesBeam())
                {
                    placeholderCounter = placeholderCounter + 1;
                }
                else if (waitForBeamPlaceholders)
                {
                    placeholderCounter = placeholderCounter + 1;
                }
            }
        }

        if (placeholderCounter <= 0)
        {
            if (waitForNormalPlaceholders)
            {
                this.waitForNormalPlaceholders = false;

                if (this.MM != null)
                {
                    this.MM.OnLevelLoaded();
                }

            }
            else
            {
                init();
            }

        }
    }

    /// <summary>
    /// Placeholders report here after replacing themselves, so the last one to finish sets off the
    /// stage change above.
    /// </summary>
    public void placeholderFinished(Placeholder placeholder)
    {
        this.checkIfPlaceholderFinished();
    }

    public void showTouchIndicatorAt(Vector3 pos)
    {
        GameObject touchIndicator = Instantiate(this.touchIndicatorPrefab, pos, Quaternion.identity) as GameObject;
        touchIndicator.transform.parent = this.transform;
    }

    #region InputActions

    /// <summary>
    /// Only acts when the camera is zoomed in and the game is INGAME, and only if an object was
    /// hit. Another controllable actor becomes the player, a non-controllable actor is talked to,
    /// and clicking the current player only shows the indicator.
    /// </summary>
    public void touchClick(GameObject touchedObject, Vector3 pos)
    {

        if (this.CM.state == CameraManager.STATE.ZOOMED_IN && this.currentGameState == GameState.INGAME)
        {
            if (touchedObject)
            {
                Actor clickedOnActor = touchedObject.GetComponent<Actor>();
                this.showTouchIndicatorAt(pos);
                if (clickedOnActor != null) // actor was touched
                {
                    if (clickedOnActor.isControlableActor() && clickedOnActor != this.player)
                    {
                        //switch actor
                        this.switchPlayerActor(clickedOnActor);
                    }
                    else if (!clickedOnActor.isControlableActor())
                    {
                        //player may want to talk
                        this.player.talkTo(clickedOnActor);
                    }
                }
                else  // no actor but something else (or nothing) touched
                {
                    //move to it
                    if (this.player != null)
                    {
                        if (this.selectorCalculation)
                        {
                            // Shows where the move would end before it starts; the selector goes
                            // there without snapping.
                            Vector3 selectorTargetPos = this.player.calculateMoveTo(pos);

                            this.setSelectorTarget(selectorTargetPos, false);

                            
                        }

                        if (this.moveTo)
                        {
                            this.player.moveTo(pos, true);
                        }
                    }

                }

            }
        }
    }

    /// <summary>
    /// Also tells the camera where the cursor went. direct is passed to the selector unchanged.
    /// </summary>
    private void setSelectorTarget(Vector3 newSelectorTarget, bool direct)
    {
        if (this.selector != null)
        {
            this.selector.setTarget(newSelectorTarget, direct);

            this.CM.OnCursorChanged(newSelectorTarget);
        }
    }

    public void touchBegin(GameObject touchedObject, Vector3 pos)
    {

    }

    public void touchMove(Vector3 posDelta)
    {
    }

    public void multiTouchPinch(Vector3 posDelta)
    {

    }

    public void touchSwipe(Vector3 pos1, Vector3 pos2, float velocity)
    {

    }

    public void touchEnd(int touchNr, GameObject touchedObject, Vector3 pos)
    {
    }

    public void touchGUIButton(GUIButton guiButton)
    {
        // Undo always goes back exactly one snapshot, and the sound depends on whether undo
        // accepted the request.
        if (guiButton.type == GUIButton.Type.INGAME_UNDO)
        {
            if (this.undo(1))
            {
                this.AM.playSound(this.AM.undoSuccessSound);
            }
            else
            {
                this.AM.playSound(this.AM.undoFailedSound);
            }
        }
        else if (guiButton.type == GUIButton.Type.INGAME_SWITCH)
        {
            this.AM.playDefaultGuiBtnClick();
            this.switchPlayerActor();
        }
        else if (guiButton.type == GUIButton.Type.INGAME_PAUSE)
        {
            this.AM.playDefaultGuiBtnClick();
            this.OnGameStateChanged(GameState.MENU);
        }
    }

    public void onBackPressed()
    {
        if (this.currentGameState == GameState.INGAME)
        {
            this.OnGameStateChanged(GameState.MENU);
        }
    }

    #endregion


    /// <summary>
    /// Compares lower-cased enum names with the level name in declaration order and returns the
    /// first match. Casting the index back relies on the enum keeping its default values 0 to 5.
    /// Example: "ice_2" gives ICE, and "machine_ice" gives MACHINE because MACHINE is checked
    /// first. String.Contains is case-sensitive, so "ICE_2" falls back to CAVE.
    /// </summary>
    public LevelType getLevelTypeForLevelName(string levelName)
    {
        int i = 0;

        string[] levelTypes = System.Enum.GetNames(typeof(GameManager.LevelType));

        foreach(string levelType in levelTypes){
            if(levelName.Contains(levelType.ToLower())){
                return (GameManager.LevelType)i;
            }
            i++;
        }

        Debug.LogWarning("LevelType for level name " + levelName + " could not be determined. Using default level type " + GameManager.LevelType.CAVE);

        return GameManager.LevelType.CAVE;

    }

    public void setLevelType(LevelType levelTypeNew)
    {
        this.levelType = levelTypeNew;
    }

    public LevelType getCurrentLevelType()
    {
        return this.levelType;
    }

    /// <summary>
    /// The state is stored before listeners are called. Any state other than MENU keeps the screen
    /// from sleeping.
    /// </summary>
    public void OnGameStateChanged(GameState gameState)
    {
        this.currentGameState = gameState;

        if(gameState == GameState.MENU){
            this.disableSleepMode(false);
        }else{
            this.disableSleepMode(true);
        }
 
        foreach (GameStateListener gameStateListener in this.gameStateListenerList)
        {
            gameStateListener.OnGameStateChanged(gameState);
        }
    }

    /// <summary>
    /// Goes over a copy of the listener list, so listeners may unregister during the callback, and
    /// null entries are skipped.
    /// </summary>
    private void OnLevelStateChanged(LevelState levelState)
    {
        if (levelState == LevelState.CLEAN_UP)
        {
            this.resetSettings();
        }

        foreach (GameStateListener gameStateListener in this.gameStateListenerList.ToArray())
        {
            if (gameStateListener != null)
            {
                gameStateListener.OnLevelStateChanged(levelState);
            }
        }

        this.currentLevelState = levelState;
    }

    /// <summary>
    /// Duplicates are ignored, so a listener is notified once per change.
    /// </summary>
    public void RegisterGameStateListener(GameStateListener gameStateListener)
    {
        if (!this.gameStateListenerList.Contains(gameStateListener))
        {
            this.gameStateListenerList.Add(gameStateListener);
        }
    }

    public void UnregisterGameStateListener(GameStateListener gameStateListener)
    {
        if (this.gameStateListenerList.Contains(gameStateListener))
        {
            this.gameStateListenerList.Remove(gameStateListener);
        }
    }

	#region undo stuff
    //undo mechanism
    public void registrateAction(Action newAction)
    {

        if (newAction == null)
        {
            Debug.LogWarning(" can't registrate Action because it is null");
            return;
        }
        if (!this.actionList.Contains(newAction))
        {
            this.actionList.Add(newAction);
        }
        else
        {
            Debug.LogWarning(" can't registrate Action: " + newAction.actionType + " ( " + newAction + "), action already registrated");
        }
    }

    public void unregistrateAction(Action action)
    {
        if (action == null)
        {
            Debug.LogWarning(" can't unregistrate Action because it is null");
            return;
        }

        if (this.actionList.Contains(action))
        {
            this.actionList.Remove(action);

        }
        else
        {
            Debug.LogWarning(" can't unregistrate Action: " + action.actionType + " ( " + action + "), the action was not registrated");
        }
    }

    public void registerBeamObject(SceneObject newObject)
    {
        if (!this.beamObjectList.Contains(newObject))
        {
            this.beamObjectList.Add(newObject);
        }
    }

    public void unRegisterBeamObject(SceneObject objectToRemove)
    {
        if (this.beamObjectList.Contains(objectToRemove))
        {
            this.beamObjectList.Remove(objectToRemove);
        }
    }

    public List<SceneObject> getBeamObjectList()
    {
        return this.beamObjectList;
    }

    public bool isActionsFinished()
    {
        return this.actionList.Count <= 0;
    }

    /// <summary>
    /// Rebuilds the list from the scene and registers this manager for movement callbacks on each
    /// controllable actor. onMovingFinished can then keep the selector on the player.
    /// </summary>
    private void findPlayAbleActors()
    {
        this.playAbleActorList.Clear();

        foreach (Actor actor in FindObjectsOfType(typeof(Actor)))
        {
            if (actor.isControlableActor() && actor.gameObject != null)
            {
                this.playAbleActorList.Add(actor);
                actor.registrateAsMovementListener(this);
            }
        }

    }

    /// <summary>
    /// Picks the first listed actor that is not the current player. With actors A, B and C the
    /// button toggles between A and B, and with one actor nothing happens.
    /// </summary>
    private void switchPlayerActor()
    {
        if (this.playAbleActorList.Count > 1)
        {
            foreach (Actor playAbleActor in this.playAbleActorList)
            {
                if (playAbleActor != player)
                {
                    this.switchPlayerActor(playAbleActor);
                    break;
                }
            }
        }
    }

    /// <summary>
    /// The selector moves smoothly to the new player, not directly.
    /// </summary>
    private void switchPlayerActor(Actor newPlayerActor)
    {
        player = newPlayerActor;
        this.setSelectorTarget(this.player.transform.position, false);
    }


    //grid managment
    public TileReservation reserveTile(Vector3 realPos, SceneObject reserver, bool isCalculation)
    {
        bool reserved = false;

        TileReservation reservation = this.getReservationForTile(realPos, isCalculation);

        if (reservation.reserver == null || reservation.reserver == reserver)
        {
            reserved = true;

            reservation.reserver = reserver;
        }

        if (reserved)
        {
            return reservation;
        }

        return null;
    }

    /// <summary>
    /// A read-only lookup. For an unreserved cell it returns a new reservation with a null reserver
    /// that is not stored.
    /// </summary>
    public TileReservation getReservationInformationFor(Vector3 pos)
    {
        return this.getReservationForTile(pos, true);
    }

    public void unreserveTile(TileReservation res)
    {
        if (this.tileReservationList.Contains(res))
        {
            this.tileReservationList.Remove(res);
        }
    }

    /// <summary>
    /// Searches stored reservations by cell coordinates and creates a fresh one when none matches.
    /// The new one is stored only for real reservations.
    /// </summary>
    private TileReservation getReservationForTile(Vector3 realPos, bool isCalculation)
    {
        Vector2 realTileCoords = this.getTileCoords(realPos);

        foreach (TileReservation tileReservation in this.tileReservationList)
        {
            if (tileReservation.tileCoords == realTileCoords)
            {
                return tileReservation;
            }
        }

        //no reservation for tile found add new
        TileReservation newTileReservation = new TileReservation ();

        newTileReservation.tileCoords = realTileCoords;
        newTileReservation.reserver = null;

        if (!isCalculation)
        {
            this.tileReservationList.Add(newTileReservation);
        }

        return newTileReservation;

    }

    /// <summary>
    /// Shifts by half a tile, then rounds. Example with TILE_SIZE 80: x 100 becomes 140, 140
    /// divided by 80 is 1.75, so the cell is 2. Mathf.RoundToInt rounds .5 to even, so x 80 (1.5)
    /// and x 160 (2.5) both land in cell 2.
    /// </summary>
    public Vector2 getTileCoords(Vector3 realPos)
    {

        realPos = new Vector2(realPos.x + (GameManager.TILE_SIZE / 2), realPos.y + (GameManager.TILE_SIZE / 2));

        float tileCordX = (Mathf.RoundToInt(realPos.x / GameManager.TILE_SIZE));
        float tileCordY = (Mathf.RoundToInt(realPos.y / GameManager.TILE_SIZE));

        return new Vector2(tileCordX, tileCordY);

    }

    /// <summary>
    /// Inverse of getTileCoords: cell 2 gives 2 × 80 - 40 = 120, the middle of the x range 80 to
    /// 160 that maps to cell 2.
    /// </summary>
    public Vector3 getTileCenterWorldPos(Vector2 tileCoords, float zValueToUse)
    {

        return new Vector3((tileCoords.x * GameManager.TILE_SIZE) - GameManager.TILE_SIZE / 2, (tileCoords.y * GameManager.TILE_SIZE) - GameManager.TILE_SIZE / 2, zValueToUse);
    }

    private void removeReservation(TileReservation reservationToRemove)
    {

        foreach (TileReservation reservation in this.tileReservationList)
        {
            if (reservation == reservationToRemove)
            {
                this.tileReservationList.Remove(reservationToRemove);
                return;
            }
        }
    }

    public void logReservationListLenght()
    {
    }

    /// <summary>
    /// Only objects in this list are asked to save and undo, and only they may end an undo through
    /// undoFinished.
    /// </summary>
    public void registrateUndoListener(IStateObject stateObject)
    {
        if (!this.stateObjectList.Contains(stateObject))
        {
            this.stateObjectList.Add(stateObject);
        }
    }

    public void unRegistrateUndoListener(IStateObject stateObject)
    {
        if (this.stateObjectList.Contains(stateObject))
        {
            this.stateObjectList.Remove(stateObject);
        }
    }

    /// <summary>
    /// Public entry for state objects. A call from an unregistered object is logged and no snapshot
    /// is taken.
    /// </summary>
    public void addState(IStateObject objectWithNewState)
    {
        this.addState(false, objectWithNewState);
    }

    /// <summary>
    /// Saves only while every state object is still, freezing time during the save. Otherwise it
    /// schedules MustSaveStateLater and returns false.
    /// </summary>
    private bool addState(bool intern, IStateObject objectWithNewState)
    {
        if (this.AllStateObjectsStill())
        {
            // The retry coroutine is started by name, so it can be cancelled by name here once a
            // save goes through.
            this.StopCoroutine("MustSaveStateLater");
            this.setTimeFreeze(true);

            bool objectIsInList = false;
            if (this.stateObjectList.Contains(objectWithNewState))
            {
                objectIsInList = true;
            }

            if (objectIsInList || intern)
            {

                this.stateNr++;
 
                foreach (IStateObject stateObject in this.stateObjectList)
                {
                    stateObject.addState(this.stateNr);
                }
            }
            else
            {
                Debug.LogWarning("addState called by unregistered state object (" + objectWithNewState + ") !\n Call will be ignored.\n Did you forget to call register funtion in start or awake for your state object?");
            }

if (debugMode)
                {
                    Debug.Log("GM: new state saved, objects in list: " + this.stateObjectList.Count);
                }

            this.setTimeFreeze(false);

            return true;
        }

        StartCoroutine("MustSaveStateLater");
        return false;
    }

    /// <summary>
    /// The retry is treated as internal, so it saves whichever object first asked.
    /// </summary>
    private IEnumerator MustSaveStateLater(){
        yield return new WaitForSeconds(1);
       this.addState(true, null);
    }

    /// <summary>
    /// Returns true for an empty list.
    /// </summary>
    private bool AllStateObjectsStill()
    {
        foreach (IStateObject stateObject in this.stateObjectList)
        {
            if (!stateObject.IsStill())
            {
                return false;
            }
        }
        return true;
    }

    /// <summary>
    /// Refused while anything moves, while another undo is running, at or below the base snapshot,
    /// or during a blocking action. When it starts, each object undoes stepCount steps and stateNr
    /// drops by that amount, for example from 5 to 4 for one step. Time stays frozen until
    /// undoFinished has been heard from all of them.
    /// </summary>
    public bool undo(int stepCount)
    {

        if (!this.AllStateObjectsStill())
        {
            return false;
        }

        bool undoStarted = false;

        bool blockedByCurrentAction = this.isUndoBlockedByAction();

        if (debugMode)
        {
            Debug.Log("undo called, steps to undo: " + stepCount + " stateNr: " + stateNr + " undoInProgress: " + undoInProgress + " undoBlockedByCurrentAction: " + blockedByCurrentAction);
        }

        if (!this.undoInProgress && this.stateNr > 1 && !blockedByCurrentAction)
        {
            this.undoInProgress = true;
            this.setTimeFreeze(true);

            this.undoObjectCount = this.stateObjectList.Count;
            foreach (IStateObject stateObject in this.stateObjectList)
            {
                stateObject.undo(stepCount);
            }

            this.stateNr = this.stateNr - stepCount;

            undoStarted = true;
        }

        return undoStarted ;

    }

    private bool isUndoBlockedByAction()
    {

        foreach (Action action in this.actionList.ToArray())
        {

            if (action.actionType == Action.ActionType.CLIMB)
            {
                return true;
            }

            if (action.actionType == Action.ActionType.FLY)
            {
                return true;
            }

            if (action.actionType == Action.ActionType.TELEPORT)
            {
                return true;
            }

            if (action.actionType == Action.ActionType.FALL_TO_DEATH)
            {
                return true;
            }


        }

        return false;
    }

    /// <summary>
    /// Each registered object counts down once. At zero, undo ends: time runs again and the
    /// selector snaps onto the player.
    /// </summary>
    public void undoFinished(IStateObject objectWithUndoComplete)
    {
        if (this.stateObjectList.Contains(objectWithUndoComplete))
        {
            this.undoObjectCount--;
        }
        else
        {
            Debug.LogWarning("undoFinished was called by unregistered state object (" + objectWithUndoComplete + ") -> call will be ignored");
        }

        if (this.undoObjectCount <= 0)
        {

            if (debugMode)
            {
                Debug.Log("undoFInished");
            }

            this.undoInProgress = false;
            this.setTimeFreeze(false);
            
            this.setSelectorTarget(this.player.transform.position, true);
        }
    }

    /// <summary>
    /// A timeScale of 0 halts scaled time, which freezes movement while a snapshot is saved or
    /// restored.
    /// </summary>
    private void setTimeFreeze(bool freeze)
    {

        this.isTimeFreeze = freeze;

        if (freeze)
        {
            Time.timeScale = 0;
        }
        else
        {
            Time.timeScale = 1;
        }

    }

	#endregion

    public Vector3 GetCursorPos()
    {
        return this.selector.transform.position;
    }

    #region ActorMovementListening (update selector on player moving)

    /// <summary>
    /// Only the controlled actor's stops move the selector; other actors' movement is ignored.
    /// </summary>
    public void onMovingFinished(Actor actor, Vector3 newActorPosition)
    {
        if (actor == this.player)
        {
            this.setSelectorTarget(this.player.transform.position, false);
        }
    }

    public void onFinishedTileMove(Actor actor, Vector3 newPosition)
    {
    }
    #endregion

    /// <summary>
    /// The normal case shows the loading menu and moves on to the next level. In the credits case
    /// the flag is cleared, the level is removed and the main menu is shown.
    /// </summary>
    public void onRedButtonPressedFinished()
    {
        if (!this.creditsSpecial)
        {
            this.MM.SetCurrentMenu(MenuManager.Menu.MENU_LOADING, true);
            this.OnGameStateChanged(GameManager.GameState.MENU);
            this.MM.SelectNextLevel();
        }
        else
        {
            this.creditsSpecial = false;
            this.RemoveCurrentLevel();
            this.MM.SetCurrentMenu(MenuManager.Menu.MENU_MAIN, true);
            this.OnGameStateChanged(GameManager.GameState.MENU);
        }
    }

    public void EnableCreditsSpecial()
    {
        this.creditsSpecial = true;
    }

    public void DisableCreditsSpecial()
    {
        this.creditsSpecial = false;
    }

    public bool IsCreditsSpecialEnabled()
    {
        return this.creditsSpecial;
    }

    public bool IsSoundEnabled()
    {
        return this.AM.IsSoundEnabled();
    }
  
}
