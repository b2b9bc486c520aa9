/*
 * Runs a tile-based game character that walks, flies on rising air, jumps one tile up, falls,
 * talks, disappears and can be undone. An ordered moveTo picks the next tile through
 * calculateNextMovePosOrJump, then Update calls walk, fly or fall each frame, and on reaching each
 * tile the step code calls moveTo again with the same moveTarget until no further step is allowed.
 * calculateMoveTo runs the same step logic in calculation mode on currentCalculatePos, without
 * moving the actor, to predict where a move would end. Tile reservations held through GM keep
 * actors off each other's tiles, and each finished move saves a State that undo restores.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Actor : SceneObject, IStateObject, ITalker, GameStateListener {

	private LanguageManager LM;

	public SceneObject.Type type = SceneObject.Type.HATE;

	public bool logEnabled = false;

	/// <summary>
	/// When true, calculateMoveTo leaves a sphere at every predicted step under markerHolder,
	/// tinted with markerColor, which starting picks at random per actor.
	/// </summary>
	public bool showMoveCalculationPath = false;
	private GameObject markerHolder = null;
	public Color markerColor;

	public bool controlable = false;

	/// <summary>
	/// Gives a one-in-two chance of facing the other way at level start and on restart.
	/// </summary>
	public bool isRandomFlipAtLevelstart = true;

	public exSpriteAnimClip defaultImageAni = null;

	/// <summary>
	/// playIdleAni picks one entry at random once the actor has stood idle past its bored time.
	/// </summary>
	public IdleAction[] idleActionList = new IdleAction[0];

	public exSpriteAnimClip walkAni = null;
	public exSpriteAnimClip jumpAni = null;
	public exSpriteAnimClip wontFallDownAni = null;
	public exSpriteAnimClip fallAni = null;
	public exSpriteAnimClip landAni = null;
	public exSpriteAnimClip talkAni = null;
	public exSpriteAnimClip flyIdleAni = null;
	public exSpriteAnimClip flyUpDownAni = null;
	public exSpriteAnimClip teleportAni = null;
	public exSpriteAnimClip fallToDeathAni = null;
	public exSpriteAnimClip startledBeforeFallAni = null;

	/// <summary>
	/// Downward speed in units per second during an endless fall, used in place of
	/// GameManager.GRAVITY.
	/// </summary>
	public float fallToDeathSpeed = 1000f;

	public GameObject talkPrefab = null;
	private bool isTalking = false;

	public AudioClip[] walkSoundList = null;
	/// <summary>
	/// Index of the next step sound; playWalkingSound cycles it through walkSoundList and
	/// movingFinished sets it back to 0.
	/// </summary>
	private int currentStepSoundNr = 0;

	public AudioClip[] landSoundList = null;

	public TalkSoundMultiLanguage[] talkSoundList = null;
	public AudioClip[] flySoundList = null;
	public TalkSoundMultiLanguage[] wontFallDownSoundList = null;
	/// <summary>
	/// Seconds between starting wontFallDownAni and playing the matching sound.
	/// </summary>
	public float wontFallDownSoundDelay = 0f;

	public GameManager GM { get; set; }
	public AudioManager AM { get; set; }

	public exSpriteAnimation ani { get; set; }

	public bool isTeleporting { get; set; }

	/// <summary>
	/// True while a single tile step is under way; Update then calls walk or fly until the step
	/// reaches nextTilePos.
	/// </summary>
	private bool moving = false;

	/// <summary>
	/// Set by newOnTilePosition; CheckForMoveNeverFinished compares it against Time.time.
	/// </summary>
	private float lastTileMoveDoneTime = 0;

	/// <summary>
	/// Set when a step was replaced by a jump, so the false result of that step is not taken by
	/// moveTo as the end of the move.
	/// </summary>
	private bool moveSuspendedByJump = false;

	private ActorDirection direction = ActorDirection.RIGHT;

	private Vector3 moveStartPosition = Vector3.zero;

	private bool falling = false;

	private bool fallingEndless = false;

	/// <summary>
	/// False during a step or a fall; moving, talking, listening and disappearing all wait for it
	/// to be true again.
	/// </summary>
	private bool onTile = true;

	/// <summary>
	/// Units per second for both walking and flying steps; at 60 frames per second a frame advances
	/// about 3.3 units.
	/// </summary>
	private float moveSpeed = 200f;

	/// <summary>
	/// False from moveTo until movementFinished; IsStill reports false meanwhile.
	/// </summary>
	private bool lastMoveKombiDone = true;

	/// <summary>
	/// When true, a FALL_DEEP edge stops the actor only after it has already moved at least one
	/// tile in the current move, so a first step off a deep edge from rest is still taken.
	/// </summary>
	public bool autoStopBeforeAtDeepCliff = true;

	/// <summary>
	/// These three hit records are shared by every raycast check and are overwritten on each call.
	/// </summary>
	private RaycastHit hitBelow;

	private RaycastHit hitFront;

	private RaycastHit hitNextBelow;

	private bool waitForBored = false;

	private float nextBoredTime = 0f;
	/// <summary>
	/// Idle time before the bored animation is the base plus a random extra, so 8 to 12 seconds
	/// with these values.
	/// </summary>
	private float untilBoredTime = 8f;
	private float untilBoredTimeRandomAdd = 4f;

	/// <summary>
	/// Can be replaced mid-move with the current position (red button, refused cliff, riding
	/// another actor) so that the next moveTo ends the move there.
	/// </summary>
	private Vector3 moveTarget = Vector3.zero;

	/// <summary>
	/// While true, Update neither moves nor falls the actor and real steps are refused;
	/// resetActorBusy sets it back to false after a delay.
	/// </summary>
	private bool actorBusy = false;

	/// <summary>
	/// A step blocked by a reserved tile is retried up to waitingForReservationCountMax times, each
	/// after 3 seconds; the count resets when a step is taken.
	/// </summary>
	private bool waitForReservationFeatureOn = true;
	private int waitingForReservationCount = 0;
	private int waitingForReservationCountMax = 2;

	/// <summary>
	/// Chooses fly over walk in Update for the current step.
	/// </summary>
	private bool mustFly = false;
	private bool wasMoving = false;

	private bool flying = false;

	/// <summary>
	/// Set when flying ends in the same tile column it started in with more than one tile of air
	/// below, so checkIfGrounded plays startledBeforeFallAni before the fall.
	/// </summary>
	private bool flyingWasStopped = false;

	private Vector2 flyWasStoppedPos;

	private Vector2 flyWasStartedPos;

	/// <summary>
	/// Target of the current step; walk and fly clamp to it and snap onto it when they pass it.
	/// </summary>
	private Vector3 nextTilePos = Vector3.zero;

	private Vector3 jumpTarget = Vector3.zero;
	
	public bool useGravity = true;

	private bool grounded = true;

	/// <summary>
	/// Horizontal step direction, 1 for right and -1 for left.
	/// </summary>
	private int dir = 1;

	/// <summary>
	/// Vertical fly direction, 1 for up and -1 for down.
	/// </summary>
	private int flyDir = 1;

	/// <summary>
	/// Set at the start of each step so that the next real grounding check tests whether the actor
	/// is walking on top of another actor.
	/// </summary>
	private bool mustCheckForWalkingOnAnotherActor = false;

	private SceneObject LastActorBelow = null;

	/// <summary>
	/// Counts consecutive tile arrivals on top of the same actor; on the second one the move is
	/// stopped if moveOnSameActorForbidden is set.
	/// </summary>
	private int moveOnSameActorCount = 0;
	public bool moveOnSameActorForbidden = true;

	private Vector3 fallTarget = Vector3.zero;

	/// <summary>
	/// The fields from here to flyingCalculating mirror the real movement state for
	/// calculateMoveTo, so a prediction leaves dir, flyDir and the position untouched.
	/// </summary>
	private bool calculationInProgress = false;
	private bool calculateMoveInProgress = false;
	private Vector3 calculateMoveTarget = Vector3.zero;
	private Vector3 currentCalculatePos = Vector3.zero;
	private int dirCalculating = 1;
	private int flyDirCalculating = 1;
	private bool flyingCalculating = false;

	/// <summary>
	/// Tiles stepped since the last ordered move, for prediction and real movement; countMoves
	/// resets and increments them.
	/// </summary>
	private int tilesMovedCalculated = 0;
	private int tilesMoved = 0;

	public bool canWalk = true;
	public bool canJump = true;

	/// <summary>
	/// Each of these is registered with GM while its activity runs and unregistered when it ends,
	/// so they stay null while idle.
	/// </summary>
	private Action walkAction = null;
	private Action flyAction = null;
	private Action teleportAction = null;
	private Action fallToDeathAction = null;

	/// <summary>
	/// The single tile reservation this actor holds; reserveTile releases the old one before
	/// storing a new one.
	/// </summary>
	private TileReservation tileReservation = null;

	public bool canFallToDeath = false;

	public bool canTalk = false;

	public bool canListen = false;

	public bool canFly = false;

	public bool canFinishLevel = false;

	private List<State> stateList = new List<State>();

	private bool disappeaered = false;

	private Vector3 beforeDisappearedPos = new Vector3();

	/// <summary>
	/// Position and direction stored into each saved State; movementFinished, switchToPosition and
	/// teleportingFinished update them.
	/// </summary>
	private Vector3 beforeMovePos;

	private ActorDirection beforeMoveDirection;

	/// <summary>
	/// Tile position the actor last stood on; calculateMoveTo starts its prediction from here.
	/// </summary>
	private Vector3 lastOnTilePos;

	private List<IActorMovementListener> movementListenerList = new List<IActorMovementListener>();

	/// <summary>
	/// Looks up the managers before any use of GM, because registering for undo and reserving the
	/// starting tile both go through it.
	/// </summary>
	public override void awaking() {
		base.awaking ();

		GM = GameObject.FindObjectOfType(typeof(GameManager)) as GameManager;
		AM = GameObject.FindObjectOfType(typeof(AudioManager)) as AudioManager;
		LM = GameObject.FindObjectOfType(typeof(LanguageManager)) as LanguageManager;

		stateList.Clear();

		registerAsUndoListener();

		lastOnTilePos = transform.position;
		
		beforeMovePos = transform.position;

		updateTileReservation( lastOnTilePos );

		// Adds an AudioSource when the object has none, since fly plays its sounds through this
		// component.
		if( ! audio ){
			gameObject.AddComponent<AudioSource>();
			audio.playOnAwake = false;
		}
	}

	/// <summary>
	/// Faces LEFT when the sprite starts flipped, and dir follows it only in that case because
	/// RIGHT already matches its default of 1.
	/// </summary>
	public override void starting(){
		base.starting ();

		moveTarget = transform.position;

		isTeleporting = false;

		direction = ActorDirection.RIGHT;

		if( isHFlipped ){
			direction = ActorDirection.LEFT;

			dir = direction == ActorDirection.LEFT ? -1 : 1;
		}

		randomFlipAtLevelstart();

		beforeMoveDirection = direction;
		ani = GetComponent<exSpriteAnimation>();

		startDefaultCoroutines();

		markerHolder = new GameObject();
		markerHolder.name = "markerHolder_" + gameObject.name;
		// The marker holder is a sibling of the actor, not its child, so path markers stay at
		// their world positions while the actor moves.
		markerHolder.transform.parent = transform.parent;
		markerColor = new Color(UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f), UnityEngine.Random.Range(0f, 1f));

		GM.RegisterGameStateListener( this );

		// Checks every 2 seconds, after a 4 second delay, for a move whose end was never reported.
		InvokeRepeating( "CheckForMoveNeverFinished", 4f, 2f );
	}

	private void randomFlipAtLevelstart(){
		// Random.Range with integer bounds excludes the upper bound, so it returns 0 or 1 with
		// equal chance.
		if( isRandomFlipAtLevelstart && Random.Range( 0, 2 ) == 0 ){
			flipActorDirection( false );
		}
	}

	public virtual void startDefaultCoroutines(){
		StartCoroutine( checkIfGroundedCoroutine() );
	}

	public bool isControlableActor(){
		return controlable;
	}

	public bool isDisappeared(){
		return disappeaered;
	}

	/// <summary>
	/// Predicts where a move to pos would end by stepping currentCalculatePos from lastOnTilePos
	/// with calculation-mode checks, which only look at solid non-moving layers and reserve no
	/// tiles. Each loop pass takes one step or jump, then applies any fall from checkIfGrounded
	/// unless the spot is in rising air. The loop ends when no step is allowed or after 400 passes.
	/// A call made while another prediction runs only logs and returns that prediction's current
	/// position.
	/// </summary>
	public Vector3 calculateMoveTo( Vector3 pos ){
		if( ! calculationInProgress ){
			calculationInProgress = true;

			// When the actor cannot move, the prediction is simply its current tile.
			if( ! canWalk || isTeleporting || isTalking ){
				calculationInProgress = false;
				return new Vector3( lastOnTilePos.x, lastOnTilePos.y, lastOnTilePos.z );
			}

			countMoves( true, true );

			calculateMoveTarget = pos;
			currentCalculatePos = new Vector3( lastOnTilePos.x, lastOnTilePos.y, lastOnTilePos.z );

			calculateMoveInProgress = true;

			flyDirCalculating = flyDir;
			dirCalculating = dir;

			destroyAllChildren( markerHolder );

			int whileGuard = 0;
			while( calculateMoveInProgress ){
				whileGuard++;
				calculateMoveInProgress = calculateNextMovePosOrJump( calculateMoveTarget, currentCalculatePos, true );
				countMoves( false, true );

				if( showMoveCalculationPath ){
					GameObject pathMarker = GameObject.CreatePrimitive( PrimitiveType.Sphere );
					pathMarker.transform.localScale = new Vector3( 40f, 40f, 40f );
					pathMarker.transform.position = currentCalculatePos;

					pathMarker.renderer.material.color = markerColor;

					pathMarker.transform.parent = markerHolder.transform;
				}

				if( ! isFlyingAt( currentCalculatePos, true ) ){
					checkIfGrounded( currentCalculatePos, true );
				}

				// PREVENT INFINITE LOOP
				//
				if( whileGuard > 400 ){
					Debug.LogWarning("calculateMoveTo canceled, to many calculations needed.");
					break;
				}
			}

			calculationInProgress = false;
		}else{
			Debug.LogWarning("Calculatiuon already in progress!");
		}

		return currentCalculatePos;
	}

	/// <summary>
	/// Starts an ordered move or continues one; walk, fly, fall and resetActorBusy call it with
	/// ordererd false after each tile, which increments tilesMoved instead of resetting it. If a
	/// step is allowed the actor leaves its tile. If no step is allowed after a real move,
	/// movingFinished ends it. If the actor never left its start position, only movementFinished is
	/// reported. Returns whether a step is now under way.
	/// </summary>
	public bool moveTo( Vector3 pos, bool ordererd ){
		if( canWalk && ! isTeleporting && ! calculationInProgress ){
			moveTarget = pos;

			countMoves( ordererd, false );

			lastMoveKombiDone = false;
			if( onTile && ! isTalking && ! actorBusy ){
				moveStartPosition = new Vector3( transform.position.x, transform.position.y, transform.position.z ); 

				moving = calculateNextMovePosOrJump( pos, transform.position, false );
	
				if( moving ){
					// starting needed for move
					mustCheckForWalkingOnAnotherActor = true;

					wasMoving = true;

					onTile = false;

					moveSuspendedByJump = false;

					setIsSolidType( SolidType.SOLID_MOVING );
				}else if( wasMoving && ! moveSuspendedByJump ){
					// finished/end desired move
					wasMoving = false;
					movingFinished( false );

					setIsSolidType( SolidType.SOLID );
				}else if( transform.position == moveStartPosition ){
					movementFinished();
				}
			}else{
				// Refused because the actor is mid-step, busy or talking; any walk action is
				// closed so GM does not wait on it.
				log( "moveTo ignored  onTile: " + onTile + " actorBusy: " + actorBusy + " isTalking: " + isTalking + " (falling:" + falling + ")" );
				walkActionDone();
			}
		}else{
			log( "moveTo ignored C1 canWalk: " + canWalk + " isTeleporting: " + isTeleporting + " calculationInProgress: " + calculationInProgress);
		}

		return moving;
	}

	/// <summary>
	/// Collects the children first and destroys them afterward, so the transform hierarchy is not
	/// changed while it is being enumerated.
	/// </summary>
	private void destroyAllChildren( GameObject parentObj ){
		List<GameObject> listToDestroy = new List<GameObject>();

		foreach( Transform child in markerHolder.transform ){
			listToDestroy.Add( child.gameObject );
		}

		for (int i = listToDestroy.Count - 1; i >= 0; i--){
			Destroy(listToDestroy [i].gameObject);
		}
	}

	public void listenTo( Talk.TalkType talkType, GameObject talkerObj ){
		if( canListen && ! isTeleporting && onTile ){
			listen( talkType, talkerObj );
		}
	}

	public virtual void listen( Talk.TalkType talkType, GameObject talkerObj ){

	}

	public void talkTo( Actor targetActor ){
		if( canTalk && ! isTeleporting && onTile && ! isTalking ){
			talk( targetActor );
		}
	}

	/// <summary>
	/// Returns true only when the visibility actually changes; with a wait time the change happens
	/// later in a coroutine.
	/// </summary>
	public bool disappear( bool disapeaer, float waitTimeDisappearing, bool saveState ){
		return disappear( disapeaer, waitTimeDisappearing, saveState, true );
	}
	
	public bool disappear( bool disapeaer, float waitTimeDisappearing, bool saveState, bool checkOnTileCondition ){
		if( onTile || ! checkOnTileCondition ){
			if( disappeaered != disapeaer ){
				if( waitTimeDisappearing > 0 ){
					StartCoroutine( disappearCoroutine( disapeaer, waitTimeDisappearing, saveState ) );
				}else{
					disapearNow( disapeaer, saveState );
				}
				
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Hiding moves the actor far off-screen, disables its collider and gives up its tile, and
	/// actorBusy stays true until it reappears at the stored position.
	/// </summary>
	private void disapearNow( bool disapeaer, bool saveState ){
		actorBusy = true;

		disappeaered = disapeaer;

		collider.enabled = ! disapeaer;

		if( disapeaer ){
			beforeDisappearedPos = transform.position;

			transform.position = new Vector3( -5000, -5000, transform.position.z );

			clearReservations( false );

			lastOnTilePos = transform.position;
			beforeMovePos = transform.position;
		}else{
			transform.position = beforeDisappearedPos;

			lastOnTilePos = beforeDisappearedPos;
			beforeMovePos = beforeDisappearedPos;

			actorBusy = false;
		}

		if( saveState ){
			stateChanged();
		}
	}

	public virtual void onDisapear( bool disapeaer ){

	}

	private IEnumerator disappearCoroutine( bool disapeaer, float waitTime, bool saveState ){
		actorBusy = true;

		yield return new WaitForSeconds( waitTime );

		disapearNow( disapeaer, saveState );
	}

	/// <summary>
	/// Talking needs at least half a tile of horizontal distance; otherwise talkNotPossible only
	/// plays the talk animation. The actor turns toward the target and is busy for the talk
	/// animation's length. walkToTargetActor is set when the target is within two tiles and at
	/// least half a tile higher or lower. When the target is two or more tiles away and neither the
	/// tile toward it nor the tile above is free, the talk is cancelled as cornered.
	/// </summary>
	private void talk( Actor targetActor ){
		float distanceX = Mathf.Abs( targetActor.transform.position.x - transform.position.x );
		float distanceY = Mathf.Abs( targetActor.transform.position.y - transform.position.y );

		if( distanceX >= GameManager.TILE_SIZE / 2f ){
			dir = 1;

			if( transform.position.x < targetActor.gameObject.transform.position.x ){
				dir = 1;
			}else{
				dir = -1;
			}

			handleFlipping( dir, false );

			if( talkAni ){
				ani.Play( talkAni.name );
				StartCoroutine( resetActorBusy( talkAni.length / talkAni.speed, false ) );
			}else{
				StartCoroutine( resetActorBusy( 0.5f, false ) );
			}

			isTalking = true;

			bool walkToTargetActor = false;
			if( Vector3.Distance( targetActor.transform.position, transform.position ) <= GameManager.TILE_SIZE * 2f ){
				if( Mathf.Abs( targetActor.transform.position.y - transform.position.y ) >= GameManager.TILE_SIZE / 2f ){
					walkToTargetActor = true;
				}
			}

			if( ! walkToTargetActor ){
				if( distanceX >= GameManager.TILE_SIZE * 2f || distanceY >= GameManager.TILE_SIZE * 2f ){

					Vector3 positionAbove = new Vector3( transform.position.x, transform.position.y + GameManager.TILE_SIZE, transform.position.z );

					if( targetActor.transform.position.x > transform.position.x ){
						Vector3 positionRight = new Vector3( transform.position.x + GameManager.TILE_SIZE, transform.position.y, transform.position.z );

						if( ! isNothingOnWay( positionRight, transform.position ) && ! isNothingAbove( positionAbove, transform.position ) ){
							talkNotPossible();
							
							log("talk not possible, the actor is cornered at right side");
							return;
						}
					}
					
					if( targetActor.transform.position.x < transform.position.x ){
						Vector3 positionLeft = new Vector3( transform.position.x - GameManager.TILE_SIZE, transform.position.y, transform.position.z );

						if( ! isNothingOnWay( positionLeft, transform.position ) && ! isNothingAbove( positionAbove, transform.position ) ){
							talkNotPossible();
							
							log("talk not possible, the actor is cornered at left side");
							return;
						}
					}
				}
			}

			if( talkPrefab ){
				// The talk object appears 20 units to the facing side and 0.2 in front on z.
				GameObject talkGameObject = Instantiate( talkPrefab, new Vector3( transform.position.x + 20f * dir, transform.position.y, transform.position.z + 0.2f ), Quaternion.identity ) as GameObject;

				talkGameObject.transform.parent = transform.parent;

				Talk talkObj = talkGameObject.GetComponent<Talk>();
				talkObj.init( this, targetActor, walkToTargetActor );

				log("Talk object created");
			}else{
				Debug.LogWarning("talk prefab is null! (" + gameObject.name + ")");
			}

			if( talkSoundList != null && talkSoundList.Length > 0 ){
				playSound( getMultiLanguageSound( talkSoundList ) );
			}
		}else{
			talkNotPossible();
		}
	}

	/// <summary>
	/// Plays the talk animation and sets busy even though no talk object is created, so a refused
	/// talk looks and times like a started one.
	/// </summary>
	private void talkNotPossible(){
		isTalking = false;
		
		if( talkAni ){
			ani.Play( talkAni.name );
			StartCoroutine( resetActorBusy( talkAni.length / talkAni.speed, false ) );
		}else{
			StartCoroutine( resetActorBusy( 0.5f, false ) );
		}
	}

	/// <summary>
	/// Returns a random clip from the entry for the current language, falls back to the first entry
	/// when no language matches, and returns null for an empty array.
	/// </summary>
	private AudioClip getMultiLanguageSound( TalkSoundMultiLanguage[] talkSoundList ){
		foreach( TalkSoundMultiLanguage tsml in talkSoundList ){
			if( tsml.language == LM.GetLanguage() ){
				return tsml.soundClipList[ Random.Range( 0, tsml.soundClipList.Length ) ];
			}
		}

		if( talkSoundList.Length > 0 ){
			return talkSoundList [ 0 ].soundClipList [ Random.Range( 0, talkSoundList [ 0 ].soundClipList.Length ) ];
		}

		return null;
	}

	public void talkFinished(){
		isTalking = false;
	}

	/// <summary>
	/// Ends a real move in this order: report movementFinished, return from walk animation to the
	/// default image, close the walk action, swap the held reservation for the current tile, then
	/// save an undo state. Calculations skip all of it.
	/// </summary>
	public virtual void movingFinished( bool isCalculation ){
		if( ! isCalculation ){
			wasMoving = false;
			currentStepSoundNr = 0;

			movementFinished();

			if( walkAni != null && ani.IsPlaying( walkAni.name ) && defaultImageAni != null){
				ani.Play( defaultImageAni.name );
			}

			walkActionDone();

			clearReservations( false );

			reserveTile( transform.position, false );

			stateChanged();
		}
	}

	private void walkActionDone(){
		if( walkAction != null ){
			GM.unregistrateAction( walkAction );

			walkAction = null;
		}
	}

	private void jumpingFinished( Vector3 currentPos, bool isCalculation ){
		if( ! canWalkFurther( moveTarget, currentPos, isCalculation ) ){
			movingFinished( isCalculation );
		}
	}

	/// <summary>
	/// Takes the resting position and direction as the values for the next saved State, and marks
	/// the move done for IsStill.
	/// </summary>
	public void movementFinished(){
		beforeMovePos = transform.position;
		beforeMoveDirection = direction;

		log("movementFinished: beforeMovePos: " + beforeMovePos );

		lastMoveKombiDone = true;

		informMovementListenerAboutMoveFinished();
	}

	public void informMovementListenerAboutMoveFinished(){
		// Iterates over a copy so a listener may register or unregister during its callback.
		foreach( IActorMovementListener listener in movementListenerList.ToArray() ){
			listener.onMovingFinished( this, transform.position );
		}
	}

	public void informMovementListenerAboutTileMoveFinished(){
		foreach( IActorMovementListener listener in movementListenerList.ToArray() ){
			listener.onFinishedTileMove( this, transform.position );
		}
	}

	/// <summary>
	/// Takes the landing tile as the held reservation, then newOnTilePosition reports the tile and
	/// checks grounding again.
	/// </summary>
	public virtual void fallingFinished(){
		if( landSoundList.Length > 0 ){
			playSound( landSoundList [ Random.Range( 0, landSoundList.Length ) ] );
		}

		clearReservations( false );

		reserveTile( transform.position, false );

		newOnTilePosition();
	}

	public GameObject getGameObject(){
		return gameObject;
	}

	protected void log( string logtext ){
		if( logEnabled ){
			Debug.Log( gameObject.name + ": " + logtext );

			GM.logReservationListLenght();
		}
	}

	/// <summary>
	/// Returns false at the target tile, and also when the target lies straight above in the same
	/// column and the actor is not in rising air, since it cannot climb straight up; for example
	/// from tile (3,2) toward (3,5) on ground.
	/// </summary>
	private bool canWalkFurther( Vector3 moveTarget, Vector3 currentPos, bool isCalculation ){
		Vector2 currentPosTile = GM.getTileCoords( currentPos );
		Vector2 targetTile = GM.getTileCoords( moveTarget );
		
		if( currentPosTile == targetTile ){
			return false;
		}
		
		if( currentPosTile.x == targetTile.x && targetTile.y > currentPosTile.y && ! isFlyingAt( currentPos, true ) ){
			return false;
		}

		return true;
	}

	/// <summary>
	/// Stops flying once the next tile would pass the target row by more than half a tile. With
	/// tile size T, from y 0 to a target at 3T going up: the next tile 1T stays under 3.5T so
	/// flying goes on, while at 3T the next tile 4T exceeds 3.5T and flying stops.
	/// </summary>
	private bool mustFlyFurther( Vector3 currentPos, Vector3 currentMoveTarget, int flyDir ){
		bool mustFlyFurther = true;

		Vector3 aboveOrBelowTilePos = new Vector3( currentPos.x, currentPos.y + GameManager.TILE_SIZE * flyDir, currentPos.z );

		if( flyDir == -1 ){
			if( aboveOrBelowTilePos.y < currentMoveTarget.y - GameManager.TILE_SIZE / 2f ){
				mustFlyFurther = false;
			}
		}else{
			if( aboveOrBelowTilePos.y > currentMoveTarget.y + GameManager.TILE_SIZE / 2f ){
				mustFlyFurther = false;
			}
		}
		
		return mustFlyFurther;
	}

	private Vector3 getNextFlyTilePos( Vector3 currentPos, int flyDir ){
		return new Vector3( currentPos.x, currentPos.y + GameManager.TILE_SIZE * flyDir, currentPos.z );
	}

	/// <summary>
	/// Decides one step from currentPosition toward currentMoveTarget and returns whether a step or
	/// jump was made. In rising air with canFly it first tries a vertical tile; if that is not
	/// taken it tries a horizontal tile whenever the target is at least half a tile away in x. In
	/// calculation mode it writes into the calculating fields and currentCalculatePos; in real mode
	/// it sets dir, flyDir, nextTilePos and mustFly, reserves the next tile and registers actions.
	/// </summary>
	private bool calculateNextMovePosOrJump( Vector3 currentMoveTarget, Vector3 currentPosition, bool isCalculation ){
		bool moveAllowed = false;

		ActorFlyDirection theFlyDir = ActorFlyDirection.UP;

		flyingCalculating = isFlyingAt( currentCalculatePos, true );

		bool flyingCurent = isCalculation ? flyingCalculating : flying;
		int tiles = isCalculation ? tilesMovedCalculated : tilesMoved;

		Vector3 newNextTilePos = currentPosition;

		bool flyFurther = false;

		int dirX = isCalculation ? dirCalculating : dir;

		int flyDirY = isCalculation ? flyDirCalculating : flyDir;
		
		if( ! isCalculation ){
			mustFly = flyFurther;
		}

		// Busy actors take no real steps, but predictions still run.
		if( ! actorBusy || isCalculation ){
			if( currentPosition.y > currentMoveTarget.y ){
				theFlyDir = ActorFlyDirection.DOWN;
			}

			flyDirY = theFlyDir == ActorFlyDirection.UP ? 1 : -1;

			if( isCalculation ){
				flyDirCalculating = flyDirY;
			}else{
				flyDir = flyDirY;
			}

			if( canFly && flyingCurent ){
				flyFurther = mustFlyFurther( currentPosition, currentMoveTarget, flyDirY );
				
				if( ! isCalculation ){
					mustFly = flyFurther;
				}
				
				newNextTilePos = currentPosition;
				
				if( ! isCalculation ){
					nextTilePos = newNextTilePos;
				}

				// In real mode a free result has already reserved the next tile, so checking the
				// way also claims it.
				WayBlockedByType blockedStatus = isFlyWayFree( currentMoveTarget, currentPosition, isCalculation );
				
				if( blockedStatus == WayBlockedByType.SCENE_OBJECT ){
					flyFurther = false;

					if( ! isCalculation ){
						mustFly = flyFurther;
					}
				}
				
				if( blockedStatus == WayBlockedByType.RESERVED_TILE ){
					flyFurther = false;

					if( ! isCalculation ){
						mustFly = flyFurther;
					}

					// Blocked by another actor's reservation: retries the move after 3 seconds, at
					// most waitingForReservationCountMax times.
					if( ! isCalculation && waitForReservationFeatureOn && waitingForReservationCount < waitingForReservationCountMax ){
						waitingForReservationCount++;
						
						StartCoroutine( resetActorBusy( 3f, true ) );
					}
				}
				
				if( flyFurther ){
					newNextTilePos = getNextFlyTilePos( currentPosition, flyDirY );
					
					if( ! isCalculation ){
						nextTilePos = newNextTilePos;
					}
					
					if( Vector3.Distance( newNextTilePos, currentPosition ) > 0 ){
						moveAllowed = true;
						
						// A prediction keeps climbing or sinking tile by tile until the target
						// row, a solid or a reserved tile stops it, with at most 20 passes, and
						// reports one allowed step for the whole climb.
						if( isCalculation ){
							currentCalculatePos = newNextTilePos;

							int whileGuard = 0;
							bool allAllowed = true;
							Vector3 nextPossTilePos = Vector3.zero;
							while( allAllowed ){
								whileGuard ++;
								
								allAllowed = mustFlyFurther( currentCalculatePos, currentMoveTarget, flyDirY );
								
								nextPossTilePos = getNextFlyTilePos( currentCalculatePos, flyDirY );
									
								blockedStatus = isFlyWayFree( nextPossTilePos, currentCalculatePos, isCalculation );
								
								if( blockedStatus == WayBlockedByType.SCENE_OBJECT ){
									allAllowed = false;
								}
								
								if( blockedStatus == WayBlockedByType.RESERVED_TILE ){
									allAllowed = false;
								}
								
								if( allAllowed ){
									currentCalculatePos = nextPossTilePos;
								}
								
							    if( whileGuard > 20 ){
									Debug.LogWarning("Actor: calculateNextMovePosOrJump(): to many calculation steps needed, while loop was stopped.");
								    break;
							    }
							}

							return true;
						}else{

							if( flyFurther ){
								flyWasStartedPos = GM.getTileCoords( currentPosition );
							}

							mustFly = flyFurther;

							waitingForReservationCount = 0;

							if( flyAction == null && ! isCalculation ){
								flyAction = new Action();
								flyAction.actionType = Action.ActionType.FLY;

								if( ! isCalculation ){
									GM.registrateAction( flyAction );
								}
							}
						}
					}
				}
				
				// No vertical step: the fly action is closed and this step becomes a horizontal
				// one.
				if( ! moveAllowed && ! isCalculation ){
					if( flyAction != null ){
						GM.unregistrateAction( flyAction );

						flyAction = null;
					}

					mustFly = false;
				}
			}
			
			if( ! flyFurther ){
				newNextTilePos = currentPosition;
				
				if( ! isCalculation ){
					nextTilePos = newNextTilePos;
				}
				
				if( Mathf.Abs( currentPosition.x - currentMoveTarget.x ) >= GameManager.TILE_SIZE / 2f ){
					dirX = 1;
					
					if( currentPosition.x < currentMoveTarget.x ){
						dirX = 1;

						if( isCalculation ){
							dirCalculating = dirX;
						}else{
							dir = dirX;
						}
					}else{
						dirX = -1;

						if( isCalculation ){
							dirCalculating = dirX;
						}else{
							dir = dirX;
						}
					}
					
					WayBlockedByType wayStatus = isWayFree( currentMoveTarget, currentPosition, isCalculation );
					
					// Free ground or a one-tile drop are walked onto directly; the drop is handled
					// by the next grounding check.
					if( wayStatus == WayBlockedByType.NOTHING || wayStatus == WayBlockedByType.FALL_ONE){
						moveAllowed = true;
					}else if( wayStatus == WayBlockedByType.FALL_DEEP ){
						
						// A deep drop is refused only after at least one tile of the current move,
						// so a deliberate first step over a deep edge is taken.
						if( tiles >= 1 && autoStopBeforeAtDeepCliff ){
							if( isCalculation ){
							    return false;
						    }
							moveAllowed = false;
						}else{
							moveAllowed = true;
						}
					}else if( wayStatus == WayBlockedByType.FALL_ENDLESS ){
						// The actor refuses an endless drop: moveTarget becomes the current spot,
						// the refusal animation and sound play, and after the busy time moveTo
						// runs with that target and ends the move. The refused step is also saved
						// as an undo state.
						if( ! canFallToDeath ){

							if( isCalculation ){
								if( ! flyingCurent ){
								    currentCalculatePos = currentPosition;
								}
							    return false;
						    }
							
							moveTarget = currentPosition;
							moveAllowed = false;
							
							if( wontFallDownAni ){
								ani.Play( wontFallDownAni.name );

								StartCoroutine( playSoundAfter( getMultiLanguageSound( wontFallDownSoundList ), wontFallDownSoundDelay ) );

								StartCoroutine( resetActorBusy( wontFallDownAni.length / wontFallDownAni.speed, true ) );

							}else{
								StartCoroutine( resetActorBusy( 0.5f, true ) );
							}
							
							handleFlipping( dirX, isCalculation );
							
							stateChanged();
						}else{
							if( ! isCalculation ){
								moveAllowed = true;
							}
						}
					}else if( ( wayStatus == WayBlockedByType.SCENE_OBJECT || wayStatus == WayBlockedByType.RESERVED_TILE ) &&
					          canJump && ! flyingCurent && isWayFreeForJump( currentMoveTarget, currentPosition, isCalculation ) ){
						
						jump( currentMoveTarget, currentPosition, isCalculation );
						
						if( isCalculation ){
							return true;
						}else{
							// The jump moved the actor already; this flag keeps moveTo from
							// reading the false result as the end of the move.
							moveSuspendedByJump = true;
							moveAllowed = false;
						}
					}else if( wayStatus == WayBlockedByType.RESERVED_TILE ){
						
						moveAllowed = false;
						
						if( isCalculation ){
							return false;
						}
						
						if( waitForReservationFeatureOn ){
							Debug.Log("Waitin for Reservation " + gameObject );
							if( waitingForReservationCount < waitingForReservationCountMax ){
								waitingForReservationCount++;
								
								StartCoroutine( resetActorBusy( 3f, true ) );
							}
						}
					}
					
					// The next tile is one tile sideways in the step direction.
					if( moveAllowed ){
						newNextTilePos = new Vector3( currentPosition.x + GameManager.TILE_SIZE * dirX, currentPosition.y, currentPosition.z );
						
						if( ! isCalculation ){
							nextTilePos = newNextTilePos;

							handleFlipping( dirX, isCalculation );
						}
						
						if( Vector3.Distance( newNextTilePos, currentPosition ) > 0 ){
							moveAllowed = true;
							
							if( isCalculation ){
								if( ! flyFurther ){
								    currentCalculatePos = newNextTilePos;
								}
							    return true;
						    }else{
								if( ! mustFly ){
									playWalkingSound();
								}

								waitingForReservationCount = 0;
							    
							    if( walkAction == null ){
									walkAction = new Action();
									walkAction.actionType = Action.ActionType.WALK;
								
									GM.registrateAction( walkAction );
								}
							}
						}
					}
					
					if( ! moveAllowed ){
						if( isCalculation ){
						    return false;
					    }
						
						walkActionDone();
					}
				}
			}
		}else{
			Debug.Log("C3: moving allowed? " + moveAllowed + " actorBusy: " + actorBusy + " isCalculation: " + isCalculation );
		}
		
		return moveAllowed;
	}

	/// <summary>
	/// Plays one step sound per tile, in list order, wrapping back to the first clip after the
	/// last.
	/// </summary>
	private void playWalkingSound(){
		if( AM.IsInGameSoundEnabled() && walkSoundList.Length > 0 ){
			AM.playSound( walkSoundList [ currentStepSoundNr ] );
			
			currentStepSoundNr ++;

			if( currentStepSoundNr > walkSoundList.Length - 1 ){
				currentStepSoundNr = 0;
			}
		}
	}

	/// <summary>
	/// Moves vertically by moveSpeed times frame time until passing nextTilePos, then snaps onto
	/// that tile, reports it, checks grounding and calls moveTo for the next step. When no further
	/// step follows, the fly idle animation starts unless it is already playing.
	/// </summary>
	private void fly(){
		Vector3 newPos = new Vector3( transform.position.x, transform.position.y + moveSpeed * flyDir * Time.deltaTime, transform.position.z );

		bool finishedMove = false;

		if( flyDir == 1 ){
			if( newPos.y > nextTilePos.y ){
				newPos = nextTilePos;
				finishedMove = true;
			}
		}else{
			if( newPos.y < nextTilePos.y ){
				newPos = nextTilePos;
				finishedMove = true;
			}
		}

		if( finishedMove ){
			transform.position = new Vector3( transform.position.x, nextTilePos.y, nextTilePos.z );
			
			moving = false;
			
			onTile = true;
			
			clearReservations( false );

			checkIfGrounded( transform.position, false );

			newOnTilePosition();

			bool movesOn = moveTo( moveTarget, false );

			if( ! movesOn && flyIdleAni && ! ani.IsPlaying( flyIdleAni.name ) ){
				ani.Play( flyIdleAni.name );
			}
		}else{
			transform.position = newPos;

			if( flyUpDownAni && ! ani.IsPlaying( flyUpDownAni.name ) ){
				ani.Play( flyUpDownAni.name );
			}

			if( flySoundList.Length > 0 && AM.IsInGameSoundEnabled() && ! audio.isPlaying ){
				audio.clip = flySoundList [ Random.Range( 0, flySoundList.Length ) ];
				audio.Play();
			}
		}
	}

	public bool isOnTile(){
		return onTile;
	}

	/// <summary>
	/// Reports true for a disappeared actor regardless of other flags; otherwise every movement,
	/// teleport and subclass check must be idle.
	/// </summary>
	public bool IsStill(){
		if( disappeaered ){
			return true;
		}
		
		if( ! lastMoveKombiDone ){
			return false;
		}
		
		if( ! isOnTile() ){
			return false;
		}
		
		if( moving ){
			return false;
		}
		
		if( flying ){
			return false;
		}
		
		if( falling ){
			return false;
		}

		if( isTeleporting ){
			return false;
		}

		if( ! IsStill_Extended() ){
			return false;
		}
		
		return true;
	}

	public virtual bool IsStill_Extended(){
		return true;		
	}

	/// <summary>
	/// If a move is still marked unfinished and no tile was reached for over 2 seconds, its end is
	/// reported here so IsStill and the listeners are not left waiting.
	/// </summary>
	private void CheckForMoveNeverFinished(){
		if( ! lastMoveKombiDone ){
			if( Time.time > lastTileMoveDoneTime + 2f ){
				movementFinished();
			}
		}
	}

	/// <summary>
	/// Horizontal counterpart of fly: it advances along x, snaps onto nextTilePos when passing it,
	/// then reports the tile, checks grounding and calls moveTo for the next step.
	/// </summary>
	private void walk(){
		Vector3 newPos = new Vector3( transform.position.x + moveSpeed * dir * Time.deltaTime, transform.position.y, transform.position.z );
		
		bool finishedMove = false;
		
		if( dir == 1 ){
			if( newPos.x > nextTilePos.x ){
				newPos = nextTilePos;
				finishedMove = true;
			}
		}else{
			if( newPos.x < nextTilePos.x ){
				newPos = nextTilePos;
				finishedMove = true;
			}
		}
		
		if( finishedMove ){
			transform.position = new Vector3( nextTilePos.x, transform.position.y, nextTilePos.z );
			
			moving = false;
			
			onTile = true;
			
			clearReservations( false );
			
			newOnTilePosition();
			
			checkIfGrounded( transform.position, false );
			
			moveTo( moveTarget, false );
		}else{
			transform.position = newPos;

			if( walkAni && ! ani.IsPlaying( walkAni.name ) ){
				ani.Play( walkAni.name );
			}
		}
	}
	
	/// <summary>
	/// Keeps the actor busy for waitTime seconds; with moveOnAfterward true it then continues
	/// toward moveTarget, which ends the move if that target is the current tile.
	/// </summary>
	private IEnumerator resetActorBusy( float waitTime, bool moveOnAfterward ){
		actorBusy = true;
		yield return new WaitForSeconds( waitTime );
		actorBusy = false;
		
		if( moveOnAfterward ){
			moveTo( moveTarget, false );
		}
	}
	
	/// <summary>
	/// Returns SCENE_OBJECT for a solid SceneObject within one tile above or below, depending on
	/// whether the target is higher or lower; otherwise tries to reserve the next tile and returns
	/// RESERVED_TILE if that fails.
	/// </summary>
	private WayBlockedByType isFlyWayFree( Vector3 currentMoveTarget, Vector3 currentPosition, bool isCalculating ){
		WayBlockedByType wayStatus = WayBlockedByType.NOTHING;
		
		Vector3 dir = Vector3.up;
		
		if( currentPosition.y > currentMoveTarget.y ){
			dir = Vector3.down;
		}
		
		// Predictions only see static solids; real checks also see moving solids.
		int layerMask = 1 << GameManager.LAYER_SOLID;
		
		if( ! isCalculating ){
			layerMask = ( 1 << GameManager.LAYER_SOLID ) | ( 1 << GameManager.LAYER_SOLID_MOVING );
		}
		
		if( Physics.Raycast( currentPosition, dir, out hitFront, Mathf.Infinity, layerMask ) ){
			float hitDistance = hitFront.distance;
			
			SceneObject so = hitFront.collider.gameObject.GetComponent<SceneObject>();
			
			if( so != null && so.isSolid && hitDistance <= GameManager.TILE_SIZE ){
				wayStatus = WayBlockedByType.SCENE_OBJECT;
			}
		}
		
		Vector3 newNextTilePos = currentPosition + dir * GameManager.TILE_SIZE;
		if( wayStatus != WayBlockedByType.SCENE_OBJECT ){
			if( ! reserveTile( newNextTilePos, isCalculating ) ){
				wayStatus = WayBlockedByType.RESERVED_TILE;
			}
		}
		
		return wayStatus;
	}

	/// <summary>
	/// Both helpers run in calculation mode, so they change no reservation and only report whether
	/// a solid or a reserved tile is in the way.
	/// </summary>
	public bool isNothingOnWay( Vector3 currentMoveTarget, Vector3 currentPosition ){
		WayBlockedByType w = isWayFree( currentMoveTarget, currentPosition, true );

		if( w == WayBlockedByType.RESERVED_TILE ){
			return false;
		}

		if( w == WayBlockedByType.SCENE_OBJECT ){
			return false;
		}

		return true;
	}

	public bool isNothingAbove( Vector3 currentMoveTarget, Vector3 currentPosition ){
		WayBlockedByType w = isFlyWayFree( currentMoveTarget, currentPosition, true );
		
		if( w == WayBlockedByType.RESERVED_TILE ){
			return false;
		}
		
		if( w == WayBlockedByType.SCENE_OBJECT ){
			return false;
		}
		
		return true;
	}

	/// <summary>
	/// First casts sideways for a solid within one tile, ignoring the actor's own collider. If
	/// nothing blocks, it casts down from the next tile: under one tile of space is NOTHING, one to
	/// two tiles is FALL_ONE, two tiles or more is FALL_DEEP unless the hit object has a Blowing
	/// component, and no hit or a hit without a SceneObject is FALL_ENDLESS. A non-solid result
	/// then still needs the next tile reserved.
	/// </summary>
	private WayBlockedByType isWayFree( Vector3 currentMoveTarget, Vector3 currentPosition, bool isCalculating ){
		WayBlockedByType wayStatus = WayBlockedByType.NOTHING;
		
		bool wayIsBlocked = false;
		
		Vector3 dir = Vector3.right;
		
		if( currentPosition.x > currentMoveTarget.x ){
			dir = Vector3.left;
		}
		
		int layerMask = 1 << GameManager.LAYER_SOLID;
		
		if( ! isCalculating ){
			layerMask = ( 1 << GameManager.LAYER_SOLID ) | ( 1 << GameManager.LAYER_SOLID_MOVING );
		}

		// check if there is a solid in front - then not allowed..
		//
		if( Physics.Raycast( currentPosition, dir, out hitFront, Mathf.Infinity, layerMask ) ){
			float hitDistance = hitFront.distance;
			
			SceneObject so = hitFront.collider.gameObject.GetComponent<SceneObject>();
			
			if( so != null && so.isSolid && hitDistance <= GameManager.TILE_SIZE && so.gameObject != gameObject ){
				wayStatus = WayBlockedByType.SCENE_OBJECT;

				wayIsBlocked = true;
			}
		}
		
		bool needFall = false;
		
		Vector3 newNextTilePos = currentPosition + dir * GameManager.TILE_SIZE;

		// check if actor is hanging at edge
		//
		if( ! wayIsBlocked ){
			if( Physics.Raycast( newNextTilePos, Vector3.down, out hitNextBelow, Mathf.Infinity, layerMask ) ){
				float hitDistance = hitNextBelow.distance;

				SceneObject so = hitNextBelow.collider.gameObject.GetComponent<SceneObject>();
				Blowing blowCom = hitNextBelow.collider.gameObject.GetComponent<Blowing>();
				
				if( so == null ){
					needFall = true;
				}else if( hitDistance >= GameManager.TILE_SIZE * 2 ){
					if( blowCom == null ){
						wayStatus = WayBlockedByType.FALL_DEEP;
					}else{
						wayStatus = WayBlockedByType.NOTHING;
					}
				}else if( hitDistance >= GameManager.TILE_SIZE ){
					wayStatus = WayBlockedByType.FALL_ONE;
				}
			}else{
				needFall = true;
			}

			if( needFall ){
				wayStatus = WayBlockedByType.FALL_ENDLESS;
			}
		}
		
		if( wayStatus != WayBlockedByType.SCENE_OBJECT ){ // if reserved !
			if( ! reserveTile( newNextTilePos, isCalculating ) ){
				wayStatus = WayBlockedByType.RESERVED_TILE;
			}
		}
		
		return wayStatus;
	}
	
	/// <summary>
	/// Casts down, skipping the actor's own collider by recasting from one tile lower, and reports
	/// rising air only when the first other hit has a Blowing component that is currently blowing.
	/// </summary>
	private bool isFlyingAt( Vector3 currentPos, bool isCalculating ){
		int layerMask = 1 << GameManager.LAYER_SOLID;
		
		if( ! isCalculating ){
			layerMask = ( 1 << GameManager.LAYER_SOLID ) | ( 1 << GameManager.LAYER_SOLID_MOVING );
		}

		if( Physics.Raycast( currentPos, Vector3.down, out hitNextBelow, Mathf.Infinity, layerMask ) ){
			Blowing blowCom = hitNextBelow.collider.gameObject.GetComponent<Blowing>();
			
			if( hitNextBelow.collider.gameObject == gameObject ){
				return isFlyingAt( currentPos + Vector3.down * GameManager.TILE_SIZE, isCalculating );
			}
			
			if( blowCom != null && blowCom.isBlowing() ){
				return true; // actor is in the air, his gravity is cancled
			}
		}

		return false;
	}

	/// <summary>
	/// Returns true when GM grants a reservation for the position or hands back the one already
	/// held, and false on null. Only real requests replace the held reservation, releasing the old
	/// one first; calculation requests just report the answer.
	/// </summary>
	public bool reserveTile( Vector3 reservingPos, bool isCalculation ){

		TileReservation tileReservationTmp = GM.reserveTile( reservingPos, this, isCalculation );

		if( tileReservation != tileReservationTmp ) {
			if( tileReservationTmp != null ){
				if( ! isCalculation ){
					clearReservations( isCalculation );

					tileReservation = tileReservationTmp;
				}

				return true;
			}
		}else{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Calculation calls are ignored, so predictions never drop the actor's real reservation.
	/// </summary>
	public void clearReservations( bool isCalculation ){
		if( ! isCalculation ){
			GM.unreserveTile( tileReservation );

			tileReservation = null;
		}
	}

	public TileReservation getTileReservation(){
		return tileReservation;
	}

	/// <summary>
	/// A jump needs no solid within one tile straight above and none within one tile sideways from
	/// the tile above.
	/// </summary>
	private bool isWayFreeForJump( Vector3 currentMoveTarget, Vector3 currentPosition, bool isCalculating ){
		int layerMask = 1 << GameManager.LAYER_SOLID;
		
		if( ! isCalculating ){
			layerMask = ( 1 << GameManager.LAYER_SOLID ) | ( 1 << GameManager.LAYER_SOLID_MOVING );
		}
		
		Vector3 dir = Vector3.up;
		
		if( Physics.Raycast( currentPosition, dir, out hitFront, Mathf.Infinity, layerMask ) ){
			float hitDistance = hitFront.distance;
			
			SceneObject so = hitFront.collider.gameObject.GetComponent<SceneObject>();
			
			if( so != null && so.isSolid && hitDistance <= GameManager.TILE_SIZE ){
				return false;
			}
		}

		dir = Vector3.right;

		if( currentPosition.x > currentMoveTarget.x ){
			dir = Vector3.left;
		}

		Vector3 posAbove = new Vector3( currentPosition.x, currentPosition.y + GameManager.TILE_SIZE, currentPosition.z );

		if( Physics.Raycast( posAbove, dir, out hitFront, Mathf.Infinity, layerMask ) ){
			float hitDistance = hitFront.distance;
			
			SceneObject so = hitFront.collider.gameObject.GetComponent<SceneObject>();
			
			if( so != null && so.isSolid && hitDistance <= GameManager.TILE_SIZE ){
				return false;
			}
		}

		return true;
	}

	/// <summary>
	/// The jump target is one tile up and one tile toward the target. Predictions only move
	/// currentCalculatePos there; a real jump places the actor at once, may end the move, then
	/// stays busy for the jump animation before continuing.
	/// </summary>
	private void jump( Vector3 currentMoveTarget, Vector3 currentPosition, bool isCalculation ){
		int targetDir = 1;
		if( currentPosition.x > currentMoveTarget.x ){
			targetDir = -1;
		}

		jumpTarget = new Vector3( currentPosition.x + GameManager.TILE_SIZE * targetDir, currentPosition.y + GameManager.TILE_SIZE, currentPosition.z );

		int actorDir = direction == ActorDirection.LEFT ? -1 : 1;


		if( actorDir != targetDir ){
			handleFlipping( targetDir, isCalculation );
		}
		
		if( isCalculation ){
		    currentCalculatePos = jumpTarget;
		    return;
	    }

		switchToPosition( jumpTarget, isCalculation );
		
		jumpingFinished( jumpTarget, isCalculation );
		
		if( walkSoundList != null && walkSoundList.Length > 0 ){
			playSound( walkSoundList [ 0 ] );
		}
		
		if( jumpAni ){
			ani.Play( jumpAni.name );
			
			StartCoroutine( resetActorBusy( jumpAni.length / jumpAni.speed, true ) );
		}else{
			StartCoroutine( resetActorBusy( 0.5f, true ) );
		}
	}

	public void switchToPosition( Vector3 newPos, bool isCalculation ){
		transform.position = newPos;
		
		clearReservations( isCalculation );
		
		newOnTilePosition();
		
		newBeforeMovePos( newPos );
	}

	/// <summary>
	/// Frames in which nothing is moved, including busy frames, count as idle: the first idle frame
	/// schedules the bored time and later ones test it.
	/// </summary>
	private void Update(){
		bool doingSth = false;

		if( ! actorBusy ){
			if( moving && ! falling ){
				if( mustFly ){
					fly();
				}else{
					walk();
				}

				doingSth = true;
			}

			if( useGravity && falling ){
				fall();

				doingSth = true;
			}
		}

		if( ! doingSth ){
			if( waitForBored ){
				checkIfBored();
			}else{
				waitForBored = true;

				nextBoredTime = Time.time + untilBoredTime + Random.Range( 0, untilBoredTimeRandomAdd );
			}
		}
	}

	/// <summary>
	/// Once the bored time has passed, the idle animation is played subject to the animation check,
	/// and the timer is rearmed on the next idle frame.
	/// </summary>
	private void checkIfBored(){
		if( ! disappeaered ){
			if( Time.time > nextBoredTime ){

				if( ! ani.IsPlaying( string.Empty ) ){
					playIdleAni();
				}

				waitForBored = false;
			}
		}
	}

	public virtual void playIdleAni(){
		log( "playIdleAni ");

		if( idleActionList.Length > 0 ){
			int randomIdleAni = Random.Range( 0, idleActionList.Length );

			ani.Play( idleActionList[ randomIdleAni ].idleAni.name );

			if( idleActionList[ randomIdleAni ].idleSound ){
				playSound( idleActionList[ randomIdleAni ].idleSound );
			}

		}
	}

	public bool isActorFalling(){
		if( falling || fallingEndless ){
			return true;
		}
		
		return false;
	}

	/// <summary>
	/// A normal fall descends by GameManager.GRAVITY per second. Arrival is tested on the position
	/// before this frame's step, and once it is at or below fallTarget the actor is set exactly
	/// onto fallTarget. An endless fall ignores fallTarget, stops being solid and ends below y
	/// -200.
	/// </summary>
	private void fall(){

		if( ! fallingEndless ){
			Vector3 newPos = new Vector3( transform.position.x, transform.position.y - GameManager.GRAVITY * Time.deltaTime, transform.position.z );

			bool finishedFalling = false;

			// clamp height to target
			//
			if( transform.position.y <= fallTarget.y ){
				finishedFalling = true;
				newPos = fallTarget;
			}

			if( fallAni != null ){
				if( ! ani.IsPlaying( fallAni.name ) ){
				    ani.Play( fallAni.name );
				}
			}

			transform.position = newPos;

			if( finishedFalling ){
				falling = false;
				onTile = true;

				clearReservations( false );

				fallingFinished();

				// A fall during a move resumes the move after the landing animation; otherwise the
				// move is closed right away.
				bool moveOnAfterWardsTrigger = wasMoving;

				if( ! moveOnAfterWardsTrigger ){
					movementFinished();
				}

				// is there a landing animation
				//
				if( landAni ){
					ani.Play( landAni.name );
					
					StartCoroutine( resetActorBusy( landAni.length / landAni.speed, moveOnAfterWardsTrigger ) );
				}else{
					StartCoroutine( resetActorBusy( 0f, moveOnAfterWardsTrigger ) );
				}
			}
		}else{

			if( fallToDeathAction == null ){
				fallToDeathAction = new Action();
				fallToDeathAction.actionType = Action.ActionType.FALL_TO_DEATH;
				GM.registrateAction( fallToDeathAction );
			}

			transform.position = new Vector3( transform.position.x, transform.position.y - fallToDeathSpeed * Time.deltaTime, transform.position.z );
			
			setIsSolid( false );

			if( fallToDeathAni != null ){
				if( ! ani.IsPlaying( fallToDeathAni.name ) ){
					ani.Play( fallToDeathAni.name );
				}
			}

			if( transform.position.y < -200f ){
				finishFallingEndless( true );
			}
		}
	}

	/// <summary>
	/// Hides the actor and saves that as an undo state when asked, then calls the hasFallenEndless
	/// hook.
	/// </summary>
	private void finishFallingEndless( bool saveState ){
		log( "finishFallingEndless" );

		falling = false;

		fallingEndless = false;

		walkActionDone();

		disapearNow( true, saveState );

		GM.unregistrateAction( fallToDeathAction );

		fallToDeathAction = null;

		hasFallenEndless();
	}

	public virtual void hasFallenEndless(){

	}

	/// <summary>
	/// Restarts itself every 0.2 seconds; the check is skipped while disappeared or while time is
	/// frozen.
	/// </summary>
	private IEnumerator checkIfGroundedCoroutine(){
		if( ! disappeaered && ! GM.isTimeFreeze ){
			checkIfGrounded( transform.position, false );
		}
		
		yield return new WaitForSeconds(0.2f);

		StartCoroutine( checkIfGroundedCoroutine() );
	}
	
	/// <summary>
	/// Casts down from currentPosition to set flying and grounded, to press red buttons, and to
	/// start a fall to the lowest reservable tile. In calculation mode grounded is restored
	/// afterward and the fall only moves currentCalculatePos. A tile below that another actor has
	/// reserved counts as ground. onBeginFalling is called whenever grounded changes, and
	/// calculation mode restores it before that comparison.
	/// </summary>
	private void checkIfGrounded( Vector3 currentPosition, bool isCalculation ){

		if( ! disappeaered ){
			bool groundedOld = grounded;

			bool groundedTmp = grounded;

			bool flyingCurent = isCalculation ? flyingCalculating : flying;
			
			SceneObject solidBelowSceneObject = null;
			SceneObject calculationTileReserverBelow = null;
			
			if( onTile || isCalculation ){
				if( ! falling ){
					grounded = false;
					
					int layerMask = 1 << GameManager.LAYER_SOLID;
					
					if( ! isCalculation ){
						layerMask = ( 1 << GameManager.LAYER_SOLID ) | ( 1 << GameManager.LAYER_SOLID_MOVING );
					}
					
					bool needFalling = false;

					bool isFlyingAtTmp = false;

					isFlyingAtTmp = isFlyingAt( currentPosition, isCalculation );

					float distanceBelow = 0f;

					if( Physics.Raycast( currentPosition, Vector3.down, out hitBelow, Mathf.Infinity, layerMask ) ){
						
						distanceBelow = hitBelow.distance;
						
						SceneObject so = hitBelow.collider.gameObject.GetComponent<SceneObject>();

						if( isFlyingAtTmp && canFly ){
							flyingCurent = true;

							if( ! isCalculation ){
								if( ! ani.IsPlaying( string.Empty ) && flyIdleAni ){
									ani.Play( flyIdleAni.name );
								}
							}
						}else{
							flyingCurent = false;

							if( ! isCalculation ){
								if( ani.IsPlaying( string.Empty ) && flyIdleAni && ani.IsPlaying( flyIdleAni.name ) ){
									ani.Stop();

									if( defaultImageAni ){
									    ani.Play( defaultImageAni.name );
									}
								}
							}
						}

						if( so != null ){
							needFalling = true;
							
							if( distanceBelow <= GameManager.TILE_SIZE ){ // TILE_SIZE ok
								grounded = true;
						
								// Standing on a red button ends the move there, for real moves and
								// for predictions alike.
								if( canFinishLevel && checkForRedButton( hitBelow.collider.gameObject, isCalculation ) ){ // if ondown red button
									if( ! isCalculation ){
										moveTarget = currentPosition;
									}else{
										calculateMoveTarget = currentPosition;
									}
								}

								if( ! isCalculation ){
									if( so.GetComponent( typeof( Actor ) ) ){
										solidBelowSceneObject = so;
									}
								}
							}
						}
					}

					if( isCalculation ){
						flyingCalculating = flyingCurent;
					}else{

						if( flying && ! flyingCurent ){
							flyWasStoppedPos = GM.getTileCoords( currentPosition );

							if( flyWasStoppedPos.x == flyWasStartedPos.x && distanceBelow > GameManager.TILE_SIZE ){
								flyingWasStopped = true;
							}
						}

						flying = flyingCurent;
					}
					
					if( ! grounded ){
						if( ! flyingCurent ){
						
							// The tile below is empty but reserved by another actor, so it is
							// treated as ground and that reserver is remembered as the actor
							// below.
							TileReservation calculationTileReservation = GM.reserveTile( currentPosition + Vector3.down * GameManager.TILE_SIZE, this, true );
							if( calculationTileReservation == null ){
								grounded = true;

								flyingWasStopped = false;
							
								calculationTileReserverBelow = GM.getReservationInformationFor( currentPosition + Vector3.down * GameManager.TILE_SIZE ).reserver;
							}
						}
					}
					
					if( ! isCalculation ){
						if( mustCheckForWalkingOnAnotherActor ){
							
							if( ! flyingCurent ){ // can newer stand on another actor when flying
								
								if( solidBelowSceneObject != null || calculationTileReserverBelow != null ){
									
									if( LastActorBelow != null && ( ( solidBelowSceneObject == LastActorBelow && solidBelowSceneObject != this ) || 
									    ( calculationTileReserverBelow == LastActorBelow && calculationTileReserverBelow != this ) ) ){
										moveOnSameActorCount++;
										
										if( moveOnSameActorCount > 1 ){
											
											if( moveOnSameActorForbidden ){
												log( "detected moving on another actor, stopping this actor " + gameObject );
												
												moveTarget = currentPosition;
											}
											
											moveOnSameActorCount = 0;
										}
									}
								}else{
									moveOnSameActorCount = 0;
								}
							}
							
							mustCheckForWalkingOnAnotherActor = false;
						}
						
						LastActorBelow = solidBelowSceneObject != null ? solidBelowSceneObject : calculationTileReserverBelow;
					}
					
					if( ! grounded && ! flyingCurent && useGravity ){
						
						bool calculateTilesToFallEndless = false;
						
						int fallDir = 1;
						
						if( GameManager.GRAVITY < 0 ){
							fallDir = -1;
						}
						
						// Without ground below the fall is endless and 50 tiles are tried. With
						// ground the count is the distance to the hit point in whole tiles; if
						// TILE_SIZE were 100, a centre at y 450 above ground whose top is at y 100
						// gives floor(3.5) = 3 tiles, landing at y 150.
						int tilesToFall = 50;
						
						if( needFalling ){
							tilesToFall = Mathf.FloorToInt( Mathf.Abs( currentPosition.y - hitBelow.point.y ) / GameManager.TILE_SIZE ); // TILE_SIZE ok
						}else{
							calculateTilesToFallEndless = true;
						}
						
						bool fallposFound = true;
						
						bool reservationOK = false;
						
						// Tries the farthest landing first and moves up one tile at a time until a
						// tile can be reserved.
						for( int i = tilesToFall; i >= 0; i-- ){
							tilesToFall = i;
							fallTarget = calculateFallTarget( tilesToFall, fallDir, currentPosition );
							
							reservationOK = reserveTile( fallTarget, isCalculation );
							if( reservationOK ){
								break;
							}
							
							if( tilesToFall <= 0 ){
								fallposFound = false;
							}
						}
						
						if( fallposFound ){
							if( isCalculation ){
						    	currentCalculatePos = fallTarget;
						    }else{

								if( startledBeforeFallAni == null ){ // no frightend before fall ani, fall immediatly
							    	initFallingParams( calculateTilesToFallEndless );
								}else{ // Starting frightend ani if actor is moving and needFalling == false

								    if( ! ani.IsPlaying( startledBeforeFallAni.name ) ){

										// Flying ended in the same column with air below, so only
										// the startled animation is played now; flyingWasStopped
										// is cleared, so the fall begins on a later check once
										// that animation is no longer playing.
										if( flyingWasStopped ){ // lost Flying ability not by level geometry - play frightened ani - else start fall
											
											log( "Actor must play frightened ani before falling" );

											ani.Play( startledBeforeFallAni.name );
											
											flyingWasStopped = false;
										}else{
											initFallingParams( calculateTilesToFallEndless );
										}
								    }
								}
						    }
						}
					}
					
					if( isCalculation ){
						grounded = groundedTmp;
					}
					
					if( groundedOld != grounded ){
						onBeginFalling();
					}
				}
			}
			
			if( isCalculation ){
				grounded = groundedTmp;
			}
		}
	}

	private void initFallingParams( bool fallingEndlessTmp ){
		falling = true;

		fallingEndless = fallingEndlessTmp;
		
		onTile = false;
	}

	/// <summary>
	/// In calculation mode a red button is only reported, not pressed.
	/// </summary>
	private bool checkForRedButton( GameObject hitObject, bool isCalculation ){
		
		bool isRedButton = false;
		
		if( hitObject != null ){
			RedButton redButton = hitObject.GetComponent<RedButton>();
			if( redButton != null ){
				isRedButton = true;
				
				if( ! isCalculation ){
					redButton.onRedButtonPressed( this );
				}
			}
		}
		
		return isRedButton;
	}
	
	public virtual void onBeginFalling(){
		
	}

	private Vector3 calculateFallTarget( int tilesToFall, int fallDir, Vector3 currentPosition ){
		return new Vector3( currentPosition.x, currentPosition.y - ( tilesToFall * GameManager.TILE_SIZE * fallDir ), currentPosition.z );
	}

	/// <summary>
	/// Flips only when the wanted direction differs from the current one, and never for a
	/// prediction.
	/// </summary>
	public void handleFlipping( int newDir, bool isCalculation ){
		if( ! isCalculation ){
			int oldDir = direction == ActorDirection.LEFT ? -1 : 1;
			
			if( oldDir != newDir ){
				flipActorDirection( isCalculation );
			}
		}
	}

	private void flipActorDirection( bool isCalculation ){
		if( ! isCalculation ){
			FlipHorzontal();
			
			direction = direction == ActorDirection.LEFT ? ActorDirection.RIGHT : ActorDirection.LEFT;
		}
	}

	/// <summary>
	/// An ordered move resets the counter; each continued step adds one.
	/// </summary>
	private void countMoves( bool ordered, bool isCalculation ){
		if( ordered ){
			if( isCalculation ){
				tilesMovedCalculated = 0;
			}else{
				tilesMoved = 0;
			}
		}else{
			if( isCalculation ){
				tilesMovedCalculated++;
			}else{
				tilesMoved++;
			}
		}		
	}

	public virtual void teleportingStarted(){
		isTeleporting = true;

		if( teleportAni ){
			ani.Play( teleportAni.name );
		}

		if( teleportAction == null ){
			teleportAction = new Action();
			teleportAction.actionType = Action.ActionType.TELEPORT;
			
			GM.registrateAction( teleportAction );
		}
	}

	/// <summary>
	/// Teleporting ends by reporting the new tile, which also reserves it and checks grounding,
	/// then makes it the start of the next move.
	/// </summary>
	public virtual void teleportingFinished(){
		if( defaultImageAni ){
			ani.Stop();
			ani.Play( defaultImageAni.name );
		}

		newOnTilePosition();

		isTeleporting = false;

		newBeforeMovePos( transform.position );

		GM.unregistrateAction( teleportAction );
		teleportAction = null;
	}

	public void newBeforeMovePos( Vector3 newbeforeMovePos ){
		beforeMovePos = newbeforeMovePos;
	}

	public void registerAsUndoListener(){
		GM.registrateUndoListener( this );
	}

	public void OnGameStateChanged( GameManager.GameState gameState ){

	}
	
	/// <summary>
	/// CLEAN_UP removes the actor; RESTART closes any move and flips it again at random.
	/// </summary>
	public void OnLevelStateChanged( GameManager.LevelState levelState ){
		if( levelState == GameManager.LevelState.CLEAN_UP ){
			kill ();
		}

		if( levelState == GameManager.LevelState.RESTART ){
			movingFinished( false );

			randomFlipAtLevelstart();
		}
	}

	public bool registrateAsMovementListener( IActorMovementListener listener ){
		if( ! movementListenerList.Contains( listener ) ){
			movementListenerList.Add( listener );
			
			return true;
		}
		
		return false;
	}
	
	/// <summary>
	/// Returns right after Remove, so the enumeration does not continue over the changed list.
	/// </summary>
	public bool unregistrateAsMovementListener( IActorMovementListener listenerToUnregistrate ){
		foreach( IActorMovementListener listener in movementListenerList ){
			if( listener == listenerToUnregistrate ){
				movementListenerList.Remove( listenerToUnregistrate );
				
				return true;
			}
		}
		
		return false;
	}

	/// <summary>
	/// Order matters: listeners hear of the tile first, then lastOnTilePos and the reservation are
	/// updated before grounding is checked, so a fall is planned from the new tile.
	/// </summary>
	public void newOnTilePosition(){

		lastTileMoveDoneTime = Time.time;

		informMovementListenerAboutTileMoveFinished();

		lastOnTilePos = transform.position;
		
		updateTileReservation( lastOnTilePos );
		checkIfGrounded( lastOnTilePos, false );
	}
	
	public void updateTileReservation( Vector3 newPos ){
		if( ! reserveTile( newPos, false ) ){
			Debug.LogWarning("Actor: updateTileReservation(): reservation for actor position was NOT granted. Make sure the level xml is consistent - multiple actors in the same tile are forebidden.");
		}
	}

	public void stateChanged(){
		log("stateChanged " + gameObject + " currentTileCoords: " + GM.getTileCoords( transform.position ) );

		GM.addState( this );
	}

	/// <summary>
	/// Appends a snapshot of the current move start, direction and visibility to stateList.
	/// </summary>
	public void addState( int newStateNr ){
		log("actor: add state " + newStateNr );

		State newState = generateNewState();
		
		stateList.Add( newState );
	}

	public virtual State generateNewState(){
		State newState = new State();

		// After movingFinished this is the resting position, because movementFinished set it
		// before the state was saved.
		newState.lastOnTilePos = beforeMovePos;
		
		log("generateNewState lastOnTilePos = " + GM.getTileCoords( newState.lastOnTilePos ) );

		newState.direction = beforeMoveDirection;
		newState.disappeared = disappeaered;

		return newState;
	}

	private void DefaultUndoCleanup(){
		clearReservations( false );

		falling = false;

		actorBusy = false;
	}

	/// <summary>
	/// Keeps the state stepCount entries before the newest one. With 5 states, undo 1 resets to
	/// index 3 and deletes index 4; undo 5 gives index -1, which only logs. Every path ends with
	/// undoFinished, so GM hears back once per call.
	/// </summary>
	public void undo( int stepCount ){
		log("undo");

		if( stepCount > 0 ){ // 0 means no undo

			if( stepCount > stateList.Count ){ // set to maximum
				stepCount = stateList.Count;
			}

			if( stateList.Count == 0 && stepCount >= 0 ){ // we are making undo without states ..
				Debug.LogWarning("undo: no save states for undo " + stepCount + " steps");

				undoFinished();

				return;
			}

			int resetStateNr = stateList.Count - 1 - stepCount; // one back from current state + arrayCount correction

			State resetState = null;
			if( resetStateNr >= 0 ){
				resetState = stateList[ resetStateNr ];
			}else{
				Debug.LogWarning("undo: no save states for undo " + stepCount + " steps,  resetStateNr: " + resetStateNr + "  object: " + gameObject.name );
				undoFinished();
				return;
			}
			
			DefaultUndoCleanup();

			// remove all states beyond ( after ) the reset state
			//
			for( int i = stateList.Count - 1; i > resetStateNr; i-- ){
				stateList.RemoveAt( i );
			}	
			
			resetToState( resetState );
		}else{
			Debug.LogWarning("Methode undoFinished was called, but stepCount to undo was '0'. Nothing was done.");
		}

		undoFinished();
	}

	/// <summary>
	/// Clears motion, restores visibility without the on-tile condition so it works mid-move,
	/// places the actor on the saved tile, reserves that tile, shows the default image and restores
	/// the facing direction.
	/// </summary>
	public virtual void resetToState( State resetState ){
		log("resetToState");

		moving = false;
		falling = false;

		log("dissaperaed reset to " + resetState.disappeared );

		disappear( resetState.disappeared, 0f, false, false );

		transform.position = resetState.lastOnTilePos;
		moveTarget = transform.position;
		
		lastOnTilePos = transform.position;
		beforeMovePos = transform.position;

		bool tileReservationOK = reserveTile( lastOnTilePos, false );

		if( ! tileReservationOK ){
			Debug.LogWarning("Actor: Could not reserve reset tile " + lastOnTilePos + "  obj: " + gameObject.name );
		}

		onTile = true;

		if( defaultImageAni && ani != null){
			ani.Stop();
			ani.Play( defaultImageAni.name );
		}
		
		if( direction != resetState.direction ){
			handleFlipping( resetState.direction == ActorDirection.LEFT ? -1 : 1, false );
		}

		clearAllActions();
	}

	public Vector3 getLastOnTilePos(){
		return lastOnTilePos;
	}

	private void clearAllActions(){
	}

	public void undoFinished(){
		resetFinsihed();
	}
	
	public virtual void resetFinsihed(){
		GM.undoFinished( this );
	}

	private IEnumerator playSoundAfter( AudioClip clip, float waitTime ){
		yield return new WaitForSeconds( waitTime );

		playSound( clip );
	}
	
	public void playSound( AudioClip clip ){
		AM.playSound( clip, true );
	}

	public void unregisterAsUndoListener(){
		GM.unRegistrateUndoListener( this );
	}

	private bool killed = false;
	/// <summary>
	/// The killed flag makes repeated calls do nothing, so the actor unregisters and is destroyed
	/// only once.
	/// </summary>
	public void kill(){
		if( ! killed ){
			killed = true;

			unregisterAsUndoListener();
			
			GM.UnregisterGameStateListener( this );

			if( flyAction != null ){
				GM.unregistrateAction( flyAction );
			}
			
			if( walkAction != null ){
				GM.unregistrateAction( walkAction );
			}
			
			if( teleportAction != null ){
				GM.unregistrateAction( teleportAction );
			}

			if( markerHolder ){
				Destroy( markerHolder );
			}

			Destroy( gameObject );
		}
	}

	public bool isKilled(){
		return killed;
	}

	[System.Serializable]
	public class TalkSoundMultiLanguage{
		public LanguageManager.Language language;

		public AudioClip[] soundClipList;
	}
}
