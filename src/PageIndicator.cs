/*
 * Draws a row of dots, one per page, and highlights the current one. Init builds and centres the
 * row once, and Invalidate recolours it for the page it is given.
 */
using UnityEngine;
using System.Collections.Generic;

public class PageIndicator : MonoBehaviour {

	public MenuManager.Menu					menuType;
	public GameObject						indicatorPointPrefab;
	
	private List<exSprite>	indicatorPointList = new List<exSprite>();
	
	private Vector3							startPosition;
	private Color							colorNormal 	= new Color(42.0f/255.0f, 71.0f/255.0f, 68.0f/255.0f,1.0f);
	private Color							colorHighlighted = new Color(119.0f/255.0f, 150.0f/255.0f, 125.0f/255.0f,1.0f);
	
	private float							spacingPoint = 0.5f;
	
	public void Init(int pageCount, Camera camera){
		
		startPosition = indicatorPointPrefab.transform.position;
		// Centres the row on the page. With spacing 0.5 and 5 pages the dots span 2 tiles, so the
		// first dot sits one tile left of the middle and the last one tile right.
		startPosition += new Vector3(Pager.PAGE_WIDTH/2 - ((GameManager.TILE_SIZE/2f) * (spacingPoint * (pageCount-1))), 0, 0);
		startPosition += new Vector3(0, Pager.PAGE_HEIGHT/10f, 0);
		
	
		for(int i = 0; i < pageCount; i++){
		
			GameObject go = Instantiate(indicatorPointPrefab, startPosition + new Vector3(i*spacingPoint*GameManager.TILE_SIZE, 0,0) , Quaternion.identity) as GameObject;
			go.transform.parent = transform;
			exSprite point = go.GetComponent<exSprite>();
			point.renderCamera = camera;
		
			indicatorPointList.Add(point);
		}
		
		Invalidate(0);
	}
	
	public void Invalidate(int page){
		
		for(int i = 0; i < indicatorPointList.Count; i++){
			
			// A page outside the range 0 to Count-1 leaves every dot in the normal colour.
			indicatorPointList[i].color = (i == page) ? colorHighlighted : colorNormal;
		}
	}
}
