/*
 * Moves one tile toward the talker, or away on hate talk. When the step cannot start and an actor
 * stands within one tile in that direction, any actor that is not a player is made to disappear.
 * Magic then takes the freed tile once its animation has played. If no actor is found, it only
 * walks in place.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Serialization;

public class Magic : Actor {
		
		public exSpriteAnimClip performMagicAni;
		public AudioClip performMagicSound;
		
		/// <summary>
		/// Stored by listen and read later by the ray and the target tile, so all three use the
		/// same side.
		/// </summary>
		private int dirForMagic = 1; // -1 = Left, 1 = Right

		public override void listen(Talk.TalkType talkType, GameObject talkerObj) {
				int dirX = 1; // 1 = right, -1 = left
				if (transform.position.x < talkerObj.transform.position.x) {
						dirX = 1;
				} else {
						dirX = -1;
				}
				if (talkType == Talk.TalkType.HATE_TALK) {
						dirX = dirX * -1;
				}
				dirForMagic = dirX;
				handleFlipping(dirForMagic, false);
				if (!moveTo(new Vector3(transform.position.x + GameManager.TILE_SIZE * dirX, transform.position.y, transform.position.z), true)) {
						Actor actor = runningAgaintsActor();
						if (actor != null) {
								performMagicOn(actor);
						} else {
								ani.Play(walkAni.name);
						}
				}
		}
		
		private Actor runningAgaintsActor() {
				RaycastHit hit;
				Vector3 checkDir;
				if (dirForMagic == -1) {
						checkDir = Vector3.left;
				} else {
						checkDir = Vector3.right;
				}
				// Only the solid layer is checked, so objects that are not solid are never
				// targets.
				int layerMask = 1 << GameManager.LAYER_SOLID;
				if (Physics.Raycast(transform.position, checkDir, out hit, Mathf.Infinity, layerMask)) {
						float distance = hit.distance;
						if (distance <= GameManager.TILE_SIZE) {
								Actor actor = hit.collider.gameObject.GetComponent<Actor>();
								if (actor != null) {
										return actor;
								}
						}
				}
				return null;
		}
		
		private bool magicAllowedOnActor(Actor actor) {
				if (actor.type == SceneObject.Type.HATE) {
						return false;
				}
				if (actor.type == SceneObject.Type.LOVE) {
						return false;
				}
				return true;
		}
		
		private void performMagicOn(Actor actor) {
				if (magicAllowedOnActor(actor)) {
						Vector3 distanceVect;
						if (dirForMagic == -1) {
								distanceVect = Vector3.left;
						} else {
								distanceVect = Vector3.right;
						}
						// The target tile is one tile away on the side stored in dirForMagic.
						Vector3 magicPos = transform.position + distanceVect * GameManager.TILE_SIZE;
						// make actor disappear
						if (actor.disappear(true, performMagicAni.length / (performMagicAni.speed * 1.5f), false)) {
								playSound(performMagicSound);
								// shortly blocks the position
								actor.clearReservations(false);
								updateTileReservation(magicPos);
								ani.Stop();
								ani.Play(performMagicAni.name);
								StartCoroutine(switchToNextPosition(performMagicAni.length / performMagicAni.speed, magicPos));
						}
				}
		}
		
		private IEnumerator switchToNextPosition(float waitTime, Vector3 newPos) {
				yield return new WaitForSeconds(waitTime);
				switchToPosition(newPos, false);
				ani.Play(defaultImageAni.name);
				// The state is reported only after the move, so a saved state already has the new
				// position.
				stateChanged();
		}
}
