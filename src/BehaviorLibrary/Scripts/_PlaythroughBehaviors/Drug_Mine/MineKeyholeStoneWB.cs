/*
 * Runs one keyhole stone of a key puzzle: the player takes a key out or inserts one from the
 * inventory. The persisted state is 1 for an empty keyhole, 2 for a keyhole holding a key and 3
 * for solved, and secondaryState holds the key's index in keyItemDefinitions, or -1 when the
 * keyhole is empty. After every insert, the saved data of all keyholes in keyholeUniqueIds is
 * checked, and when each holds its matching key they are all marked solved and the solved cutscene
 * starts. Refresh maps the state to the key sprite, the interaction names and interactability.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
public class MineKeyholeStoneWB : WorldBehavior
{
	// Public delegates.
	public delegate void MineKeyholeStoneWBDelegate(MineKeyholeStoneWB mineKeyholeStone);
	
	// Public events.
	public event MineKeyholeStoneWBDelegate MineKeyholeStoneChangedEvent;
	
	// Constants.
	private const string GLOBAL_FLAG_DRUG_MINE_COMPLETE = "drug_mine_complete";
	private const string GRAB_ANIM_TRIGGER = "grab";
	
	// Public.
	public ItemRecipientWB itemRecipient;
	public WorldObject key;
	/// <summary>
	/// Key order matters: the keyhole at position a in keyholeUniqueIds is solved by the key at
	/// index a here, and keySprites uses the same indices.
	/// </summary>
	public List<ItemDefinition> keyItemDefinitions;
	public ItemDefinition initialKeyItem;
	public Sprite[] keySprites;
	/// <summary>
	/// Ids of every keyhole in the puzzle, in the order that matches keyItemDefinitions.
	/// </summary>
	public string[] keyholeUniqueIds;
	public Cutscene solvedCutscene;
	public AudioClipVolPit sfxInsertKey;
	
	private Sequence _animSequence;
	
	
	// ----------------------------------------------
	// Init
	// ----------------------------------------------
	protected override void OnStart()
	{
		// First launch.
		if (worldObject.playerData.state == 0)
		{
			// A new stone starts holding its initial key, stored as the key's index.
			worldObject.playerData.UpdateState(2, transform.position);
			worldObject.playerData.secondaryState = keyItemDefinitions.IndexOf(initialKeyItem);
		}
		
		// Keyhole solved already.
		if (worldObject.playerData.state != 3 && Game.Session.Player.GetGlobalFlag(GLOBAL_FLAG_DRUG_MINE_COMPLETE) == 0)
			worldObject.playerData.UpdateState(3, transform.position);
		
		Refresh();
		itemRecipient.ItemsReceivedEvent += OnItemsReceived;
	}
	
	private void Refresh(bool animate = false)
	{
		switch (worldObject.playerData.state)
		{
			// Initial state.
			case 0:
				break;
			
			// Keyhole has no key.
			case 1:
				key.spriteRenderer.color = ColorUtils.ColorAlpha(key.spriteRenderer.color, 0f);
				// An empty keyhole only offers the alternate "INSERT" action, which hands items to
				// itemRecipient.
				worldObject.interactionName = string.Empty;
				worldObject.altInteractionName = "INSERT";
				canInteract = true;
				break;
			
			// Keyhole has key but not solved.
			case 2:
				key.spriteRenderer.sprite = keySprites[worldObject.playerData.secondaryState];
				key.spriteRenderer.color = ColorUtils.ColorAlpha(key.spriteRenderer.color, 1f);
				worldObject.interactionName = "TAKE";
				worldObject.altInteractionName = string.Empty;
				canInteract = true;
				break;
			
			// Puzzle solved.
			case 3:
				key.spriteRenderer.sprite = keySprites[worldObject.playerData.secondaryState];
				key.spriteRenderer.color = ColorUtils.ColorAlpha(key.spriteRenderer.color, 1f);
				worldObject.interactionName = string.Empty;
				worldObject.altInteractionName = string.Empty;
				canInteract = false;
				break;
		}
		
		// Both player actions pass true here, adding a 0.3 s wobble with interaction blocked until
		// OnAnimationComplete.
		if (animate)
		{
			canInteract = false;
			
			TweenUtils.KillSequence(_animSequence, false, true);
			
			_animSequence = DOTween.Sequence().OnComplete(OnAnimationComplete);
			_animSequence.Insert(0f, transform.DOScale(Vector3.Scale(new Vector3(0.95f, 1.1f, 1f), origScale), 0.1f).SetEase(Ease.OutSine));
			_animSequence.Insert(0.1f, transform.DOScale(Vector3.Scale(new Vector3(1.05f, 0.975f, 1f), origScale), 0.1f).SetEase(Ease.InOutSine));
			_animSequence.Insert(0.2f, transform.DOScale(Vector3.Scale(Vector3.one, origScale), 0.1f).SetEase(Ease.InSine));
			_animSequence.Play();
		}
	}
	
	protected override void OnCharacterInteract(Character character)
	{
		// Taking a key is only allowed while the keyhole holds one.
		if (worldObject.playerData.state != 2)
			return;
		
		canInteract = false;
		character.FaceTowards(transform.position);
		character.AnimationTrigger(GRAB_ANIM_TRIGGER);
		character.AnimationStepEvent += OnAnimationStepEvent;
	}
	
	private void OnAnimationStepEvent(Character character)
	{
		character.AnimationStepEvent -= OnAnimationStepEvent;
		
		// The key is given at the grab's step event, and the handler removes itself so this
		// happens once per grab.
		Game.Session.Player.AddInventoryItem(keyItemDefinitions[worldObject.playerData.secondaryState]);
		worldObject.playerData.UpdateState(1, transform.position);
		// -1 marks the empty keyhole.
		worldObject.playerData.secondaryState = -1;
		
		Refresh(true);
		
		if (MineKeyholeStoneChangedEvent != null)
			MineKeyholeStoneChangedEvent.Invoke(this);
		
		Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxItemCollect);
	}
	
	private void OnAnimationComplete()
	{
		canInteract = true;
	}
	
	private void OnItemsReceived()
	{
		// Inserting is only accepted into an empty keyhole; otherwise the received items are
		// ignored.
		if (worldObject.playerData.state != 1)
			return;
		
		Game.Session.Player.RemoveInventoryItem(itemRecipient.receivedItemDefs[0], 1);
		worldObject.playerData.UpdateState(2, transform.position);
		// Only the first received item is used; its index in keyItemDefinitions becomes the
		// keyhole's secondaryState.
		worldObject.playerData.secondaryState = keyItemDefinitions.IndexOf(itemRecipient.receivedItemDefs[0]);
		
		// Update keyholes.
		bool solved = true;
		
		for (int a = 0; a < keyholeUniqueIds.Length; a++)
		{
			WorldObjectPlayerData data = Game.Session.Player.GetWorldObjectPlayerDataByString(keyholeUniqueIds[a]);
			
			// With three keyholes, keyhole 1 must hold key 1; the first keyhole that is empty or
			// holds another key stops the check.
			if (data.state != 2 || data.secondaryState != a)
			{
				solved = false;
				break;
			}
		}
		
		// Puzzle solved.
		if (solved)
		{
			for (int a = 0; a < keyholeUniqueIds.Length; a++)
				Game.Session.Player.GetWorldObjectPlayerDataByString(keyholeUniqueIds[a]).state = 3;
			
			Game.Session.Player.SetGlobalFlag(GLOBAL_FLAG_DRUG_MINE_COMPLETE, 0);
			Game.Session.Cutscenes.StartCutscene(solvedCutscene);
		}
		
		// Refreshes this stone after the solved check, so in a solved puzzle it shows state 3.
		Refresh(true);
			
		if (MineKeyholeStoneChangedEvent != null)
			MineKeyholeStoneChangedEvent.Invoke(this);
		
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxInsertKey);
	}
	
	
	// ----------------------------------------------
	// Destroy
	// ----------------------------------------------
	protected override void Destructor()
	{
		TweenUtils.KillSequence(_animSequence, false, true);
		itemRecipient.ItemsReceivedEvent -= OnItemsReceived;
	}
}
