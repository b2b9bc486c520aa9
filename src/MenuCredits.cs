/*
 * Runs the credits menu. It registers itself with its Credits child, so that three seconds after
 * the scroll finishes it returns to the main menu. A touch down that misses the object named
 * CreditsEasterEggCollider, including one that hits nothing, also returns with a click sound, and
 * so does the back key. Pausing the menu recycles its children, and resuming it rebuilds the
 * backgrounds.
 */
using UnityEngine;
using System.Collections;

public class MenuCredits : MenuBase, InputListener, CreditsListener, MenuListener {
	
	private MenuManager MM;
	private AudioManager AM;

	private Credits credits;
	
	void Start () {
		MM = FindObjectOfType(typeof(MenuManager)) as MenuManager;
		AM = FindObjectOfType(typeof(AudioManager)) as AudioManager;
		
		credits = GetComponentInChildren<Credits>();
		
		if(credits != null)
		{
			credits.RegisterListener(this);
		}
	}
	
	//------------------------------------------------------------------------
	
	public void OnMenuPause()
	{
		OnRecycle();
	}
	
	public void OnMenuResume(bool isMenuSwitch)
	{
		OnBuild();
	}
	
	public void OnCreditsFinished()
	{
		StartCoroutine(CloseAfterTime(3));
	}
	
	public void touchBegin(GameObject touchedObject, Vector3 pos)
	{
		// A touch that hits nothing has no name to check, so that case is handled first.
		if(touchedObject == null)
		{
			onBackPressed();
		}
		else if(!touchedObject.name.Equals("CreditsEasterEggCollider"))
		{
			onBackPressed();
		}
	}
	public void touchEnd(int touchNr, GameObject touchedObject, Vector3 pos){}
	public void touchClick(GameObject touchedObject, Vector3 pos){}
	public void touchMove(Vector3 posDelta){}
	
	public void multiTouchPinch(Vector3 posDelta){}
	public void touchSwipe(Vector3 pos1, Vector3 pos2, float velocity){}
	
	public void touchGUIButton(GUIButton guiButton){}
	
	public void onBackPressed(){
		AM.playDefaultGuiBtnClick();
		MM.SetCurrentMenu(MenuManager.Menu.MENU_MAIN, true);
	}
	
	private IEnumerator CloseAfterTime(float seconds)
	{
		yield return new WaitForSeconds(seconds);
		onBackPressed();
	}
	
}
