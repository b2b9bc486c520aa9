public enum ActorDirection {RIGHT, LEFT}

public enum ActorFlyDirection {UP, DOWN}

/// <summary>
/// NOTHING has value 0, so it is the default of an unset field.
/// </summary>
public enum WayBlockedByType {
	NOTHING,
	FALL_ONE,
	FALL_DEEP,
	FALL_ENDLESS,
	SCENE_OBJECT,
	RESERVED_TILE,
	BLOWED_TILE,
	TARGET_REACHED
}
