/*
 * One actor's saved snapshot; customBoolA holds each subclass's own flag.
 */
using UnityEngine;
using System.Xml.Serialization;

[SerializeField]
public class State
{
	public Vector3 lastOnTilePos = Vector3.zero;
	public ActorDirection direction;
	public bool disappeared;
	public bool customBoolA;
}
