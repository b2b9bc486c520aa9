using UnityEngine;
using System;


[Serializable]
public class Action {
	public string name;//!< The data that the characters will use to perform the Action
	public ActionType actionType = ActionType.MISC;//!< Idetifies the type of Action to be performed
	//!< Gibt der Aktion einen bestimmten Aktionstyp

	public enum ActionType {
		WALK = 0,
		FLY = 1,
		TALK = 2,
		FALL = 3,
		FALL_TO_DEATH = 4,
		TELEPORT = 5,
		MISC = 6,
		CLIMB = 7
	}
}
