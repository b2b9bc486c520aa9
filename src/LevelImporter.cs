/*
 * Declares an empty component with no members, so it does nothing.
 */
using UnityEngine;

public class LevelImporter : MonoBehaviour {
	
}
