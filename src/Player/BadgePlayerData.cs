/*
 * Holds one badge's progress for the player and converts it to and from BadgeSaveData for saving
 * and loading.
 */
using UnityEngine;

public class BadgePlayerData  {
	public BadgeDefinition 	badgeDefinition;
	public int				badgeStatus;
	public bool				fullyEarned;
	
	public BadgePlayerData (BadgeSaveData badgeSaveData = null) {
		if (badgeSaveData != null) {
			ReadData(badgeSaveData);
		}
	}
	
	public void ReadData (BadgeSaveData badgeSaveData) {
		// An id of -1 in the save data stands for "no badge definition", and WriteData writes -1
		// when the definition is null, so a round trip keeps the null.
		if (badgeSaveData.badgeId != -1) {
			badgeDefinition = Game.Data.Badges.Get (badgeSaveData.badgeId);
		} else {
			badgeDefinition = null;
		}

		badgeStatus = badgeSaveData.badgeStatus;
		fullyEarned = badgeSaveData.fullyEarned;
	}
	
	public BadgeSaveData WriteData () {
		BadgeSaveData badgeSaveData = new BadgeSaveData();
		if (badgeDefinition != null) {
			badgeSaveData.badgeId = badgeDefinition.id;
		} else {
			badgeSaveData.badgeId = -1;
		}
		badgeSaveData.badgeStatus = badgeStatus;
		badgeSaveData.fullyEarned = fullyEarned;
		
		return badgeSaveData;
	}
}
