using UnityEngine;
using System.Xml.Serialization;

/// <summary>
/// Walks a whole level width toward (or, on hate talk, away from) the talker and keeps going until
/// movement stops; a reset cannot rewind a started run.
/// </summary>
public class Ambitious : Actor, IActorMovementListener {
		
		private bool runningOrFalling = false;
		private bool running = false;
		private bool isFallenEndless = false;
		private Vector3 beforeRunPos = Vector3.zero;
		private Vector3 runTarget = Vector3.zero;
		
		public override void starting() {
				base.starting();
				registrateAsMovementListener(this);
		}
		
		public override void listen(Talk.TalkType talkType, GameObject talkerObj) {
				if (!running) {
						int dirX = 1; // 1 = right, -1 = left
						if (transform.position.x < talkerObj.transform.position.x) {
								dirX = 1;
						} else {
								dirX = -1;
						}
						if (talkType == Talk.TalkType.HATE_TALK) {
							dirX = dirX * -1;
						}
						beforeRunPos = new Vector3(transform.position.x, transform.position.y, transform.position.z);
						running = true;
						handleFlipping(dirX, false);
						// Target is TILES_X tiles away, far enough to cross any level, so the run
						// ends only where moveTo stops it.
						runTarget = new Vector3(transform.position.x + GameManager.TILE_SIZE * dirX * GameManager.TILES_X, transform.position.y, transform.position.z);
						tryRun(runTarget, false);
				}
		}
		
		private void tryRun(Vector3 newRunTarget, bool isReset) {
				// moveTo returns false when no step could start; the walk animation then plays, but
				// not during a reset.
				if (!moveTo(newRunTarget, true)) {
						if (walkAni != null && !isReset) {
								ani.Play(walkAni.name);
						}
				}
		}

		#region interface IActorMovementListener
		public void onMovingFinished(Actor actor, Vector3 newPosition) {
				running = false;
		}
		
		public void onFinishedTileMove(Actor actor, Vector3 newPosition) {	
		}
		#endregion
		
		/// <summary>
		/// Once running, falling or fallen off has been seen, runningOrFalling latches true, and
		/// every later snapshot saves the pre-run position.
		/// </summary>
		public override State generateNewState() {
				State state = base.generateNewState();
				if (!runningOrFalling) {
						if (running || isActorFalling() || isFallenEndless) {
								runningOrFalling = true;
						}
				}
				if (runningOrFalling) {
						state.lastOnTilePos = beforeRunPos;
				}
				state.customBoolA = runningOrFalling;
				return state;
		}
		
		public override void resetToState(State resetState) {
				runningOrFalling = resetState.customBoolA;
				// A saved running state leaves the actor where it is; only a saved idle state
				// restores position and clears the run flags.
				if (runningOrFalling) {
				} else {
						base.resetToState(resetState);
						runningOrFalling = false;
						running = false;
						isFallenEndless = false;
				}
		}
		
		public override void hasFallenEndless() {
				base.hasFallenEndless();
				isFallenEndless = true;
		}
}
