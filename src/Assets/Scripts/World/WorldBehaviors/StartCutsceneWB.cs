/*
 * Starts a cutscene in one of two exclusive modes. With no trigger building, it starts on
 * interaction, optionally turning the character toward the object first. With a trigger building,
 * it starts when that building is exited and the inherited conditions pass.
 */
using UnityEngine;

public class StartCutsceneWB : WorldBehavior
{	
	//--------------------------------------------------------------------------
	// PROPERTIES
	//--------------------------------------------------------------------------
	
	public BuildingWB triggerBuilding;
	public Cutscene cutscene;
	public bool faceToward;
	
	//--------------------------------------------------------------------------
	// PRIVATE METHODS
	//--------------------------------------------------------------------------
	
	protected override void OnStart()
	{
		if(triggerBuilding != null)
			triggerBuilding.BuildingExitedEvent += OnBuildingExited;
	}

	protected override void OnCharacterInteract(Character character)
	{
		// A trigger building turns off interaction as a way to start the cutscene.
		if(triggerBuilding != null)
			return;
		
		if(faceToward)
			character.FaceTowards(transform.position, true, true);
		
		if(cutscene != null)
			Game.Session.Cutscenes.StartCutscene(cutscene);
	}
	
	private void OnBuildingExited(BuildingWB building)
	{
		// The conditions are checked on each exit, so the cutscene can start again on every exit
		// that meets them.
		if(Game.Session.Logic.IsConditionListMet(conditions, orCheck) && cutscene != null)
			Game.Session.Cutscenes.StartCutscene(cutscene);
	}
	
	//--------------------------------------------------------------------------
	// DESTRUCTOR
	//--------------------------------------------------------------------------

	protected override void Destructor()
	{
		if(triggerBuilding != null)
			triggerBuilding.BuildingExitedEvent -= OnBuildingExited;
	}
}
