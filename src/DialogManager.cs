using UnityEngine;

/// <summary>
/// Shows one dialog at a time and calls back the caller when its positive or negative button is
/// pressed.
/// </summary>
public class DialogManager : MonoBehaviour, InputListener {
	
	private InputManager		IM;
	
	// Action is the game's own class, so the callbacks have a delegate type of their own.
	public delegate void DialogCallback();
	
	/// <summary>
	/// A dialog object (with a MENU_DIALOG_POSITIVE and a MENU_DIALOG_NEGATIVE GUIButton) for a
	/// dialog type, set in the inspector.
	/// </summary>
	[System.Serializable]
	public class DialogEntry {
		public DialogType type;
		public GameObject dialog;
	}
	
	public DialogEntry[] dialogList;
	
	private GameObject			currentDialog;
	private DialogCallback		positiveCallback;
	private DialogCallback		negativeCallback;
	
	
	void Awake () {
		
		// Hidden in Awake rather than Start, as MenuMain may show a dialog from its Awake.
		foreach(DialogEntry entry in dialogList){
			entry.dialog.SetActive(false);
		}
	}
	
	void Start () {
		
		IM = FindObjectOfType(typeof(InputManager)) as InputManager;
		IM.registrateInputListener(this);
	}
	
	
	public void ShowDialog(DialogType type, DialogCallback positive, DialogCallback negative){
		
		// Only one dialog shows at a time.
		Dismiss();
		
		foreach(DialogEntry entry in dialogList){
			
			if(entry.type == type){
				
				currentDialog = entry.dialog;
				positiveCallback = positive;
				negativeCallback = negative;
				currentDialog.SetActive(true);
				return;
			}
		}
		
		Debug.LogWarning("DM: no dialog for type " + type + ", do you forget setting one in the inspector?");
	}
	
	public bool IsDialogShowing(){
		
		return currentDialog != null;
	}
	
	public void Dismiss(){
		
		if(currentDialog != null){
			currentDialog.SetActive(false);
		}
		
		currentDialog = null;
		positiveCallback = null;
		negativeCallback = null;
	}
	
	
	#region input events
	
	public void touchBegin(GameObject touchedObject, Vector3 pos){}
	public void touchEnd(int touchNr, GameObject touchedObject, Vector3 pos){}
	public void touchClick(GameObject touchedObject, Vector3 pos){}
	public void touchMove(Vector3 posDelta){}
	public void multiTouchPinch(Vector3 posDelta){}
	public void touchSwipe(Vector3 pos1, Vector3 pos2, float velocity){}
	
	public void touchGUIButton(GUIButton guiButton){
		
		if(!IsDialogShowing()) return;
		
		// The callback is kept before Dismiss clears it; the dialog is hidden before it is called.
		DialogCallback callback = null;
		
		if(guiButton.type == GUIButton.Type.MENU_DIALOG_POSITIVE){
			callback = positiveCallback;
		} else if(guiButton.type == GUIButton.Type.MENU_DIALOG_NEGATIVE){
			callback = negativeCallback;
		} else {
			return;
		}
		
		Dismiss();
		
		if(callback != null){
			callback();
		}
	}
	
	// Back is handled by MenuMain.
	public void onBackPressed(){}
	
	#endregion
}
