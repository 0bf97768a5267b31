/*
 * A scene exit and arrival point. Interacting freezes the character, starts travel to the
 * destination scene and target, and plays a sound. CharacterArrival moves an arriving character to
 * the spawn point and can set which way it faces. The waypoint can be closed at start when its
 * conditions fail.
 */
using UnityEngine;

public class WaypointWB : WorldBehavior
{
	#region Fields

	public string destinationSceneName;
	public string destinationTargetName;

	public bool fadeBgMusic;

	public bool disableOnConditions;

	public Vector2 spawnOffset = new Vector2(0f, 0f); // So a player will be offset from the marker when loading in
	
	public bool directionHorizontal;
	public WorldDirection spawnDirectionHorizontal = WorldDirection.EAST; // The direction where the player will be looking when arriving
	
	public bool directionVertical;
	public WorldDirection spawnDirectionVertical = WorldDirection.SOUTH; // The direction where the player will be looking when arriving
	
	public AudioClipVolPit sfxTravel;

	#endregion

	#region Logic

	/// <summary>
	/// Conditions are checked only here at start; a later change in them doesn't reopen the
	/// waypoint.
	/// </summary>
	protected override void OnStart()
	{
		// Conditions
		if (disableOnConditions && !Game.Session.Logic.IsConditionListMet(conditions, orCheck))
			canInteract = false;
	}

	protected override void OnCharacterInteract(Character character)
	{
		character.FreezeMovement();
		Game.Session.World.TravelToScene(destinationSceneName, destinationTargetName, fadeBgMusic, true);
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxTravel);
	}

	public void CharacterArrival(Character character)
	{
		character.transform.position = GetSpawnPosition();

		if (directionHorizontal)
			character.SetHorizontalDirection(spawnDirectionHorizontal, true);

		if (directionVertical)
			character.SetVerticalDirection(spawnDirectionVertical);
	}

	/// <summary>
	/// The secondary spot is nudged a quarter unit against each facing that is enabled. For
	/// example, facing east and south gives (-0.25, +0.25).
	/// </summary>
	public Vector3 GetSpawnPosition(bool secondary = false)
	{
		Vector3 secPos = Vector2.zero;

		if (secondary)
		{
			if (directionHorizontal)
			{
				if (spawnDirectionHorizontal == WorldDirection.EAST)
					secPos += Vector3.left * 0.25f;
				else
					secPos += Vector3.right * 0.25f;
			}

			if (directionVertical)
			{
				if (spawnDirectionVertical == WorldDirection.SOUTH)
					secPos += Vector3.up * 0.25f;
				else
					secPos += Vector3.down * 0.25f;
			}
		}

		// spawnOffset shifts only x and y; z stays at the marker's z.
		return new Vector3(transform.position.x + spawnOffset.x, transform.position.y + spawnOffset.y, transform.position.z) + secPos;
	}

	#endregion

	#region Destruction

	protected override void Destructor()
	{
	}

	#endregion
}
