using UnityEngine;

// class to track tile reservations
[System.Serializable]
public class TileReservation
{
	public Vector2 tileCoords;
	public SceneObject reserver;
}
