/// <summary>
/// Creates a View that contains a set of UI Pages the user can swipe horizontally.
/// 
/// The Pager takes a List of GameObjects that should represent the individual pages.
/// 
/// typical usage: Credits-Page 
/// </summary>

using UnityEngine;
using System.Collections;

/// <summary>
/// Pages sit side by side in x; the pager moves as a whole so the current page faces the camera.
/// </summary>
public class Pager : MonoBehaviour, InputListener {

	private PagerListener pagerListener;
	
	private PageIndicator pageIndicator;
	
	private int currentPage = 0;
	
	private int pageCount;
	
	/// <summary>
	/// Pixel width of a page
	/// </summary>
	public static int PAGE_WIDTH = 1080;

	/// <summary>
	///Pixel height of a page
	/// </summary>
	public static int PAGE_HEIGHT = 800;
	
	/// <summary>
	/// Resting position of the current page; drags are measured from it and page changes shift it.
	/// </summary>
	private Vector3 pagerPositionOffset;
	
	/// <summary>
	/// True while the Pager is being moved by the user
	/// </summary>
	private bool isScrolling = false;
	
	/// <summary>
	/// Read once in Init, so a later screen resize does not change the page spacing.
	/// </summary>
	private float screenAspect = 0;
	
	/// <summary>
	/// True when input is enabled (not during animation)
	/// </summary>
	private bool isInputEnabled = true;
	
	/// <summary>
	/// Run this before use.
	/// </summary>
	/// <param name="pageCount">Number of pages</param>
	public void Init(int pageCount, PageIndicator pageIndicator, Camera camera) {
		this.pageCount = pageCount;
		this.pageIndicator = pageIndicator;
		pagerPositionOffset = transform.position;
		// Run Init before any page change: with aspect 0 every page would map to the same x.
		screenAspect = (float)Screen.width / Screen.height;
		
		if (this.pageIndicator != null)	{
			this.pageIndicator.Init(this.pageCount, camera);
		}
	}
	
	/// <summary>
	/// Number of pages in the Pager
	/// </summary>
	public int Count() {
		return this.pageCount;
	}

	/// <summary>
	/// index of the current 0-based page
	/// </summary>
	public int GetCurrentPage() {
		return this.currentPage;
	}
	
	/// <summary>
	/// if the pager is currently being moved
	/// </summary>
	public bool IsScrolling() {
		return this.isScrolling;
	}
	
	public void SetPagerListener(PagerListener pagerListener) {
		this.pagerListener = pagerListener;
	}
	
	/// <summary>
	/// Adjust pager to match the next integer page (snap-effect)
	/// </summary>
	/// <param name="instantly"></param>
	/// <param name="posDelta"></param>
	private void AdjustPage(bool instantly = false, float posDelta = 0) {
		//posDelta: >0 when pager moved left, <0 when right
		posDelta = posDelta == 0 ? pagerPositionOffset.x - transform.position.x : posDelta * 5;
		
		// Threshold is 800 / 4 = 200 units in integer math; beyond the last or first page the
		// pager snaps back instead.
		if (posDelta > PAGE_HEIGHT / 4 && currentPage < pageCount - 1) {
			SetCurrentPage(currentPage + 1, instantly);
		} else if (posDelta < -PAGE_HEIGHT / 4 && currentPage > 0) {
			SetCurrentPage(currentPage - 1, instantly);
		} else {
			SetCurrentPage(this.currentPage,  instantly);
		}
	}
	
	/// <summary>
	/// Sets the current page. Instantly = true for immediate switch, false animates the move
	/// </summary>
	/// <param name="page"></param>
	/// <param name="instantly"></param>
	public void SetCurrentPage(int page, bool instantly) {
		// Offset is moved to the target before animating, e.g. page 0 to 1 at aspect 16:9 shifts x
		// by about -1422.
		Vector3 targetPosition = pagerPositionOffset = pagerPositionOffset + new Vector3((currentPage - page) * PAGE_HEIGHT * screenAspect, 0 ,0);
		
		// onSlide fires only when the page really changes; a snap-back does not count.
		if (this.pagerListener != null && page != this.currentPage) {
			this.pagerListener.onSlide();
		}
		
		this.currentPage = page;
		
		if(pageIndicator != null)	{
			this.pageIndicator.Invalidate(currentPage);
		}

		StopAllCoroutines();
		// The instant path never raises onPageChanged.
		if(instantly) {		
			transform.position = targetPosition;
			isInputEnabled= true;
			isScrolling = false;
		} else {
			StartCoroutine(MovePage(transform.position, targetPosition, .5f));
		}
	}
	
	/// <summary>
	/// Resets the Pager to the first page
	/// </summary>
	/// <param name="stayOnCurrentPage">If true, the Pager remains on its current page</param>
	public void Reset(bool stayOnCurrentPage = true) {
		if (stayOnCurrentPage) {
			// With a drag over 200 units still pending, this can still move one page.
			AdjustPage(true);
		} else {
			SetCurrentPage(0, true);
		}
		
		if (this.pagerListener != null) {
			this.pagerListener.onReset();
		}
	}

	/// <summary>
	/// Start the animated Page transition
	/// </summary>
	/// <param name="fromPosition"></param>
	/// <param name="toPosition"></param>
	/// <param name="seconds"></param>
	IEnumerator MovePage ( Vector3 fromPosition, Vector3 toPosition, float seconds ) {
		float t = 0;
		// Input stays off until the move ends; with timeScale 0, t never grows and it never ends.
		isInputEnabled = false;
		
		while( t < 1.0F ) {
		   	t += Time.deltaTime * (Time.timeScale/seconds);
			// Square root of t makes the move fast at first and slow near the end.
			transform.position = Vector3.Lerp(fromPosition, toPosition, Mathf.Sqrt(t));
		    yield return 0;
		}
		
		// Lands exactly on the target, since t usually overshoots 1.
		transform.position = toPosition;
		pagerPositionOffset = transform.position;
		
		if (this.pagerListener != null) {
			// Raised after every animated move, including a snap back to the same page.
			this.pagerListener.onPageChanged(currentPage);
		}
		
		isInputEnabled = true;
		isScrolling = false;
  	}
	
	public void touchBegin(GameObject touchedObject, Vector3 pos) {
		
	}
	
	public void touchEnd(int touchNr, GameObject touchedObject, Vector3 pos) {
		if (isInputEnabled) {
			AdjustPage();
		}
	}
	
	public void touchClick (GameObject touchedObject, Vector3 pos) {
		
	}
	
	#region Input-Handling
	
	/// <summary>
	/// Move the Pager according to the pan direction
	/// </summary>
	/// <param name="posDelta"></param>
	public void touchMove(Vector3 posDelta) {
		if (isInputEnabled) {
			// Position is set from the resting offset, not added to, so posDelta must be the whole
			// drag since the touch began.
			transform.position = pagerPositionOffset + new Vector3(-posDelta.x, 0, 0);
			if (!isScrolling) {
				isScrolling = true;
			}
		}
	}
	
	public void multiTouchPinch(Vector3 posDelta) {
		
	}
	
	/// <summary>
	/// Go to the next/previous page
	/// </summary>
	/// <param name="pos1"></param>
	/// <param name="pos2"></param>
	public void touchSwipe(Vector3 pos1, Vector3 pos2, float velocity) {
		if (isInputEnabled) {
			// Positive when the finger moved left, which goes to the next page.
			AdjustPage(false, pos1.x - pos2.x);
		}
	}
	
	public void touchGUIButton(GUIButton guiButton)	{
		
	}
	
	public void onBackPressed() {
		
	}
	#endregion
	
	public interface PagerListener	{
		void onPageChanged(int page);
		
		void onSlide();
		
		void onReset();
	}
}
