/*
 * Saved state, clock timestamp and position for one world object, keyed by uId.
 */
using UnityEngine;

[System.Serializable]
public class DebugProfileSaveFileWorldObject
{
	public string uId;
	public int state;
	public int secondaryState = -1;
	public int clockTimestamp;
	public Vector2 position;
}
