/*
 * Runs a stand that holds one trophy item. The player places a trophy through the linked item
 * recipient and takes it back by interacting. playerData.state is 0 when the stand is empty and 1
 * when it is full, and secondaryState holds the trophy's item id, or -1 after the trophy is taken.
 * Every change goes through Refresh with animation and raises TrophyStandChangedEvent.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Random = UnityEngine.Random;
using Rewired;
using DG.Tweening;

public class TrophyStandWB : WorldBehavior {
	public delegate void TrophyStandWBDelegate(TrophyStandWB trophyStand);
	public event TrophyStandWBDelegate TrophyStandChangedEvent;

	/// <summary>
	/// Parallel to statueSprites: a trophy's index in this list picks its statue sprite, so any
	/// item held must be listed here.
	/// </summary>
	public List<ItemDefinition> trophyItemDefs = new List<ItemDefinition>();

	private const string GRAB_ANIM_TRIGGER = "grab";

	public ItemRecipientWB itemRecipient;
	public WorldObject trophy;
	public Sprite[] statueSprites;
	public float animFactor;
	public AudioClipVolPit sfxPlace;

	private Sequence _placeSequence;

	protected override void OnStart() {
		Refresh();
		itemRecipient.ItemsReceivedEvent += OnItemsReceived;

	}

	/// <summary>
	/// An empty stand offers only the alternate Place action, and a full one only Take.
	/// </summary>
	public void Refresh(bool animate = false) {
		if(worldObject.playerData.state == 0) {
			worldObject.interactionName = string.Empty;
			worldObject.altInteractionName = "Place";
		} else {
			worldObject.interactionName = "Take";
			worldObject.altInteractionName = string.Empty;
		}

		if(worldObject.playerData.state == 1) {
			trophy.spriteRenderer.sprite = statueSprites[trophyItemDefs.IndexOf(Game.Data.Items.Get(worldObject.playerData.secondaryState))];
		} else {
			trophy.spriteRenderer.sprite = null;
		}

		if(animate) {
			TweenUtils.KillSequence(_placeSequence);
			_placeSequence = DOTween.Sequence();
			// Squashes, stretches and settles over 0.45 s, all relative to origScale. With
			// animFactor 0.2 the scale goes to 1.2 by 0.9, then 0.95 by 1.1, then back to 1 by 1.
			_placeSequence.Insert(0f, transform.DOScale(Vector3.Scale(new Vector3(1f + animFactor, 1f - (animFactor * 0.5f), 1f), origScale), 0.15f).SetEase(Ease.OutSine));
			_placeSequence.Insert(0.15f, transform.DOScale(Vector3.Scale(new Vector3(1f - (animFactor * 0.25f), 1f + animFactor * 0.5f, 1f), origScale), 0.15f).SetEase(Ease.InOutSine));
			_placeSequence.Insert(0.3f, transform.DOScale(Vector3.Scale(Vector3.one, origScale), 0.15f).SetEase(Ease.InSine));
			_placeSequence.Play();
		}
	}

	protected override void OnCharacterInteract(Character character) {
		if(worldObject.playerData.state == 0) return;
		character.FaceTowards(transform.position);
		character.AnimationTrigger(GRAB_ANIM_TRIGGER);
		// The item is handed over on the animation's step rather than here. The handler
		// unsubscribes itself, so it fires once per grab.
		character.AnimationStepEvent += OnAnimationStepEvent;
	}

	private void OnAnimationStepEvent(Character character) {
		character.AnimationStepEvent -= OnAnimationStepEvent;
		Game.Session.Player.AddInventoryItem(Game.Data.Items.Get(worldObject.playerData.secondaryState), 1, false);
		worldObject.playerData.UpdateState(0, transform.position);
		worldObject.playerData.secondaryState = -1;
		Refresh(true);
		if(TrophyStandChangedEvent != null) TrophyStandChangedEvent(this);
		Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxItemCollect);
	}

	private void OnItemsReceived() {
		// A full stand ignores further deliveries. Only the first received item is stored, and one
		// of it is taken from the inventory.
		if(worldObject.playerData.state == 1) return;
		worldObject.playerData.UpdateState(1, transform.position);
		worldObject.playerData.secondaryState = itemRecipient.receivedItemDefs[0].id;
		Game.Session.Player.RemoveInventoryItem(itemRecipient.receivedItemDefs[0], 1);
		Refresh(true);
		if(TrophyStandChangedEvent != null) TrophyStandChangedEvent(this);
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxPlace);
		Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxItemPlace);
	}

	protected override void Destructor() {
		TweenUtils.KillSequence(_placeSequence);
		itemRecipient.ItemsReceivedEvent -= OnItemsReceived;
	}
}
