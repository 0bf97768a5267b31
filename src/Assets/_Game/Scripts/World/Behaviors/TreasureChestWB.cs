/*
 * A treasure chest with state 0 closed and 1 opened. Interacting with it checks for a required
 * item. Without one, the narrator says it is locked and the chest stays usable. With one, the
 * opened state is saved at once and the grab animation plays. At the animation step the required
 * item is removed, the chest's item is added, the open sprite is shown, the chest squashes while
 * the item rises and fades, TreasureChestChangedEvent fires, and narrator lines describe what was
 * found and discarded.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class TreasureChestWB : WorldBehavior 
{
	// Events -------------------------------------------
	public event TreasureChestWBDelegate TreasureChestChangedEvent;

	// Constants -------------------------------------
	private const string GRAB_ANIM_TRIGGER = "grab";

	// Public props --------------------------------------
	public WorldObject item;
	public Sprite openSprite;
	public ItemDefinition itemDefinition;
	public ItemDefinition requiredItem;
	public bool uniqueItem;
	public bool theRequiredItem;
	public AudioClipVolPit sfxChestOpen;

	// Private props ---------------------------------
	private Sequence _chestSequence;
	
	// Init -------------------------------------------
	protected override void OnStart()
	{
		// Restores the opened look on load for chests saved in state 1.
		this.Refresh();
	}

	// Refresh -------------------------------------------
	private void Refresh()
	{
		switch(this.worldObject.playerData.state)
		{
			// Closed chests keep their scene sprite and stay interactive.
			case 0:
				break;
			case 1:
				this.worldObject.spriteRenderer.sprite = this.openSprite;
				this.canInteract = false;
				break;
		}
	}

	protected override void OnCharacterInteract(Character character)
	{
		// A null requiredItem means the chest is never locked, and a count of zero or below counts
		// as missing.
		if(this.requiredItem!=null && Game.Session.Player.GetInventoryItemCount(this.requiredItem)<=0)
		{
			// We need a required item
			Game.Session.Dialog.PlaySimpleLine("It's locked...", UiDialogBoxStyleType.NARRATOR);
		}
		else
		{
			this.canInteract = false;
			// The opened state is saved before the animation step, so the chest stays opened even
			// if the step never arrives.
			this.worldObject.playerData.UpdateState(1, this.transform.position);
			character.FaceTowards(this.transform.position, true, true);
			character.AnimationTrigger(GRAB_ANIM_TRIGGER, true);
			// The handler removes itself, so the rewards are given once.
			character.AnimationStepEvent += OnAnimationStepEvent;
		}
	}

	private void OnAnimationStepEvent(Character character)
	{
		character.AnimationStepEvent -= OnAnimationStepEvent;

		// Remove required item?
		if(this.requiredItem!=null)
		{
			// Only a required item is ever removed, and its discard line is added below.
			Game.Session.Player.RemoveInventoryItem(this.requiredItem);	
		}

		// Add item to inventory
		Game.Session.Player.AddInventoryItem(this.itemDefinition);
		
		// Refresh
		this.Refresh();

		// Kills an earlier sequence before a new one takes over the chest's scale.
		TweenUtils.KillSequence(_chestSequence);

		// Show item
		item.spriteRenderer.sprite = this.itemDefinition.worldSprite;
		_chestSequence = DOTween.Sequence();
		// Chest stretches to 0.95 wide by 1.1 tall, then 1.05 by 0.975, then back to origScale, at
		// 0.1s per step.
		_chestSequence.Insert(0f, this.transform.DOScale(Vector3.Scale(new Vector3(0.95f, 1.1f, 1f), this.origScale), 0.1f).SetEase(Ease.OutSine));
		_chestSequence.Insert(0.1f, this.transform.DOScale(Vector3.Scale(new Vector3(1.05f, 0.975f, 1f), this.origScale), 0.1f).SetEase(Ease.InOutSine));
		_chestSequence.Insert(0.2f, this.transform.DOScale(Vector3.Scale(Vector3.one, this.origScale), 0.1f).SetEase(Ease.InSine));

		_chestSequence.Insert(0.2f, this.item.spriteRenderer.DOFade(1f, 0.2f).SetEase(Ease.Linear));
		// Item fades in over 0.2s and rises to local y 1 over 1s, ending at 1.2s.
		_chestSequence.Insert(0.2f, this.item.transform.DOLocalMoveY(1f, 1f).SetEase(Ease.OutSine));
		
		// Item stays in view until 2.2s, then fades out over 0.5s, so the sequence ends at 2.7s.
		_chestSequence.Insert(2.2f, this.item.spriteRenderer.DOFade(0f, 0.5f).SetEase(Ease.Linear));

		// Collect sound plays at 0.25s, just after the item starts to appear.
		_chestSequence.InsertCallback(0.25f, PlayItemCollectSound);
		
		_chestSequence.Play();

		if(this.TreasureChestChangedEvent!=null)
		{
			this.TreasureChestChangedEvent(this);
		}

		Game.Session.Audio.Play(AudioCategory.SOUND, this.sfxChestOpen);

		List<string> lines = new List<string>();
		if(uniqueItem)
		{
			lines.Add("You found {item."+this.itemDefinition.itemName+"}.");			
		}
		else
		{
			// Items that are not unique get StringUtils.Anize of the name before the item tag,
			// while unique items get the tag alone.
			lines.Add("You found "+StringUtils.Anize(this.itemDefinition.itemName)+" {item."+this.itemDefinition.itemName+"}.");
		}

		// Removed an item?
		if(this.requiredItem!=null && this.theRequiredItem)
		{
			// theRequiredItem only chooses whether the discard line says "the".
			lines.Add("You discarded the {item."+this.requiredItem.itemName+"}.");
		}
		else if(this.requiredItem!=null && !this.theRequiredItem)
		{
			lines.Add("You discarded {item."+this.requiredItem.itemName+"}.");
		}

		// The discard line, if any, plays after the found line in one narrator sequence.
		Game.Session.Dialog.PlaySimpleLines(lines, UiDialogBoxStyleType.NARRATOR);
	}

	private void PlayItemCollectSound()
	{
		Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxItemCollect);	
	}

	protected override void Destructor()
	{
		TweenUtils.KillSequence(_chestSequence);
	}

	// Types ---------------------------------------------
	public delegate void TreasureChestWBDelegate(TreasureChestWB treasureChest);
}
