/*
 * A mushroom tied to a collectable item. Init must be called before the player enters or collects,
 * since both paths use _shroomsLogic. If the smell character is following, entering shows the
 * description as a paper-style player line and turns the player toward it. When the player
 * collects a toxic one, the item definition is cleared and the logic is told this mushroom's
 * index.
 */
using UnityEngine;

public class SmellshroomWB : WorldBehavior
{
	//--------------------------------------------------------------------------
	// PROPERTIES
	//--------------------------------------------------------------------------
	
	public CollectableWB collectable;
	
	/// <summary>
	/// Write-only, and set from outside before collection so SetToxicCollected reports the right
	/// mushroom.
	/// </summary>
	public int shroomsIndex { set { _shroomsIndex = value; } }
	
	private int _shroomsIndex;
	private SmellshroomsLogic _shroomsLogic;
	private string _description;
	private bool _isNonToxic;
	
	private Character _smellCharacter;
	
	//--------------------------------------------------------------------------
	// SETUP
	//--------------------------------------------------------------------------
	
	protected override void OnStart()
	{
		collectable.CollectEvent += OnCollect;
	}
	
	//--------------------------------------------------------------------------
	// PUBLIC METHODS
	//--------------------------------------------------------------------------
	
	public void Init(SmellshroomsLogic logic, string desc, bool nonToxic)
	{
		_shroomsLogic = logic;
		_description = desc;
		
		// Counts as non-toxic only if the smell character is following when Init runs.
		_isNonToxic = nonToxic && Game.Session.Player.IsFollowCharacter(_shroomsLogic.smellCharacterDefinition);
	}
	
	private void OnCollect(bool characterIsPlayer)
	{
		// Pickups by non-players and non-toxic pickups leave the item and the logic untouched.
		if(!characterIsPlayer || _isNonToxic)
			return;

		collectable.itemDefinition = null;
		_shroomsLogic.SetToxicCollected(_shroomsIndex);
	}

	protected override void OnCharacterEnter(Character character)
	{
		if(character != Game.Session.playerAvatar.character || !Game.Session.Player.IsFollowCharacter(_shroomsLogic.smellCharacterDefinition))
			return;

		_smellCharacter = character;

		Game.Session.playerAvatar.character.FaceTowards(collectable.transform.position, true, true);
		// Once the game unpauses after the dialog line, the stored character's movement is
		// released and the reference is cleared.
		Game.Session.GameUnpauseEvent += OnGameUnpaused;
		
		GameActionDialogLine dialogAction = new GameActionDialogLine();
		dialogAction.speaker = GameActionDialogLine.SPEAKER_PLAYER;
		dialogAction.textContent = _description;
		dialogAction.styleType = UiDialogBoxStyleType.PAPER;
		
		Game.Session.Dialog.PlayLine(Game.Session.playerAvatar.character.definition, -1, _shroomsLogic.smellCharacterDefinition, -1, dialogAction);
	}
	
	private void OnGameUnpaused()
	{
		Game.Session.GameUnpauseEvent -= OnGameUnpaused;

		_smellCharacter.UnfreezeMovement();
		_smellCharacter = null;
	}
	
	//--------------------------------------------------------------------------
	// DESTRUCTOR
	//--------------------------------------------------------------------------

	protected override void Destructor()
	{
		collectable.CollectEvent -= OnCollect;
		// Also removes the unpause handler in case the object is destroyed while a line is still
		// showing.
		Game.Session.GameUnpauseEvent -= OnGameUnpaused;
	}
}
