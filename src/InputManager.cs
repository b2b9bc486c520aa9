using UnityEngine;
using System.Collections;
using System.Collections.Generic;

/// <summary>
/// handles all input events from the user
/// </summary>
public class InputManager : MonoBehaviour, GameStateListener
{	
	private GameManager 		GM;
	private CameraManager		CM;
	private GUILayer			guiLayer;
	
	public enum ClickEvent {NONE, DOWN, UP};
	
	// thresholds
	public static float TOUCH_MOVE_THRESHOLD = 0.3f;
	public static float MULTITOUCH_PINCH_THRESHOLD = 20f;
	public static float TOUCH_SINGLE_CLICK_THRESHOLD = 10f;
	public static float SWIPE_VELOCITY_THRESHOLD = 4000f;
	public static float SWIPE_DISTANCE_THRESHOLD = 15f;
	public static float SWIPE_DELAY_SECONDS = 0.3f;
	
	// output
	private GameObject	touchedObject;
	
	private Vector3		touchPosStart;
	private Vector3		touchPosOld;
	private float		touchPosDelta;
	private float		touchVelocity;
	
	private bool		isTouchSingleClick;
	private bool		isTouchSwipe;
	private bool		isTouchSwipePossible;
	private bool		isMultiTouch;
	private bool		isGUIFocused = false;

	private Vector3		currentTouch;
	private Vector3		currentSecondTouch;
	private Vector3		firstSecondTouch;

	private RaycastHit	raycasthit;
	private int layerMask = 1;
	
	private bool		isDebugMode;
	private bool		logInput;
	private bool		isInputEnabled = true;
	 
	//list of input listeners and updateListenrs; more can be registrated
	private List<InputListener>		inputListenerList	= new List<InputListener>();
	private List<IUpdateListener>	updateListenerList	= new List<IUpdateListener>();
	
	private Vector3 	currentHitPoint = Vector3.zero;
	private bool 		isFirstMultiTouchMove = true;
	
	private string 		logMessage = "none";
	
	/// <summary>
	/// <c>Start()</c> is Called by unity once after Awake when object is created and before any frame update.
	/// </summary>
	void Start () 
	{	
		GM = FindObjectOfType(typeof(GameManager)) as GameManager;
		GM.RegisterGameStateListener(this);
		
		CM = FindObjectOfType(typeof(CameraManager)) as CameraManager;
		guiLayer	= CM.GetActiveCamera().GetComponent<GUILayer>();
	}

	/// <summary>
	/// <c>Update()</c> is Called by unity once per frame.
	/// </summary>
	void Update () 
	{
		handleUserInput();
		
		onUpdate();
	}

	
	public string getLogMessage()
	{
		return logMessage;
	}

	
	////////////////////////////////////////////////////////////////////////////////////
	
	/// <summary>
	/// Handles all user input events.
	/// </summary>
	void handleUserInput()
	{
		if (!isInputEnabled) 
		{
			return;
		}

		if(Input.GetKeyDown (KeyCode.Escape))
		{
			onBackPressed();			
		}
				
		// touch control
		if(Input.touchCount > 0 || isDebugMode) 
		{
			// Touch 0 drives begin, end and move; touch 1 is only read during a move to detect a
			// pinch.
			isMultiTouch = Input.touchCount > 1 ? true : false;
			
			//--- touch begin ----------------------------
			if(isDebugMode ? Input.GetButtonDown("Fire1") : Input.GetTouch(0).phase == TouchPhase.Began) 
			{
				if(logInput)
				{
					logMessage = "Touch down";
					Debug.Log("Touch down");
				}
				
				//setting start vars
				isTouchSingleClick = false; // default false, set to true, if delta > threshold
				isGUIFocused = false;		// default false
				
				currentTouch = isDebugMode ? Input.mousePosition : (Vector3) Input.GetTouch(0).position;
				touchPosStart = currentTouch;
			
				//... this is a GUI control
				if(guiLayer.HitTest(touchPosStart) != null)
				{
					isGUIFocused = true;
					handleGUIButtonEvent(guiLayer.HitTest(touchPosStart), ClickEvent.DOWN);
					
					if(logInput)
					{
						logMessage = "GUI down";
						Debug.Log("GUI down");
					}
				}
				//... no GUI control
				else
				{
					touchedObject		= getObjectByRaycastAgainstCameraAtPos(touchPosStart);
					// currentHitPoint still holds the last hit when the raycast finds nothing, so
					// listeners may get a stale point with a null object.
					touchBegin(touchedObject, currentHitPoint);
					touchPosOld			= touchPosStart;
				}
			}
			//--- touch end, mouse button [left] up
			else if(isDebugMode ? Input.GetButtonUp("Fire1") : Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
			{
				
				currentTouch = isDebugMode ? Input.mousePosition : new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 0);
				
				isMultiTouch = false;
				isFirstMultiTouchMove = true;
				
				//... this is a GUI control
				if(isGUIFocused && guiLayer.HitTest(currentTouch) != null)
				{
					handleGUIButtonEvent(guiLayer.HitTest(currentTouch), ClickEvent.UP);
					
					if(logInput)
					{
						logMessage = "GUI up";
						Debug.Log("GUI up");
					}
				}
				//... no GUI control
				else if(!isGUIFocused)
				{
					touchedObject = getObjectByRaycastAgainstCameraAtPos(currentTouch);
					
					// A swipe release replaces touchEnd and touchClick. Input stays off until
					// SwipeDelay turns it back on after SWIPE_DELAY_SECONDS.
					if(isTouchSwipePossible)
					{
						if(logInput)
						{
							logMessage = "Touch swipe";
							Debug.Log("Touch swipe");
						}
						
						touchSwipe(touchPosOld, currentTouch, touchVelocity);
						isTouchSwipe = true;
						isInputEnabled = false;
						StopAllCoroutines();
						StartCoroutine(SwipeDelay(SWIPE_DELAY_SECONDS));
					}
					else
					{
						touchEnd(0, touchedObject, currentHitPoint);
						
						if(logInput)
						{
							logMessage = "Touch up";
							Debug.Log("Touch up");
						}
						
						// evaluate touch single click
						if((touchedObject) && !isTouchSingleClick)
						{
							touchClick(touchedObject, currentHitPoint);
							
							if(logInput)
							{
								logMessage = "Touch single click";
								Debug.Log("Touch single click");
							}
						}
					}
				}
			}
			//--- touch move, mouse button [left] hold
			else if(Input.GetButton("Fire1") && !isGUIFocused) 
			{
				currentTouch = isDebugMode ? Input.mousePosition : new Vector3(Input.GetTouch(0).position.x, Input.GetTouch(0).position.y, 0);
				currentSecondTouch = isMultiTouch ? new Vector3(Input.GetTouch(1).position.x, Input.GetTouch(1).position.y, 0) : currentTouch;
				
				// The second finger's position is captured on the first move frame. A pinch delta
				// is measured from it, and it is re-captured after each pinch event.
				if(isMultiTouch && isFirstMultiTouchMove)
				{
					firstSecondTouch = new Vector3(currentSecondTouch.x, currentSecondTouch.y, 0);
					isFirstMultiTouchMove = false;
				}
				
				touchPosDelta = Vector2.Distance(currentTouch, touchPosOld);
				
				if (touchPosDelta >  TOUCH_MOVE_THRESHOLD)
				{
					// Example: a 20 px step in a 1/60 s frame gives 1200 px/s, well below
					// SWIPE_VELOCITY_THRESHOLD (4000).
					touchVelocity = touchPosDelta / Time.deltaTime;
					
					// multitouch interaction
					if(isMultiTouch && Vector2.Distance(firstSecondTouch, currentSecondTouch) >  MULTITOUCH_PINCH_THRESHOLD)
					{
						if(logInput)
						{
							logMessage = "Multitouch pinch\nisFirstMulitTouch: "+ isFirstMultiTouchMove+ "\nfirstSecondTouch: "+ firstSecondTouch + "\n2TouchCurrent: " + currentSecondTouch;
							Debug.Log("Multitouch pinch");
						}
						
						multiTouchPinch(firstSecondTouch - currentSecondTouch);
						isFirstMultiTouchMove = true;
					}
					// single touch interaction
					else
					{
						// A swipe needs both speed and a single-frame step over
						// SWIPE_DISTANCE_THRESHOLD. This keeps slow drags and jitter from
						// counting.
						if(!isMultiTouch && !isTouchSwipe && !isTouchSwipePossible && touchVelocity > SWIPE_VELOCITY_THRESHOLD && touchPosDelta > SWIPE_DISTANCE_THRESHOLD)
						{
							isTouchSwipePossible = true;
							StartCoroutine(SwipeDelay(SWIPE_DELAY_SECONDS));
						}
						
						if(!isMultiTouch && !isTouchSwipe)
						{
							if(logInput)
							{
								logMessage = "Touch move";
								Debug.Log("Touch move");
							}
							
							// The move delta is measured from the touch start, not the previous
							// frame, so listeners get the total drag offset.
							touchMove(touchPosStart - currentTouch);
							
							// Once a swipe is possible, touchPosOld is frozen until SwipeDelay ends,
							// so touchSwipe gets the position from before the fast step.
							if(!isTouchSwipePossible)
							{
								touchPosOld = currentTouch;
							}
							
							if (Vector2.Distance(currentTouch, touchPosStart) > TOUCH_SINGLE_CLICK_THRESHOLD)
							{
								isTouchSingleClick = true;
							}
						}
					}
				}
			}
		}
	}
	
	////////////////////////////////////////////////////////////////////////////////////
	
	////////////////////////////////////////////////////////////////////////////////////
	
	/// <summary>
	///  Notfies all touch begin events to all touchListeners.
	/// </summary>
	private void touchBegin(GameObject touchedObject, Vector3 pos)
	{	
		foreach(InputListener il in inputListenerList)
		{
			il.touchBegin(touchedObject, pos);
		}
	}
		
	/// <summary>
	///  Notfies all touch end events to all touchListeners.
	/// </summary>
	private void touchEnd(int touchNr, GameObject touchedObject, Vector3 pos)
	{	
		foreach(InputListener il in inputListenerList)
		{
			il.touchEnd(touchNr, touchedObject, pos);
		}
	}
	
	/// <summary>
	///  Notfies all touch move events to all touchListeners.
	/// </summary>
	private void touchMove(Vector3 posDelta)
	{		
		foreach(InputListener il in inputListenerList)
		{
			il.touchMove(posDelta);
		}
	}
	
	/// <summary>
	///  Notfies all multitouch pinch events to all touchListeners.
	/// </summary>
	private void multiTouchPinch(Vector3 posDelta)
	{
		foreach(InputListener il in inputListenerList)
		{
			il.multiTouchPinch(posDelta);
		}
	}

	/// <summary>
	///  Notfies all touch swipe events to all touchListeners.
	/// </summary>
	private void touchSwipe(Vector3 pos1, Vector3 pos2, float velocity)
	{
		foreach(InputListener il in inputListenerList)
		{
			il.touchSwipe(pos1, pos2, velocity);
		}
	}

	/// <summary>
	///  Notfies all single click events to all touchListeners.
	/// </summary>
	private void touchClick(GameObject touchedObject, Vector3 pos)
	{				
		// The listener list is copied here because handlers may switch menus and register or
		// unregister listeners while it is iterated.
		foreach (InputListener il in inputListenerList.ToArray())
		{
			il.touchClick(touchedObject, pos);
		}
	}
	
	/// <summary>
	///  Notifies all backButton clicks to all registered InputListeners
	/// </summary>	
	public void onBackPressed()
	{
		foreach (InputListener il in inputListenerList.ToArray())
		{
			il.onBackPressed();
		}
	}
	
	private void onUpdate()
	{
		foreach(IUpdateListener ul in updateListenerList.ToArray())
		{
			ul.onUpdate();
		}
	}
	
	/// <summary>
	/// The GUI layer is re-read because the active camera can change with the game state. The layer
	/// mask limits raycasts to menu objects or to game layers.
	/// </summary>
	public void OnGameStateChanged(GameManager.GameState gameState)
	{
		guiLayer	= CM.GetActiveCamera().GetComponent<GUILayer>();
		
		if(gameState == GameManager.GameState.MENU)
		{
			layerMask = 1 << GameManager.LAYER_MENU;
		}
		else if(gameState == GameManager.GameState.INGAME)
		{
			layerMask = 1 << GameManager.LAYER_SOLID | 1 << GameManager.LAYER_SOLID_MOVING | 1 << GameManager.LAYER_UNSOLID;
		}
	}
	
	public void OnLevelStateChanged(GameManager.LevelState levelState)
	{
		
	}
	
	/// <summary>
	/// Gets the object by raycast against the assigned camera.
	/// </summary>
	/// <returns>
	/// The <see cref="GameObject"/>.
	/// </returns>
	/// <param name='pointerPos'>
	/// Pointer position.
	/// </param>
	private GameObject getObjectByRaycastAgainstCameraAtPos(Vector3 pointerPos)
	{
		string raycastHitName = string.Empty;
		
		/* works with debug line only */
		Vector3 pointerWorldPos = CM.GetActiveCamera().ScreenToWorldPoint(new Vector3(pointerPos.x, pointerPos.y, CM.GetActiveCamera().nearClipPlane));
		Ray ray		= CM.GetActiveCamera().ScreenPointToRay(pointerPos);
		Debug.DrawRay(ray.origin, ray.direction * 40);
		
		// Physics.Raycast normalises the direction, so the *40 factor has no effect on range; the
		// distance is Mathf.Infinity.
		if(Physics.Raycast(ray.origin, ray.direction * 40, out raycasthit, Mathf.Infinity, layerMask))
		{
			Debug.DrawRay(pointerWorldPos, raycasthit.point);
			
			raycastHitName	= raycasthit.transform.name;
			
			currentHitPoint = raycasthit.point;
		}

		
		// Returns null when nothing was hit, because the name is only filled on a hit.
		return raycastHitName != string.Empty ? raycasthit.transform.gameObject : null;
	}
	
	/// <summary>
	/// Registrates the input listener.
	/// </summary>
	/// <param name='newInputListener'>
	/// New input listener.
	/// </param>
	public void registrateInputListener(InputListener newInputListener)
	{
		if(!inputListenerList.Contains(newInputListener))
		{
			inputListenerList.Add(newInputListener);
		}
	}
	
	public void unregistrateInputListener(InputListener listener)
	{
		if(inputListenerList.Contains(listener))
		{
			inputListenerList.Remove(listener);
		}
	}
	
	/// <summary>
	/// Registrates the update listener.
	/// </summary>
	/// <param name='newListener'>
	/// New update listener.
	/// </param>
	public void registrateUpdateListener(IUpdateListener newListener)
	{
		if(!updateListenerList.Contains(newListener))
		{
			updateListenerList.Add(newListener);
		}
	}
	
	public void unregistrateUpdateListener(IUpdateListener listener)
	{
		if(updateListenerList.Contains(listener))
		{
			updateListenerList.Remove(listener);
		}
	}
	
	/// <summary>
	/// Handles events of GUI buttons.
	/// </summary>
	/// <param name='guiElement'>
	/// gui element.
	/// </param>
	/// <param name='clickEvent'>
	/// clickEvent.
	/// </param>
	private void handleGUIButtonEvent(GUIElement guiElement, ClickEvent clickEvent)
	{
		GUIButton guiButton = guiElement.GetComponent<GUIButton>();
		
		if(guiButton!= null && clickEvent == ClickEvent.DOWN) 
		{
			guiButton.OnPressed();	
		}
		
		else if(guiButton!= null && clickEvent == ClickEvent.UP)
		{
			guiButton.OnReleased();
				
			foreach (InputListener il in inputListenerList.ToArray())
			{
				il.touchGUIButton(guiButton);
			}
		}
	}
	
	/// <summary>
	/// Runs for both a possible swipe and a performed swipe, and clears all swipe flags plus the
	/// input lock; a touch still held measures its steps from where it is now.
	/// </summary>
	private IEnumerator SwipeDelay(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		
		isTouchSwipe = false;
		isTouchSwipePossible = false;
		isInputEnabled = true;
		touchPosOld = currentTouch;
	}
}
