/*
 * A block that breaks when it hears one of the talk types listed in reactingToTalkList and
 * breaking is enabled. It plays a random breaking animation and sound, then after a delay a
 * coroutine releases its reservations and turns off solidity and the collider. Talk only ever
 * breaks it. A reset can restore the unbroken state, which becomes solid again at once.
 */
using UnityEngine;
using System.Collections;
using System.Xml.Serialization;

public class Breakable : Actor {
	
		public exSpriteAnimClip[] idleUnbrockenAni;
		public exSpriteAnimClip[] breakingAni;
		private bool isBrocken;
	
		public Talk.TalkType[] reactingToTalkList;
		public AudioClip breakingSound;

		public bool breakingEnabled = true; // to allow disabeling / enabeling externally

		public override void listen(Talk.TalkType talkType, GameObject talkerObj) {
				if (breakingEnabled) {
						// The only change made here is to broken, so a block that is already
						// broken stays that way.
						bool newIsBrocken = isBrocken;
						foreach (Talk.TalkType tt in reactingToTalkList) {
								if (tt == talkType) {
										newIsBrocken = true;
										updateBrockenState(newIsBrocken);
										stateChanged();
										return;
								}
						}
				}
		}
		
		private void updateBrockenState(bool newIsBrocken) {
				// An unchanged state does nothing, so repeated talk does not replay the breaking
				// animation.
				if (newIsBrocken != isBrocken) {
						isBrocken = newIsBrocken;
						if (newIsBrocken) {
								// unsolid after some time, as unsolid need reservation
								StartCoroutine(makeUnsolidAfter(breakingAni.Length / 2f));
						} else {
								// Unbreaking, which happens only through a reset, restores
								// solidity and the collider straight away.
								setIsSolid(!newIsBrocken);
								// blocks must be invisible and like wall
								Debug.Log("collider.enabled = "+(!newIsBrocken));
								collider.enabled = !newIsBrocken;
						}
						ani.Stop();
						if (newIsBrocken) {
								ani.Play(breakingAni[Random.Range(0, breakingAni.Length)].name);
								if (breakingSound) {
									audio.PlayOneShot(breakingSound);
									}
						} else {
								ani.Play(defaultImageAni.name);
						}
				}
		}
		
		public override void playIdleAni() {
				if (!isBrocken && idleUnbrockenAni != null && idleUnbrockenAni.Length > 0) {
						ani.Play(idleUnbrockenAni[Random.Range(0, idleUnbrockenAni.Length)].name);
				}
		}
		
		private IEnumerator makeUnsolidAfter(float waitTime) {
				yield return new WaitForSeconds(waitTime);
				// A reset to the unbroken state meanwhile keeps the block solid.
				if (!isBrocken) yield break;
				clearReservations(false);
				setIsSolid(false);
				collider.enabled = false;
		}
		
		#region memento interface
		public override State generateNewState() {
				State state = base.generateNewState();
				state.customBoolA = isBrocken;
				return state;
		}
		
		public override void resetToState(State resetState) {
				log("resetToState "+resetState+" , "+gameObject);
				base.resetToState(resetState);
				ani.Stop();
				// The tile at the restored position is reserved again before the broken flag is
				// applied.
				updateTileReservation(transform.position);
				updateBrockenState(resetState.customBoolA);
		}
		#endregion
}
