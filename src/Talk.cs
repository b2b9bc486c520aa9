/*
 * A moving speech object sent from a talker toward a target actor. Awake starts a lifetime timer;
 * init fixes the target tile center and vertical offsets and registers with the InputManager,
 * whose onUpdate calls then move it each frame. An indirect talk casts two short side rays and
 * delivers to an actor when both hit; a direct talk delivers on arriving within half a tile. Every
 * ending path goes through kill, which runs once, reports talkFinished, unregisters and destroys
 * the object.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Talk : SceneObject, IUpdateListener {
	
	public float liveTime = 6;
	
	GameManager GM;
	public InputManager IM;
	
	Vector3 targetPos = Vector3.zero;
	float moveSpeed = 350;
	
	Vector3 startPosition = Vector3.zero;
	
	RaycastHit hitFront;
	
	public enum TalkType{
		HATE_TALK,
		LOVE_TALK,
		BREAK_TALK,
	}
	
	public TalkType talkType;
	
	bool killed = false;
	int maxTilesToGo = 8;
	float movePoint = 0;
	float maxDistance;
	public class RayCastOption
	{
		public Vector3 startPosition;
		public Vector3 direction;
		public float rayLength = GameManager.TILE_SIZE / 2f;
	}
	RayCastOption[] rayCastOptionList = new RayCastOption[]{new RayCastOption(), new RayCastOption()};
	public class MultiRayCollision
	{
		public int collisionCount = 0;
		public Actor hitActor = null;
	}
	public MultiRayCollision rayCollision = new MultiRayCollision();
	
	ITalker talker;
	GameObject talkerObj;
	Actor targetActor;
	
	Vector3 targetPosTmp = Vector3.zero;
	
	/// <summary>
	/// Vertical offsets of 25 that bend the path above or below a target on another row.
	/// </summary>
	float targetPosYAdd = 0, targetPosYAddMax = 25;
	float startPosAdd = 0, startPosAddMax = 25;
	
	Vector3 checkDirectionStraight = Vector3.zero;
	public bool initFinished = false;
	
	// Use this for initialization
	void Awake () {

		GM = FindObjectOfType(typeof(GameManager)) as GameManager;
		
		StartCoroutine(endLifeAfter(liveTime));
	}
	
	public void onUpdate(){
		// Nothing moves until init has set the target and initFinished.
		if(!killed && initFinished){
			transform.position = getNextPos();
			if(!isDirectTalk){
				checkForCollision();
			}
			else if(Vector3.Distance(transform.position, targetPos) < GameManager.TILE_SIZE/2){
				targetActor.listenTo(talkType, talkerObj);
				kill ();
			}
			
			// maxDistance is eight tiles, so a talk farther than that from where it started is
			// removed.
			if (Vector3.Distance(startPosition, transform.position) > maxDistance) {
				kill ();
			}
		}
	}
	
	bool isDirectTalk;
	public void init(ITalker talkerNew, Actor targetActorNew, bool directTalk){
		isDirectTalk = directTalk;
		targetActor = targetActorNew;
		// The target is the center of the tile the actor stands on, keeping the actor's z.
		targetPos = GM.getTileCenterWorldPos(GM.getTileCoords(targetActor.transform.position), targetActor.transform.position.z);
		talker = talkerNew;
		talkerObj = talker.getGameObject();
		movePoint = 0;
		maxDistance = (maxTilesToGo * GameManager.TILE_SIZE);
		
		

		IM = FindObjectOfType(typeof(InputManager)) as InputManager;
		IM.registrateUpdateListener(this);
		
		// Rows within 10 units count as level and get no offsets. Aiming up, the talk aims 25
		// above the target and also starts 25 higher when isNothingAbove holds one tile above the
		// talker; aiming down, it aims 25 below the target when isNothingAbove is false one tile
		// above the target.
		if(Mathf.Abs(transform.position.y-targetPos.y) <= 10){
		}
		else if (targetPos.y > transform.position.y)
		{
			targetPosYAdd = targetPosYAddMax;
			if (targetActor.isNothingAbove(new Vector3(transform.position.x, transform.position.y + GameManager.TILE_SIZE, transform.position.z), transform.position))
			{
				startPosAdd = startPosAddMax;
			}
		}
		else if (!targetActor.isNothingAbove(new Vector3(targetActor.transform.position.x, targetActor.transform.position.y + GameManager.TILE_SIZE, targetActor.transform.position.z), targetActor.transform.position))
		{
			targetPosYAdd = -1 * targetPosYAddMax;
		}
		
		startPosition = new Vector3(transform.position.x, transform.position.y + startPosAdd, transform.position.z);
		transform.position = startPosition;
		
		initFinished = true;
	}
	
	Actor getActorAbove(Vector3 currentMoveTarget, Vector3 currentPosition){
		
		// Casts from currentPosition up, or down when the target is lower, against only the two
		// solid layers, and returns the hit object's Actor or null.
		Vector3 direction = Vector3.up;

		if(currentPosition.y > currentMoveTarget.y){
			direction = Vector3.down;
		}

		LayerMask staticLayerMask = (1<<GameManager.LAYER_SOLID) | (1<<GameManager.LAYER_SOLID_MOVING);
		
		
		Debug.Log("getActorAbove");
		if(Physics.Raycast(currentPosition, direction, out hitFront, Mathf.Infinity, staticLayerMask)){
			Actor hitActor = hitFront.collider.gameObject.GetComponent<Actor>();
			
			Debug.Log(" hitActor= "+hitActor);

			return hitActor;
		}
		
		return null;
	}
	
	void checkForCollision() {
		float RAY_OFFSET_SIDE = 13;
		float RAY_ANGLE = 13;

		checkDirectionStraight = (targetPosTmp - transform.position).normalized;

		Vector3 RAY_OFFSET_CENTER = checkDirectionStraight * -GameManager.TILE_SIZE / 2.5f;
		
		Vector3 rayOffsetLeft = rotateVector(checkDirectionStraight, RAY_ANGLE);
		Vector3 rayOffsetRight = rotateVector(checkDirectionStraight, -RAY_ANGLE);
				
		Vector3 centerStartPoint = transform.position + RAY_OFFSET_CENTER;
		
		// Each side ray starts at the center point pulled back TILE_SIZE / 2.5, moved 13 units out
		// along the direction rotated by 13 degrees either way, then pulled back 10 more; each ray
		// is half a tile long.
		rayCastOptionList[0].startPosition = centerStartPoint + (rayOffsetLeft.normalized * RAY_OFFSET_SIDE);
		rayCastOptionList[0].startPosition = rayCastOptionList[0].startPosition + checkDirectionStraight.normalized * -10;
		rayCastOptionList[1].startPosition = centerStartPoint + (rayOffsetRight.normalized * RAY_OFFSET_SIDE);
		rayCastOptionList[1].startPosition = rayCastOptionList[1].startPosition + checkDirectionStraight.normalized * -10;
		
		// debug indicators
		Debug.DrawRay(centerStartPoint, checkDirectionStraight * GameManager.TILE_SIZE * 5, Color.red);
		
		Debug.DrawRay(centerStartPoint, rayOffsetLeft * GameManager.TILE_SIZE/2, Color.yellow);
		Debug.DrawRay(centerStartPoint, rayOffsetRight * GameManager.TILE_SIZE/2, Color.yellow);
		
		Debug.DrawRay(rayCastOptionList[0].startPosition, checkDirectionStraight * rayCastOptionList[0].rayLength, Color.green);
		Debug.DrawRay(rayCastOptionList[1].startPosition, checkDirectionStraight * rayCastOptionList[1].rayLength, Color.green);
		
		
		rayCastOptionList[0].direction = checkDirectionStraight;
		rayCastOptionList[1].direction = checkDirectionStraight;
		
		rayCollision.collisionCount = 0;
		rayCollision.hitActor = null;
		
		foreach (RayCastOption rayCastOption in rayCastOptionList) {
			
			if(Physics.Raycast(rayCastOption.startPosition, rayCastOption.direction, out hitFront, rayCastOption.rayLength)){

				// An actor hit counts and becomes hitActor, the last one hit; a solid non-actor
				// SceneObject only counts.
				SceneObject soHit = hitFront.collider.gameObject.GetComponent<SceneObject>();
				Actor actorHit = hitFront.collider.gameObject.GetComponent<Actor>();
				// NEW talk calculation
				if(actorHit != null){
					rayCollision.collisionCount++;
					rayCollision.hitActor = actorHit;
				}
				// OLD talk calcuation
				else if(soHit != null && soHit.isSolid){
					rayCollision.collisionCount++;
				}
			}
		}
		
		// Only when both rays hit does anything happen: a target or solid actor other than the
		// talker gets listenTo and the talk ends, two non-actor hits end it silently, and other
		// actors or a single hit let it keep moving.
		if(rayCollision.collisionCount > 1){
			// if actor to talk to is hit 
			if(rayCollision.hitActor != null){
				if(rayCollision.hitActor == targetActor || rayCollision.hitActor.isSolid){
					if(talkerObj != rayCollision.hitActor.gameObject){
						// deactivate collider
						gameObject.collider.enabled = false;
						rayCollision.hitActor.listenTo(talkType, talkerObj);
						kill();
					}
				}
			}else{
				// Talk has hit absolutly nothing. Kill self.
				kill();
			}
		}
	}
	Vector3 rotateVector(Vector3 vectorToRotate, float degree){
		// Rotates within the sprite's plane, around this object's forward axis.
		return Quaternion.AngleAxis(degree, transform.forward) * vectorToRotate;
	}
	
	Vector3 getNextPos(){
		
		// Step length is moveSpeed per second, about 5.8 units a frame at 60 frames per second,
		// and MoveTowards never passes the aim point.
		movePoint = (moveSpeed * Time.deltaTime);
		
		targetPosTmp = new Vector3(targetPos.x, targetPos.y + targetPosYAdd, targetPos.z);
		
		// move the talk
		return Vector3.MoveTowards(transform.position, targetPosTmp, movePoint);
	}
	
	IEnumerator endLifeAfter(float time){
		yield return new WaitForSeconds(time);
		kill();
	}
	
	void kill(){
		if(!killed){
			killed = true;
			GM.showTouchIndicatorAt(transform.position);
			if (talker != null) {
				talker.talkFinished();
			} else {
				Debug.LogWarning("talker is null");
			}
			
			if (IM != null)
			{
				IM.unregistrateUpdateListener(this);
			}
			Destroy(gameObject);
		}
	}
	
}
