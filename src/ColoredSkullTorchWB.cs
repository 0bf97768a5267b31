using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// A torch lit by one or two held liftables. The pair of definitions picks the colour, and a
/// colorInfoIndex of -1 means unlit.
/// </summary>
public class ColoredSkullTorchWB : WorldBehavior {
	public delegate void ColoredSkullTorchWBDelegate(ColoredSkullTorchWB skullTorch);
	public event ColoredSkullTorchWBDelegate SkullTorchChangedEvent;

	const string GRAB_ANIM_TRIGGER = "grab";

	public ColoredSkullTorchLogic skullTorchLogic;
	public ParticleEmitter2D emitter;
	public WorldLightFX lightGlow;
	public WorldLightFX lightSpread;
	public MusicEmitter musicEmitterFlame;

	LiftableDefinition _liftableDefOne;
	LiftableDefinition _liftableDefTwo;
	int _colorInfoIndex;
	public int colorInfoIndex { get { return _colorInfoIndex; } }

	protected override void OnStart() {
		_colorInfoIndex = -1;
	}

	void Refresh() {
		// If the player is holding something
		if (Game.Session.playerAvatar.character.liftable != null) {
			// Can't interact if the player's already selected two
			if (_liftableDefTwo != null || _liftableDefOne == Game.Session.playerAvatar.character.liftable.definition) {
				worldObject.interactionName = string.Empty;
			}
			// Combine with the first one
			else if (_liftableDefOne != null) {
				worldObject.interactionName = "COMBINE";
			}
			// Just light it
			else {
				worldObject.interactionName = "LIGHT";
			}
		}
		else {
			// guard against interactions that are secretly still
			// valid
			if (_colorInfoIndex >= 0) {
				worldObject.interactionName = "EXTINGUISH";
			}
			else {
				worldObject.interactionName = string.Empty;
			}
		}
	}

	protected override void OnCharacterEnter(Character character) {
		Refresh();
	}

	protected override void OnCharacterInteract(Character character) {
		character.FaceTowards(transform.position, true);
		character.AnimationTrigger(GRAB_ANIM_TRIGGER);
		character.AnimationStepEvent += OnAnimationStepEvent;
	}

	void OnAnimationStepEvent(Character character) {
		// Unsubscribe first so each grab animation step is handled only once.
		character.AnimationStepEvent -= OnAnimationStepEvent;

		// Player is holding something
		if (Game.Session.playerAvatar.character.liftable != null) {
			if (_liftableDefOne == null) {
				_liftableDefOne = Game.Session.playerAvatar.character.liftable.definition;
			}
			else if (_liftableDefTwo == null) {
				_liftableDefTwo = Game.Session.playerAvatar.character.liftable.definition;
			}

			// Light the torch
			_colorInfoIndex = skullTorchLogic.GetColorInfoIndex(_liftableDefOne, _liftableDefTwo);
			ColoredSkullTorchLogicColorInfo colorInfo = skullTorchLogic.colorInfos[_colorInfoIndex];

			// Initialize the flame and lights
			emitter.sprites = new List<Sprite>(colorInfo.emitterSprites);
			emitter.SetAlphas(0.0f, colorInfo.emitterAlpha, 0.0f);
			emitter.Init(false);

			lightGlow.Recolor(colorInfo.glowColor, true);
			lightSpread.Recolor(colorInfo.spreadColor, true);

			Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxTorchLit);

			musicEmitterFlame.Activate();
		}
		// Extinguish the torch if it's already lit and we tap it
		else {
			Extinguish();
			Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxTorchExtinguished);
		}

		// Re-display the prompts
		Refresh();

		// Fire off the event
		if (SkullTorchChangedEvent != null) {
			// Raised after the prompt refresh, so listeners see the new colour index.
			SkullTorchChangedEvent(this);
		}
	}

	// Called by other objects.
	public void Extinguish() {
		// Clearing both slots and the index lets the next held item start a fresh colour.
		_liftableDefOne = null;
		_liftableDefTwo = null;
		_colorInfoIndex = -1;

		emitter.Stop();

		lightGlow.Recolor(Color.clear, false);
		lightSpread.Recolor(Color.clear, false);

		musicEmitterFlame.Deactivate();
	}

	protected override void Destructor() {}
}
