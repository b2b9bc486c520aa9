/*
 * Blowing holds a column of Wind parts stacked upward from its tile while the tile above it is
 * free. updateBlow asks freeForBlow whether it may blow, then either createWind builds the column
 * or the blower is marked blocked and polled every 0.6 s by checkIfStillBlockedBlow until the way
 * clears. Talk moves the blower one tile, and the column is torn down and rebuilt after moving or
 * falling. Wind parts report entering actors back through addActor and removeActor, which can
 * block the column. The saved state keeps only whether it was blowing, and a reset rebuilds the
 * column from that flag.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Xml.Serialization;

public class Blowing : Actor, IActorMovementListener, IWindListener {
		
		public exSpriteAnimClip idleCanBlowAni;
		public exSpriteAnimClip idleCanNotBlowAni;
		
		/// <summary>
		/// Set to Vector3.up in starting; every blow check casts along it.
		/// </summary>
		private Vector3 checkDir;
		private RaycastHit hit;
		/// <summary>
		/// Kept apart from hit so that getActorsInBlow has its own raycast result.
		/// </summary>
		private RaycastHit hitTwo;
		
		/// <summary>
		/// Players counted inside the current column; createWind and deleteWind set it back to 0,
		/// and addActor and removeActor change it.
		/// </summary>
		private int currentPlayersInBlow = 0;
		private int maxAllowedPlayersInBlow = 1;
		
		public GameObject windPartPrefab;
		private List<GameObject> windPartList = new List<GameObject>();

		private bool blowing = false;
		private bool blocked = false;
		
		public AudioClip[] blowingSounds;

		public override void starting() {
				base.starting();
				checkDir = Vector3.up;
				updateBlow(false);
		}
		
		#region interface IActorMovementListener
		public void onMovingFinished(Actor actor, Vector3 newPosition) {
		}
		
		public void onFinishedTileMove(Actor actor, Vector3 newPosition) {	
		}
		#endregion
		
		public override void listen(Talk.TalkType talkType, GameObject talkerObj) {
				if (talkType != Talk.TalkType.HATE_TALK && talkType != Talk.TalkType.LOVE_TALK) {
						return;
				}
				int dirX = 1; // 1 = right, -1 = left
				if (transform.position.x < talkerObj.transform.position.x) {
						dirX = 1;
				} else {
						dirX = -1;
				}
				if (talkType == Talk.TalkType.HATE_TALK) {
					dirX = dirX * -1;
				}
				// A step that starts removes the column, and movingFinished rebuilds it when the
				// move ends.
				bool moveToResult = moveTo(new Vector3(transform.position.x + GameManager.TILE_SIZE * dirX, transform.position.y, transform.position.z), true);
				if (moveToResult) {
						deleteWind(false);
				} else {
						// When moveTo fails, the walk animation plays in place, and the column is
						// rebuilt after half of that animation.
						ani.Play(walkAni.name);
						deleteWind(false);
						StartCoroutine(updateBlowAfter(walkAni.length / 2f));
				}
		}
		
		public override void movingFinished(bool isCalculation) {
				base.movingFinished(isCalculation);
				// A calculated move changes nothing on screen, so the column is left as it is.
				if (!isCalculation) {
						updateBlow(false);
				}
		}
		
		public override void fallingFinished() {
				base.fallingFinished();
				Debug.Log("Blowing: fallingFinished");
				setIsSolidType(SceneObject.SolidType.SOLID);
				StartCoroutine(updateBlowAfter(walkAni.length / 2f));
		}
		
		private IEnumerator checkIfStillBlockedBlow() {
				yield return new WaitForSeconds(0.6f);
				// The poll ends once blocked is cleared, which createWind does, or once a single
				// updateBlow succeeds.
				if (blocked) {
						if (!updateBlow(false)) {
								StartCoroutine(checkIfStillBlockedBlow());
						}
				}
		}
		
		private IEnumerator updateBlowAfter(float waitTime) {
				yield return new WaitForSeconds(waitTime);
				updateBlow(false);
		}
		
		public override void onBeginFalling() {
				deleteWind(false);
		}
		
		private bool updateBlow(bool afterReset) {
				bool isBlowing = false;
				// Off a tile (for example while falling) nothing changes and false is returned.
				if (isOnTile()) {
						isBlowing = freeForBlow(afterReset);
						if (isBlowing) {
								createWind(!afterReset);
								ani.Play(idleCanBlowAni.name);
						} else {
								// The blocked flag keeps a second poll from starting while one is
								// already running.
								if (!blocked) {
										blocked = true;
										deleteWind(true, afterReset);
										StartCoroutine(checkIfStillBlockedBlow());
								}
								ani.Play(idleCanNotBlowAni.name);
						}
				}
				return isBlowing;
		}
		
		private void deleteWind(bool playBlockedAni, bool useFading) {
				blowing = false;
				currentPlayersInBlow = 0;
				for (int i = windPartList.Count-1; i >= 0; i--) {
						// Each part is moved to the blower's parent before fadeOutAndKill, so
						// parts that are still fading no longer follow the blower.
						windPartList[i].transform.parent = transform.parent;
						Wind wind = windPartList[i].GetComponent(typeof(Wind)) as Wind;
						wind.fadeOutAndKill(useFading);
				}
				windPartList.Clear();
				if (playBlockedAni) {
						ani.Play(idleCanNotBlowAni.name);
				}
		}
		
		private void deleteWind(bool playBlockedAni) {
				deleteWind(playBlockedAni, true);
		}
				
		private void createWind(bool useFading) {
				// Ends any pending poll, delayed update or blow-sound loop, so only the sound loop
				// started at the end of this method runs.
				StopAllCoroutines();
				startDefaultCoroutines();
				blocked = false;
				// The old column is removed without fading before the new one is built.
				deleteWind(false, false);
				blowing = true;
				int maxParts = 0;
				int WindStartTileY = Mathf.RoundToInt(GM.getTileCoords(transform.position).y);
				// Example: with TILES_Y = 10 and the blower at row 3, maxParts is 6; the check
				// runs after a part is made, so the seventh part ends the loop.
				maxParts = GameManager.TILES_Y - WindStartTileY - 1;
				// Makes sure the wind stays within the boundaries of the level.
				if (maxParts < 0) {
						maxParts = 0;
				}
				int blowerPartCount = 0;
				bool solidReached = false;
				while(!solidReached) {
						blowerPartCount++;
						Vector3 pos = new Vector3(transform.position.x, transform.position.y + GameManager.TILE_SIZE * blowerPartCount, transform.position.z + 2);
						GameObject blowerPartNewObj = Instantiate(windPartPrefab, pos, Quaternion.identity) as GameObject;
						blowerPartNewObj.transform.parent = transform;
						Wind windScript = blowerPartNewObj.GetComponent<Wind>();
						windScript.setBlowFather(this);
						if (useFading == false) {
								windScript.setFadeIn(true);
						}
						windPartList.Add(blowerPartNewObj);
						// check if wind part is on solid tile
						int layerMask = 1 << GameManager.LAYER_SOLID;
						// Each new part looks upward on the solid layer only. A solid scene object
						// within one tile stops the column, players let it pass, and any other
						// solid actor stops it only when it is within one tile.
						if (Physics.Raycast(blowerPartNewObj.transform.position, Vector3.up, out hit, Mathf.Infinity, layerMask)) {
								float distance = hit.distance;
								Actor actor = hit.collider.gameObject.GetComponent<Actor>();
								SceneObject sceneObject = hit.collider.gameObject.GetComponent<SceneObject>();
								if (sceneObject != null && actor == null) {
										if (sceneObject.isSolid && distance <= GameManager.TILE_SIZE) {
												solidReached = true;
										}
								}
								if (actor != null) {
										if (actor.isSolid) {
												if (actor.type == SceneObject.Type.HATE || actor.type == SceneObject.Type.LOVE) {
														// nothing, the wind goes through players
												} else if (distance <= GameManager.TILE_SIZE) {
														// but only if next to each other, not in distance
														solidReached = true;
												}
										}
								}
						}
						if (blowerPartCount > maxParts) {
								solidReached = true;
						}
						// Hard cap so that the loop always ends.
						if (blowerPartCount > 1000) {
								solidReached = true;
								Debug.LogWarning("wind pillar creation was skipped, abnormal distance detected!");
						}
				}
				// start blow sound
				StartCoroutine(playBlowSound(0));
		}
		
		private IEnumerator playBlowSound(float waitTime) {
				yield return new WaitForSeconds(waitTime);
				if(!isDisappeared() && isBlowing() && blowingSounds.Length > 0) {
						int blowSoundNr = Random.Range(0, blowingSounds.Length);
						playSound(blowingSounds[blowSoundNr]);
						// Repeats once per idle animation cycle, e.g. length 1.2 at speed 2 gives
						// a sound every 0.6 s, for as long as the blower is visible and blowing.
						StartCoroutine(playBlowSound(idleCanBlowAni.length / idleCanBlowAni.speed));
				}
		}
		
		private bool freeForBlow(bool afterReset) {
				// After a reset the saved flag decides, with no raycast.
				if (afterReset) {
						return blowing;
				}
				if (isDisappeared()) {
						return false;
				}
				
				// The ray has no layer mask or length limit. No hit, or a hit on something that is
				// not solid, leaves the blower free.
				if (Physics.Raycast(transform.position, checkDir, out hit)) {
						float distance = hit.distance;
						Actor actor = hit.collider.gameObject.GetComponent<Actor>();
						SceneObject sceneObject = hit.collider.gameObject.GetComponent<SceneObject>();
						if (sceneObject != null && sceneObject.isSolid) {
								if (actor != null) {
										// A player directly above is allowed only when
										// getActorsInBlow finds fewer than maxAllowedPlayersInBlow
										// actors above it.
										if (actor.type == SceneObject.Type.HATE || actor.type == SceneObject.Type.LOVE) {
												currentPlayersInBlow = getActorsInBlow();
												if (currentPlayersInBlow < maxAllowedPlayersInBlow) {
														return true; 
												} else {
														return false;
												}
										}
								} else {
										// A solid object that is not an actor blocks only when it
										// is closer than one tile.
										if (distance >= GameManager.TILE_SIZE) {
												return true;
										}
								}
								// Any other solid actor blocks at any distance.
								return false;
						}
				}
				return true;
		}
		
		public bool isBlowing() {
				return blowing;
		}
		
		private int getActorsInBlow() {
				int playersCount = 0;
				bool upWard = true;
				// Rays start one tile up and go upward. Each player adds 1 and keeps the scan
				// climbing. Any other solid actor adds 10, which is enough to exceed the limit and
				// stop the scan.
				int i = 1;
				while(upWard) {
						upWard = false;
						Vector3 checkPos = new Vector3(transform.position.x, transform.position.y + GameManager.TILE_SIZE * i, transform.position.z);
						if (Physics.Raycast(checkPos, checkDir, out hitTwo)) {
								Actor actor = hitTwo.collider.gameObject.GetComponent<Actor>();
								SceneObject sceneObject = hitTwo.collider.gameObject.GetComponent<SceneObject>();
								if (sceneObject != null && sceneObject.isSolid && actor != null) {
										if (actor.type == SceneObject.Type.HATE || actor.type == SceneObject.Type.LOVE) {
												playersCount++;
												upWard = true;
										}
										if (actor.type != SceneObject.Type.HATE && actor.type != SceneObject.Type.LOVE) {
												playersCount = playersCount + 10;
										}
								}
						}
						i++;
						if (i > 1000) {
								upWard = false;
						}
				}
				return playersCount;
		}
		
		#region IWindListener
		public void addActor(Actor actor) {
				bool blockRestart = false;
				// A second player in the column (count 2 > 1), or any non-player, blocks the
				// column and starts polling.
				if (actor.type == SceneObject.Type.HATE || actor.type == SceneObject.Type.LOVE) {
						currentPlayersInBlow++;
				} else {
						blockRestart = true;
				}
				if (currentPlayersInBlow > maxAllowedPlayersInBlow) {
						blockRestart = true;
				}
				if (blockRestart) {
						blocked = true;
						StartCoroutine(checkIfStillBlockedBlow());
						deleteWind(true);
				}
		}
		
		public void removeActor(Actor actor) {
				currentPlayersInBlow--;
		}
		#endregion
		
		#region memento interface
		public override State generateNewState() {
				State state = base.generateNewState();
				state.customBoolA = isBlowing();
				return state;
		}
		
		public override void resetToState(State resetState) {
				// The base state is restored first, so isDisappeared reflects the restored state.
				// updateBlow(true) then rebuilds the column exactly as saved, and a disappeared
				// blower drops its parts without fading.
				base.resetToState(resetState);
				blowing = resetState.customBoolA;
				if (!isDisappeared()) {
						updateBlow(true);
				} else {
						deleteWind(false, false);
				}
		}
		#endregion
}
