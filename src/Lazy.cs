/*
 * Moves one tile toward the talker, or away from it on hate talk, and faces that way. When the
 * step cannot start, it plays the walk animation in place.
 */
using UnityEngine;
using System.Xml.Serialization;

public class Lazy : Actor {
		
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
				handleFlipping(dirX, false);
				if (!moveTo(new Vector3(transform.position.x + GameManager.TILE_SIZE * dirX, transform.position.y, transform.position.z), true)) {
						ani.Play(walkAni.name);
				}
		}
}
