/*
 * Stands in for a scene object of a given type and spawns the real one at its transform. Types
 * listed in useBeamAniList wait for the INGAME state and spawn a Beam first. They are staggered by
 * their index in that list and appear halfway through the beam. Other types are replaced in Start
 * and then destroyed. Beam placeholders stay with their collider off, become replaceable again on
 * RESTART, and are destroyed on CLEAN_UP.
 */
using UnityEngine;
using System.Collections;

using System;

public class Placeholder : MonoBehaviour, GameStateListener {
		public static float beamZPosition = -50f; // the better location, both love and hate beam are inside above this one
		private GameManager GM;
		public SceneObject.Type type;
		private bool killed = false;
		private bool replaced = false;
		private SceneObject.Type[] useBeamAniList = new SceneObject.Type[] {SceneObject.Type.LOVE, SceneObject.Type.HATE, SceneObject.Type.RED_BUTTON};

		void Start () {
			GM = FindObjectOfType(typeof(GameManager)) as GameManager;
			GM.RegisterGameStateListener(this);
			// The replaced check keeps a placeholder from spawning its object twice.
			if(!usesBeam() && !replaced) {
				createRealObject(false);
			}
		}
		
		#region listener interfaces
		public void OnGameStateChanged(GameManager.GameState gameState) {
				if (gameState == GameManager.GameState.INGAME && usesBeam() && !replaced) {
						StartCoroutine(createRealObjectAfterBeamEffekt());
				}
		}

		public void OnLevelStateChanged(GameManager.LevelState levelState) {
				if (levelState == GameManager.LevelState.CLEAN_UP) {
						GM.UnregisterGameStateListener(this);
						kill();
				}
				if (levelState == GameManager.LevelState.RESTART) {
						// On RESTART only beam placeholders are made ready again;
						// OnGameStateChanged then replays their beam.
						if (gameObject != null) {
								if (usesBeam()) {
										replaced = false;
										collider.enabled = true;
								}
						}
				}
		}
		#endregion
		
		private IEnumerator createRealObjectAfterBeamEffekt() {
				GameObject beamObj = GM.getSceneObjectInstance(SceneObject.Type.BEAM, transform.position, transform.rotation);
				beamObj.transform.parent = transform.parent;
				beamObj.transform.position = new Vector3(transform.position.x,transform.position.y,beamZPosition);
				Beam beamScript = beamObj.GetComponent<Beam>();
				float beamTime = beamScript.getBeamAniLenght();
				int beamOrderNr = getBeamOrderNr();
				// Example: HATE has index 1, so with a beam length of 0.8 s the beam starts at 0.8
				// s and the object appears 0.4 s later.
				yield return new WaitForSeconds(beamTime * beamOrderNr);
				beamScript.startBeam();
				yield return new WaitForSeconds(beamTime / 2f);
				createRealObject(true);
		}
		
		private void createRealObject(bool isBeamObject) {
				GameObject newSceneObject = GM.getSceneObjectInstance(type, transform.position, transform.rotation);
				if (newSceneObject != null) {
					newSceneObject.transform.parent = transform.parent;
					SceneObject placeholderSceneObject = GetComponent<SceneObject>();
					SceneObject newObjSceneObject = newSceneObject.GetComponent<SceneObject>();
					// The new object takes its parameters from the placeholder's own SceneObject.
					newObjSceneObject.adoptParameters(placeholderSceneObject);
					if (isBeamObject) {
						GM.registerBeamObject(newObjSceneObject);
					}
				} else {
						Debug.LogWarning("Placeholder: prefab for actor "+type+" could not be found!");
				}
				// Runs even when no prefab was found, so GM is still told that this placeholder
				// has finished.
				replacingDone();
				if(!usesBeam()) {
					kill();
				}
		}
		
		public bool usesBeam() {
				foreach(SceneObject.Type t in useBeamAniList) {
						if (type == t) {
								return true;
						}
				}
				return false;
		}
		
		private int getBeamOrderNr() {
				for (int i = 0; i <= useBeamAniList.Length; i++) {
					if(useBeamAniList[i] == type) {
						return i;
					}
				}
				return 0;
		}
		
		private void replacingDone() {
				replaced = true;
				GM.placeholderFinished(this);
				// The collider is turned off, so a beam placeholder that stays in the scene no
				// longer takes part in collisions.
				if (collider) {
						collider.enabled = false;
				}
		}

		private void kill() {
			killed = true;
			GM.UnregisterGameStateListener(this);
			Destroy(gameObject);
		}
		
		public bool isKilled() {
			return killed;
		}
		
		public bool isReplaced() {
			return replaced;
		}

		/// <summary>
		/// Serializable lets Unity show prefab and type pairs of this kind in the inspector.
		/// </summary>
		[Serializable]
		public class PlaceholderOption
		{
				public GameObject prefab;
				public SceneObject.Type type;
		}
}
