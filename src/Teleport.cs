using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;  

/// <summary>
/// A teleporter that swaps places with whoever sends it a hate or love talk, and draws a beam
/// toward that talker while it does so.
/// </summary>
public class Teleport : Actor {
	/** This defines the start position of the beam line. */
	public Transform beamStartPoint;
	
	/** The visual effect of the connection line between teleporters. */
	public GameObject beamLinePartPrefab;
	
	/**
	 * List for beam line gameObjects.
	 */
	List<GameObject> beamLinePartList = new List<GameObject>();
	/**
	 * Sound of teleportation.
	 */
	public AudioClip teleportSound;
	
	/**
	 * Overrides Actor.
	 * Listens for the given talktype and calls the actor accordingly.
	 * @param talkType
	 * 		One of Talk.TalkType.
	 * @param talkerObj
	 * 		SceneObject of the talker talking.
	 */
	public override void listen(Talk.TalkType talkType, GameObject talkerObj) {
		// Talks that arrive during a teleport are ignored, so overlapping swaps cannot start.
		if (!isTeleporting) {
			// only form 1:1 teleporters for now
			if (talkType == Talk.TalkType.HATE_TALK || talkType == Talk.TalkType.LOVE_TALK) {
				teleportActor(talkerObj);
			}
		}
	}
	
	/**
	 * Teleports an actor to the current teleport position. Starts the beam and teleport visual.
	 */
	void teleportActor(GameObject talkerObj) {
		isTeleporting = true;
		// create the beam line
		createBeamLine(talkerObj);

		StartCoroutine(beginTeleport(talkerObj));
	}
	
	/**
	 * Creates the blue beam lines between the two teleports.
	 * @param talkerObj
	 * 		The actor object who's talking.
	 */
	void createBeamLine(GameObject talkerObj) {
		GameObject beamLinePart;
		// the beam start effect
		beamLinePart = Instantiate(beamLinePartPrefab, beamStartPoint.position, Quaternion.identity) as GameObject;
		// Each part is turned to face the talker, and its forward axis gives the direction in
		// which the line advances.
		beamLinePart.transform.LookAt(talkerObj.transform.position);
		
		float sizeX = beamLinePart.GetComponentInChildren<Renderer>().bounds.size.x;
		float offset = sizeX / 2;
		float offsetBeamStart = 4;
		// The first part is pushed forward by half its width plus 4, and 0.5 toward the camera in
		// z.
		beamLinePart.transform.position = new Vector3(
			beamLinePart.transform.position.x + beamLinePart.transform.forward.x * (offset + offsetBeamStart),
			beamLinePart.transform.position.y + beamLinePart.transform.forward.y * (offset + offsetBeamStart),
			beamLinePart.transform.position.z - 0.5f
		);
		beamLinePartList.Add(beamLinePart);
		beamLinePart.transform.parent = transform.parent;
		
		// create the beam line parts

		Vector3 forward = beamLinePart.transform.forward.normalized;
		float distance = Vector3.Distance(beamLinePart.transform.position, talkerObj.transform.position);
		float lastDistance = distance;
		int index = 0;
		bool lastBeamLine = false;
		// The line stops when a part is within one part width of the talker, or when the distance
		// grows again (the line overshot). It also stops after 1000 parts as a guard against
		// endless loops.
		while (!lastBeamLine) {
			index ++;
			beamLinePart = Instantiate(beamLinePartPrefab, beamLinePart.transform.position, beamLinePart.transform.rotation) as GameObject;
			beamLinePartList.Add(beamLinePart);
			beamLinePart.transform.position = new Vector3(
				beamLinePart.transform.position.x + forward.x * offset,
				beamLinePart.transform.position.y + forward.y * offset,
				beamLinePart.transform.position.z);
			beamLinePart.transform.parent = transform.parent;
			distance = Vector3.Distance(beamLinePart.transform.position, talkerObj.transform.position);
			if (distance <= sizeX) {
				lastBeamLine = true;
			}
			if (lastDistance < distance) {
				lastBeamLine = true;
			}
			lastDistance = distance;
			if (index > 1000) {
				lastBeamLine = true;
				Debug.LogWarning("Beamline creation was skipped, abnormal distance detected!");
			}
		}
		AM.playSound(teleportSound);
	}
	
	/**
	 * Starts the teleport process.
	 * Informs the actors about the teleport start, waits 0.7 seconds and swaps the actor positions.
	 * Calls the teleport finished callbacks after 1.1 seconds.
	 */
	IEnumerator beginTeleport(GameObject talkerObj) {
		Actor actorTalker = talkerObj.GetComponent<Actor>();
		
		if(actorTalker){
			actorTalker.teleportingStarted();
		}else{
			Debug.LogWarning("Teleport: The object for the the teleportation process is not an actor.");
		}
		
		// Call our own callback.
		teleportingStarted();
		
		// Wait for effects to slow down.
		yield return new WaitForSeconds (0.70f);
		
		// Swap teleporter positions.
		Vector3 oldTeleportPos = new Vector3(transform.position.x, transform.position.y, transform.position.z);
		// The positions are swapped only after the 0.7 s wait, so the start effects play at the
		// original places.
		transform.position = new Vector3(talkerObj.transform.position.x, talkerObj.transform.position.y, talkerObj.transform.position.z);
		talkerObj.transform.position = oldTeleportPos;
		
		// Tell the actors they have been moved (these methods tell the game manager that they have moved)
		if(actorTalker){
			actorTalker.informMovementListenerAboutMoveFinished();
		}
		
		// destroy beam line as it might be setup again when actor is already teleporting
		destroyBeamLine();
		
		// Wait a bit more for effects, so play time is a bit longer.
		yield return new WaitForSeconds (0.4f);
		
		// Clear the actor's moveDestinations and delete the reservations from the game board (in order to prevent a crash)
		if(actorTalker){
			// Reservations are cleared 0.4 s after the swap, once any pending moves toward the old
			// tiles have settled.
			actorTalker.clearReservations(false);
			clearReservations(false);
		}
		
		// Call the talker's callback.
		if(actorTalker){
			actorTalker.teleportingFinished();
		}
		
		// Call our own callback.
		teleportingFinished();
		
		// We're now done, don't set this before the callbacks as it might call the gameManager.checkForTalk for the next actors,
		// which could lead to this block being called again and some other wild block calls for a teleporting state...
		isTeleporting = false;
	}
	
	/**
	 * Overrides Actor.teleportingFinishe
	 * Sets the new teleporter state.
	 */
	public override void teleportingFinished(){
		base.teleportingFinished ();
		stateChanged();
	}
	
	/**
	 * Destories the beam line and clears the list.
	 */
	void destroyBeamLine() {
		// Destroying in reverse order leaves the indices still to be visited unchanged.
		for (int index = beamLinePartList.Count-1; index >= 0; index--) {
			Destroy(beamLinePartList[index]);	
		}
		beamLinePartList.Clear();
	}
}
