using UnityEngine;

// Per-scene debug settings
public class WorldDebug : MonoBehaviour
{
	public string playerSpawnTarget; // Spawn at this target when arriving without one
	public Waypoint playerSpawnWaypoint; // Spawn at this waypoint when arriving from a save
	public bool freezeGameClock;
	public bool instantPuzzles; // Puzzles solve on any move
	public bool characterPreviewMode; // Characters other than the player keep their scene pose

	public bool IsCharacterPreviewMode(Character character)
	{
		return characterPreviewMode && (Game.Session.playerAvatar == null || character != Game.Session.playerAvatar.character);
	}
}
