/*
 * Runs a pedestal whose saved state is 0 (empty), 1 (holding an orb the player can cycle) or 2
 * (holding the goal orb, no interaction). Receiving items while empty moves it to state 1.
 * Touching it in state 1 plays the grab animation, and on that animation's step event it advances
 * secondaryState through orbInfos. Both paths then call Refresh to redraw, raise OrbChangedEvent
 * and play the placement sound. A looping hover tween bobs the orb on its own for the object's
 * lifetime.
 */
using System;
using UnityEngine;
using DG.Tweening;

public class OrbPedestalWB : WorldBehavior
{
// Constants
	const string GRAB_ANIM_TRIGGER = "grab";

// Public
	public ItemRecipientWB itemRecipient;

	public WorldObject orb;
	public WorldObject orbInner;
	public WorldObject glow;
	public ParticleEmitter2D orbEmitter;

	public OrbPedestalWBOrbInfo[] orbInfos;

	public bool hasOrbByDefault;
	public int initialOrbIndex;
	public int goalOrbIndex;

	public AudioClipVolPit sfxPlaceOrb;

// Private
	string _origDisplayName;

	/// <summary>
	/// Resting local position of the orb, captured before the hover tween starts so both tween legs
	/// are measured from it.
	/// </summary>
	Vector3 _orbOrigPos;

	Sequence _hoverSequence;

// Events
	public event OrbPedestalWBDelegate OrbChangedEvent;

// Start
	protected override void OnStart ()
	{
		_origDisplayName = worldObject.displayName;

		_orbOrigPos = orb.transform.localPosition;

		// One loop is 4 seconds: the orb rises 0.125 units over 2s, then sinks back over 2s,
		// repeating forever.
		_hoverSequence = DOTween.Sequence()
			.SetLoops(-1, LoopType.Restart)
			.Insert(0f, orb.transform.DOLocalMoveY(_orbOrigPos.y + 0.125f, 2f).SetEase(Ease.InOutSine))
			.Insert(2f, orb.transform.DOLocalMoveY(_orbOrigPos.y, 2f).SetEase(Ease.InOutSine));
		// Jumping to a random time within the 4-second loop gives each pedestal its own bob phase.
		_hoverSequence.Goto(UnityEngine.Random.Range(0f, 4f), true);

		// Only an untouched pedestal (state 0) takes the default orb, so a saved state, including
		// an emptied one, is left as it is.
		if (worldObject.playerData.state == 0 && hasOrbByDefault)
		{
			worldObject.playerData.state = 1;
		}
		Refresh();

		itemRecipient.ItemsReceivedEvent += OnItemsReceived;
	}
	/// <summary>
	/// Applies the saved state to the sprites, glow, emitter and names; animate is true only for
	/// in-game changes.
	/// </summary>
	public void Refresh (bool animate = false)
	{
		switch (worldObject.playerData.state)
		{
			case 0:
			{
				// Empty pedestal: orb, inner orb and glow are hidden through zero alpha rather
				// than disabled.
				orb.spriteRenderer.color = orb.spriteRenderer.color.ColorAlpha(0f);
				orbInner.spriteRenderer.color = orbInner.spriteRenderer.color.ColorAlpha(0f);
				glow.spriteRenderer.color = glow.spriteRenderer.color.ColorAlpha(0f);
				worldObject.displayName = _origDisplayName;

				break;
			}
			case 1:
			{
				orb.spriteRenderer.color = orb.spriteRenderer.color.ColorAlpha(1f);
				orbInner.spriteRenderer.color = orbInner.spriteRenderer.color.ColorAlpha(0.4f);
				// A negative secondaryState means no orb has been chosen yet, so it starts at
				// initialOrbIndex (for example -1 becomes initialOrbIndex).
				if (worldObject.playerData.secondaryState < 0)
				{
					worldObject.playerData.secondaryState = initialOrbIndex;
				}
				orb.spriteRenderer.sprite = orbInfos[worldObject.playerData.secondaryState].sprite;
				orbInner.spriteRenderer.sprite = orbInfos[worldObject.playerData.secondaryState].sprite;
				// Glow uses the orb's glow colour at 70% of its alpha, e.g. alpha 1.0 becomes 0.7.
				glow.spriteRenderer.color = orbInfos[worldObject.playerData.secondaryState].glowColor.ColorAlpha(orbInfos[worldObject.playerData.secondaryState].glowColor.a * 0.7f);
				orbEmitter.SetColors(orbInfos[worldObject.playerData.secondaryState].color);
				if (animate)
				{
					// The emitter is reinitialised only on animated changes, not when the scene
					// first loads.
					orbEmitter.Init(false);
				}
				worldObject.displayName = orbInfos[worldObject.playerData.secondaryState].displayName;
				worldObject.interactionName = "Touch";
				worldObject.altInteractionName = null;

				break;
			}
			case 2:
			{
				orb.spriteRenderer.color = orb.spriteRenderer.color.ColorAlpha(1f);
				orbInner.spriteRenderer.color = orbInner.spriteRenderer.color.ColorAlpha(0.4f);
				orb.spriteRenderer.sprite = orbInfos[goalOrbIndex].sprite;
				orbInner.spriteRenderer.sprite = orbInfos[goalOrbIndex].sprite;
				glow.spriteRenderer.color = orbInfos[goalOrbIndex].glowColor.ColorAlpha(orbInfos[goalOrbIndex].glowColor.a * 0.7f);
				// The goal orb state turns interaction off. The display name is not changed in
				// this branch.
				canInteract = false;

				break;
			}
		}
	}

// Interaction
	protected override void OnCharacterInteract (Character character)
	{
		// Only a pedestal holding a cyclable orb reacts to touch.
		if (worldObject.playerData.state != 1)
		{
			return;
		}

		character.FaceTowards(transform.position);
		character.AnimationTrigger(GRAB_ANIM_TRIGGER);
		// The orb changes on the animation's step event, not right away. The handler removes
		// itself, so each grab advances exactly once.
		character.AnimationStepEvent += OnAnimationStepEvent;
	}
	void OnAnimationStepEvent (Character character)
	{
		character.AnimationStepEvent -= OnAnimationStepEvent;

		// Update state
		worldObject.playerData.secondaryState++;
		// Wraps around: with 3 orbInfos, index 2 goes to 3 and then back to 0.
		if (worldObject.playerData.secondaryState >= orbInfos.Length)
		{
			worldObject.playerData.secondaryState = 0;
		}

		Refresh(true);

		if (OrbChangedEvent != null)
		{
			OrbChangedEvent(this);
		}

		// Pitch is varied randomly within ±0.1 of the configured pitch on each touch.
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxPlaceOrb.clip, sfxPlaceOrb.volume, UnityEngine.Random.Range(sfxPlaceOrb.pitch - 0.1f, sfxPlaceOrb.pitch + 0.1f));
	}

// Items
	void OnItemsReceived ()
	{
		if (worldObject.playerData.state != 0)
		{
			return;
		}
		// Only the state is set here. secondaryState is seeded from initialOrbIndex by Refresh if
		// it is still negative.
		worldObject.playerData.UpdateState(1, new Vector2(0f, 0f));

		Refresh(true);

		if (OrbChangedEvent != null)
		{
			OrbChangedEvent(this);
		}

		Game.Session.Audio.Play(AudioCategory.SOUND, sfxPlaceOrb, false);
	}

// Destructor
	protected override void Destructor ()
	{
		// Stops the hover loop and unhooks the item event so neither outlives this behavior.
		_hoverSequence.KillSequence();

		itemRecipient.ItemsReceivedEvent -= OnItemsReceived;
	}

// Definitions
	public delegate void OrbPedestalWBDelegate (OrbPedestalWB orbPedestal);
}
