/*
 * Stacks item-backed totem heads on a base. Taking pops the top head into the player's inventory,
 * and placing an item from the recipient pushes it onto the next free head. Each head stores its
 * item id in secondaryState, with -1 when empty. The pole mirrors its filled count in its own
 * secondaryState, which Refresh recomputes after every change and uses to set the take and place
 * labels. Both actions are offered only while the pole's state is 0.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

/// <summary>
/// A column of totem blocks that can be added or removed from the base
/// </summary>
public class TotemPoleWB : WorldBehavior
{
	public delegate void TotemPoleWBDelegate( TotemPoleWB totemPole );
	/// <summary>
	/// Raised after each take or place, once Refresh has updated the head count.
	/// </summary>
	public event TotemPoleWBDelegate TotemPoleChangedEvent;

	const string GRAB_ANIM_TRIGGER = "grab";

	public TotemPolesLogic totemPolesLogic;
	public ItemRecipientWB itemRecipient;
	public TotemHeadWB[] totemHeads; // Bottom up
	public float animFactor;

	public ItemDefinition[] totemItemOrder;

	DG.Tweening.Sequence _totemSequence;

	protected override void OnStart()
	{
		Refresh();

		// Listeners
		itemRecipient.ItemsReceivedEvent += OnItemsReceived;
	}

	/// <summary>
	/// Refreshes the heads and the interaction labels; when animate is true it also plays a
	/// squash-and-stretch bounce.
	/// </summary>
	public void Refresh( bool animate = false )
	{
		for( int i = 0; i < totemHeads.Length; i++ ) {
			totemHeads[i].Refresh();
		}

		// Head count
		worldObject.playerData.secondaryState = GetTotemHeadCount();

		// Actions
		worldObject.interactionName = string.Empty;
		worldObject.altInteractionName = string.Empty;

		// Allow Get/Put
		if( worldObject.playerData.state == 0 ) {
			// Removal
			if( worldObject.playerData.secondaryState > 0 ) {
				worldObject.interactionName = "Take Top";
			}
			// Recipient
			if( worldObject.playerData.secondaryState < totemHeads.Length ) {
				// Place is offered until every head is filled; with three heads, for example, it
				// appears while the count is 0, 1 or 2.
				worldObject.altInteractionName = "Place";
			}
		}

		// Bounce
		if( animate ) {
			TweenUtils.KillSequence( _totemSequence, false, true );
			_totemSequence = DOTween.Sequence();
			// Scales relative to origScale in three 0.15-second steps. With animFactor 0.2 the
			// base goes to 1.2 by 0.9, then 0.95 by 1.1, then back to 1 by 1, ending at 0.45
			// seconds.
			_totemSequence.Insert( 0f, transform.DOScale( Vector3.Scale( new Vector3( 1f + animFactor, 1f - animFactor * 0.5f, 1f ), origScale ), 0.15f ).SetEase( Ease.OutSine ) ); // Undersized
			_totemSequence.Insert( 0.15f, transform.DOScale( Vector3.Scale( new Vector3( 1f - animFactor * 0.25f, 1f + animFactor * 0.5f, 1f ), origScale ), 0.15f ).SetEase( Ease.InOutSine ) ); // Oversized
			_totemSequence.Insert( 0.3f, transform.DOScale( Vector3.Scale( Vector3.one, origScale ), 0.15f ).SetEase( Ease.InSine ) ); // Normal
			_totemSequence.Play();
		}
	}

	protected override void OnCharacterInteract( Character character )
	{
		if( worldObject.playerData.state != 0 || worldObject.playerData.secondaryState <= 0 ) return;

		character.FaceTowards( transform.position );
		character.AnimationTrigger( GRAB_ANIM_TRIGGER );
		// The head is taken later, when the grab animation reaches its step event, not at
		// interaction time.
		character.AnimationStepEvent += OnAnimationStepEvent;
	}

	void OnAnimationStepEvent( Character character ) // Important stuff happens in response to animation frame
	{
		// Unsubscribing first makes each interaction take exactly one head, even if further step
		// events fire.
		character.AnimationStepEvent -= OnAnimationStepEvent;

		// Take head, add item to inventory
		TotemHeadWB totemHead = totemHeads[GetTopTotemHeadIndex()];
		Game.Session.Player.AddInventoryItem( Game.Data.Items.Get( totemHead.worldObject.playerData.secondaryState ) );
		// -1 marks the head empty, so GetTotemItem returns null for it from now on.
		totemHead.worldObject.playerData.secondaryState = -1;

		Refresh( true );

		if( TotemPoleChangedEvent != null ) TotemPoleChangedEvent( this );

		// SFX
		Game.Session.Audio.Play( AudioCategory.SOUND, Game.Session.soundLibrary.sfxItemCollect );
	}

	void OnItemsReceived()
	{
		// Active only
		if( worldObject.playerData.state != 0 || worldObject.playerData.secondaryState >= totemHeads.Length ) return;

		// Stack item on top of topmost totem
		TotemHeadWB totemHead = totemHeads[GetTopTotemHeadIndex() + 1];
		// Only the first received item is stacked, and its id becomes the head's secondaryState.
		Game.Session.Player.RemoveInventoryItem( itemRecipient.receivedItemDefs[0] );
		totemHead.worldObject.playerData.secondaryState = itemRecipient.receivedItemDefs[0].id;

		Refresh( true );

		if( TotemPoleChangedEvent != null ) TotemPoleChangedEvent( this );

		// SFX
		Game.Session.Audio.Play( AudioCategory.SOUND, Game.Session.soundLibrary.sfxItemPlace );
	}

	/// <summary>
	/// How many totems are stacked on the base
	/// </summary>
	/// <returns></returns>
	public int GetTotemHeadCount()
	{
		int c = 0;
		for( int i = 0; i < totemHeads.Length; i++ ) {
			if( totemHeads[i].GetTotemItem() != null ) {
				c++;
			}
		}

		return c;
	}

	public int GetTopTotemHeadIndex()
	{
		// Scans from the bottom and stops at the first empty head, so it returns -1 when the
		// bottom head is empty. With filled, filled, empty, filled it returns 1, while
		// GetTotemHeadCount returns 3.
		int i = -1;
		for( int j = 0; j < totemHeads.Length; j++ ) {
			if( totemHeads[j].GetTotemItem() != null ) {
				i = j;
			} else {
				break;
			}
		}

		return i;
	}

	/// <summary>
	/// Terminate pending tweens and listeners
	/// </summary>
	protected override void Destructor()
	{
		// Also drops the item listener added in OnStart.
		TweenUtils.KillSequence( _totemSequence, false, true );

		// Listeners
		itemRecipient.ItemsReceivedEvent -= OnItemsReceived;
	}
}
