/*
 * Switches between up, where it is solid and holds its tile, and down, where it is not solid and
 * its reservations are released. Hate talk sends it down, love talk sends it up, and other talk
 * leaves it as it is. Going up needs reserveTile to succeed, or it stays down. The saved state is
 * isDown.
 */
using UnityEngine;
using System.Xml.Serialization;

public class Scared : Actor {
	
		public exSpriteAnimClip[] idleUpAnis;
		public exSpriteAnimClip[] idleDownAnis;
		public exSpriteAnimClip goDownAni;
		public exSpriteAnimClip goUpAni;
		
		private bool isDown = false;
		
		public AudioClip goUpSound;
		public AudioClip goDownSound;

		public override void listen(Talk.TalkType talkType, GameObject talkerObj) {
				bool newIsDown = isDown;
				if (talkType == Talk.TalkType.HATE_TALK) {
						newIsDown = true;
				} else if (talkType == Talk.TalkType.LOVE_TALK) {
						newIsDown = false;
				}
				updateUpDown(newIsDown);
				// Called after every talk, even when nothing changed.
				stateChanged();
		}
		
		private void updateUpDown(bool newIsDown) {
				if (newIsDown != isDown) {
						if (newIsDown) {
								clearReservations(false);
								ani.Play(goDownAni.name);
								playSound(goDownSound);
						} else {
								// If the tile is already taken, the method returns before isDown
								// or solidity change.
								if (reserveTile(transform.position, false)) {
										playSound(goUpSound);
										ani.Stop();
										ani.Play(goUpAni.name);
								} else {
										Debug.LogWarning("Scared can't go up. Tile already occupied.");
										return;
								}
						}
						isDown = newIsDown;
						setIsSolid(!newIsDown);
				}
		}
		
		public override void playIdleAni() {
				if (isDown) {
						if (idleDownAnis != null && idleDownAnis.Length > 0) {
								ani.Play(idleDownAnis[Random.Range(0, idleDownAnis.Length)].name);
						}
				} else {
						if (idleUpAnis != null && idleUpAnis.Length > 0) {
								ani.Play(idleUpAnis[Random.Range(0, idleUpAnis.Length)].name);
						}
				}
		}
		
		#region memento interface
		public override State generateNewState() {
				State state = base.generateNewState();
				state.customBoolA = isDown;
				return state;
		}
		
		public override void resetToState(State resetState) {
				base.resetToState(resetState);
				if (ani != null) {
						ani.Stop();
				}
				if (resetState.customBoolA) {
						// Releases the tile even when the actor is already down, because
						// updateUpDown does nothing when the state is unchanged.
						clearReservations(false);
				}
				updateUpDown(resetState.customBoolA);
		}
		#endregion
}
