using UnityEngine;

public class Waypoint : MonoBehaviour
{
	public delegate void WaypointDelegate(Waypoint waypoint);
	public event WaypointDelegate WaypointEnterEvent;

	public string destinationSceneName; // Travel here when the player walks in (none: spawn target only)
	public string destinationTargetName;
	public bool fadeBgMusic;

	public Vector2 spawnOffset = new Vector2(0f, 0f); // So a player will be offset from the marker when loading in

	public bool directionHorizontal;
	public WorldDirection spawnDirectionHorizontal = WorldDirection.EAST; // The direction where the player will be looking when arriving

	public bool directionVertical;
	public WorldDirection spawnDirectionVertical = WorldDirection.SOUTH;

	void OnTriggerEnter2D(Collider2D other)
	{
		// Must be the player
		Character character = other.GetComponent<Character>();
		if (character == null || character != Game.Session.playerAvatar.character)
		{
			return;
		}

		if (WaypointEnterEvent != null)
		{
			WaypointEnterEvent(this);
		}

		if (!StringUtils.IsEmpty(destinationSceneName))
		{
			Game.Session.World.TravelToScene(destinationSceneName, destinationTargetName, fadeBgMusic, true);
		}
	}

	public void CharacterArrival(Character character)
	{
		character.transform.position = GetSpawnPosition();

		if (directionHorizontal)
			character.SetHorizontalDirection(spawnDirectionHorizontal, true);

		if (directionVertical)
			character.SetVerticalDirection(spawnDirectionVertical);
	}

	public Vector3 GetSpawnPosition(bool secondary = false)
	{
		Vector3 secPos = Vector3.zero;

		// Followers arrive a step behind the facing direction
		if (secondary)
		{
			if (directionHorizontal)
				secPos += (spawnDirectionHorizontal == WorldDirection.EAST ? Vector3.left : Vector3.right) * 0.25f;

			if (directionVertical)
				secPos += (spawnDirectionVertical == WorldDirection.SOUTH ? Vector3.up : Vector3.down) * 0.25f;
		}

		return new Vector3(transform.position.x + spawnOffset.x, transform.position.y + spawnOffset.y, transform.position.z) + secPos;
	}
}
