/*
 * Hands out a random item when interacted with. It spawns a collectable attached to the vendor and
 * plays an optional squash animation. With a positive limit, the vendor counts its uses in
 * secondaryState, switches to an empty sprite and disables itself once the count reaches the
 * limit. A global flag can keep it disabled from the start.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class ItemVendorWB : WorldBehavior 
{
	public delegate void ItemVendorWBDelegate ();
	public event ItemVendorWBDelegate ItemVendingEvent;
	
	public List<ItemDefinition> itemDefinitions = new List<ItemDefinition>();
	public float spawnScale = 0.1f;
	public int limit;
	public Sprite fullSprite;
	public Sprite emptySprite;
	public Vector2 spawnOffset;
	public float animFactor;
	public string reqGlobalFlag;
	public int reqGlobalFlagValue;

	private const string GRAB_ANIM_TRIGGER = "grab";

	private Sequence _animSequence;

	protected override void OnStart() 
	{
		if (limit > 0) 
		{
			// State 1 marks a vendor that has used up its limit, so it loads already empty.
			if (worldObject.playerData.state == 1) 
			{
				worldObject.spriteRenderer.sprite = emptySprite;
				canInteract = false;
			}
			else 
			{
				worldObject.spriteRenderer.sprite = fullSprite;
				canInteract = true;
			}
		}
		
		// Checked after the limit, so a vendor with stock still stays disabled until the flag
		// reaches reqGlobalFlagValue.
		if (!StringUtils.IsEmpty(reqGlobalFlag) && Game.Session.Player.GetGlobalFlag(reqGlobalFlag) < reqGlobalFlagValue) canInteract = false;
	}

	protected override void OnCharacterInteract (Character character)
	{
		// Nothing happens if the list is empty or any entry is null.
		if (itemDefinitions.Count <= 0 || itemDefinitions.Contains (null)) 
			return;

		ItemDefinition tItemDefinition = itemDefinitions [Random.Range(0, itemDefinitions.Count)];

		character.FaceTowards (transform.position, true);

		CollectableWB tCollectable = Object.Instantiate<CollectableWB> (Game.Session.prefabLibrary.collectable);
		tCollectable.itemDefinition = tItemDefinition;
		// The collectable is told which character it is for and is marked as being spawned from
		// spawnScale. It is parented to the vendor so spawnOffset is relative to it.
		tCollectable.presetCharacter = character;
		tCollectable.beingSpawned = true;
		tCollectable.beingSpawnedScale = spawnScale;
		tCollectable.worldObject.AttachToParent (worldObject, 0);
		tCollectable.transform.localPosition = spawnOffset;

		TweenUtils.KillSequence (_animSequence, false);

		if (animFactor > 0f) 
		{
			_animSequence = DOTween.Sequence ();
			// The squash plays over three 0.15 s steps, 0.45 s in total, with the same proportions
			// as the foliage bounce.
			_animSequence.Insert (0f, transform.DOScale (Vector3.Scale(new Vector3 (1f + animFactor, 1f - animFactor * 0.5f, 1f), origScale), 0.15f).SetEase (Ease.OutSine));
			_animSequence.Insert (0.15f, transform.DOScale (Vector3.Scale (new Vector3 (1f - animFactor * 0.25f, 1f + animFactor * 0.5f, 1f), origScale), 0.15f).SetEase (Ease.InOutSine));
			_animSequence.Insert (0.3f, transform.DOScale (Vector3.Scale (Vector3.one, origScale), 0.15f).SetEase (Ease.InSine));
			_animSequence.Play ();
		}

		character.AnimationTrigger (GRAB_ANIM_TRIGGER, true);

		if (limit > 0) 
		{
			// secondaryState -1 means no uses recorded yet, so the first vend sets it to 1. With
			// limit 3, the third vend reaches 3 and empties the vendor.
			if (worldObject.playerData.secondaryState == -1) worldObject.playerData.secondaryState = 1;
			else worldObject.playerData.secondaryState++;

			if (worldObject.playerData.secondaryState >= limit) 
			{
				worldObject.playerData.UpdateState(1, transform.position);
				worldObject.spriteRenderer.sprite = emptySprite;
				canInteract = false;
			}
		}

		// Fires on every vend, including the one that empties the vendor.
		if (ItemVendingEvent != null) ItemVendingEvent ();
	}

	protected override void Destructor () 
	{
		TweenUtils.KillSequence (_animSequence, false);
	}
}
