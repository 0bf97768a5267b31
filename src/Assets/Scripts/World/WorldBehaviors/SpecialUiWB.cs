/*
 * Interacting turns the character toward this object and opens the SPECIAL UI mode with the
 * configured prefab.
 */
using UnityEngine;

public class SpecialUiWB : WorldBehavior
{	
	//--------------------------------------------------------------------------
	// PROPERTIES
	//--------------------------------------------------------------------------
	
	public UiSpecial specialUiPrefab;
	
	//--------------------------------------------------------------------------
	// PRIVATE METHODS
	//--------------------------------------------------------------------------

	protected override void OnCharacterInteract(Character character)
	{
		character.FaceTowards(transform.position, true, true);
		Game.Session.gameCanvas.ActivateUi(UiMode.SPECIAL, specialUiPrefab);
	}
}
