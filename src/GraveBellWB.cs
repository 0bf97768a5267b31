/*
 * Runs a bell that cycles a saved state and lights one flame per state step. An interaction bumps
 * the state and plays the grab animation, and its step event refreshes the flames and lights,
 * swings the rope, raises GraveBellChangedEvent and rings the bell. Interaction is locked while
 * the rope swings, and state 3 locks it for good. With justAnimation set, the bell only swings and
 * rings and never touches saved state.
 */
using UnityEngine;
using DG.Tweening;

public class GraveBellWB : WorldBehavior {
	public delegate void GraveBellWBDelegate(GraveBellWB graveBell);
	public event GraveBellWBDelegate GraveBellChangedEvent;

	const string GRAB_ANIM_TRIGGER = "grab";

	public WorldObject rope;
	public WorldObject bell;

	public bool justAnimation;

	public ParticleEmitter2D[] flameEmitters;
	public WorldLightFX[] lightGlows;
	public WorldLightFX[] lightSpreads;
	public MusicEmitter[] lightMusicEmitters;

	public AudioClipVolPit sfxRing;

	Sequence _ropeSequence;

	#region WorldBehavior Callbacks

	protected override void OnAwake() {
		// A justAnimation bell never reads or writes saved state.
		if (justAnimation) return;

		// Clean out old data
		if (worldObject.playerData.state != 3) {
			// Every saved state but 3 resets to 0 on load, so only the final state carries over.
			worldObject.playerData.UpdateState(0, transform.position);
		}
	}

	protected override void OnStart() {
		Refresh();
	}

	#endregion

	public void Refresh(bool playSound = false) {
		if (justAnimation) return;
		for (int i = 0; i < flameEmitters.Length; i++) {
			// Emitter i is lit when the state exceeds i. State 2, for example, lights indices 0
			// and 1 and turns off index 2. The light, glow and music arrays are read at the same
			// index, so they need at least as many entries as flameEmitters.
			if (worldObject.playerData.state > i) {
				flameEmitters[i].Init();
				lightGlows[i].lightOn = true;
				lightSpreads[i].lightOn = true;
				lightMusicEmitters[i].active = true;
			}
			else {
				flameEmitters[i].Stop();
				lightGlows[i].TurnOff();
				lightSpreads[i].TurnOff();
				lightMusicEmitters[i].active = false;
			}
		}

		// No more going down after going up
		if (worldObject.playerData.state == 3) {
			// Interaction is never turned back on once the state reaches 3, because
			// OnRopeAnimationComplete also needs a state below 3.
			canInteract = false;
		}

		if (playSound) {
			switch (worldObject.playerData.state) {
			case 0:
				Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxTorchExtinguished);
				break;
			case 1:
				Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxTorchLit);
				break;
			case 2:
				Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxTorchLit);
				break;
			case 3:
				break;
			}
		}
	}

	#region Interaction Callbacks

	protected override void OnCharacterInteract(Character character) {
		// prevent more actions while animating.
		canInteract = false;
		// change state
		if (!justAnimation) {
			// The state changes right away, but the flames only update when the animation step
			// event fires.
			worldObject.playerData.UpdateState(MathUtils.Wrap(worldObject.playerData.state + 1, 0, 2), transform.position);
		}
		character.FaceTowards(transform.position);
		character.AnimationTrigger(GRAB_ANIM_TRIGGER);
		// The handler removes itself when it runs, so each interaction triggers exactly one
		// refresh and swing.
		character.AnimationStepEvent += OnAnimationStepEvent;
	}

	#endregion

	#region Character Callbacks

	void OnAnimationStepEvent(Character character) {
		character.AnimationStepEvent -= OnAnimationStepEvent;

		// update visual state
		Refresh(true);

		// The rope first swings away from the character: dir is -1 when the character stands to
		// the left.
		int dir = 1;
		if (character.transform.position.x < transform.position.x) {
			dir = -1;
		}

		TweenUtils.KillSequence(_ropeSequence);
		// The rope swings to -9, 6 and -3 degrees times dir, then back to 0, over 0.25 + 0.5 + 0.5
		// + 0.5 = 1.75 seconds.
		_ropeSequence = DOTween.Sequence()
			.OnComplete(OnRopeAnimationComplete)
			.Append(rope.transform.DOLocalRotate(new Vector3(0, 0, (-9 * dir)), 0.25f, RotateMode.Fast).SetEase(Ease.OutSine))
			.Append(rope.transform.DOLocalRotate(new Vector3(0, 0,   (6 * dir)), 0.50f, RotateMode.Fast).SetEase(Ease.InOutSine))
			.Append(rope.transform.DOLocalRotate(new Vector3(0, 0,  (-3 * dir)), 0.50f, RotateMode.Fast).SetEase(Ease.InOutSine))
			.Append(rope.transform.DOLocalRotate(new Vector3(0, 0,          0), 0.50f, RotateMode.Fast).SetEase(Ease.InOutSine));
		_ropeSequence.Play();

		// notify listeners
		if (!justAnimation && GraveBellChangedEvent != null) {
			GraveBellChangedEvent(this);
		}

		// sound
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxRing);
	}

	void OnRopeAnimationComplete() {
		if (!justAnimation) {
			// set interaction again
			if (worldObject.playerData.state < 3) {
				canInteract = true;
			}
		}
		else {
			// A justAnimation bell unlocks only while its state is 0; it never changes that state
			// itself.
			if (worldObject.playerData.state == 0) {
				canInteract = true;
			}
		}
	}

	#endregion

	protected override void Destructor() {
		// Kills the swing so its completion callback won't run and unlock interaction after
		// teardown.
		TweenUtils.KillSequence(_ropeSequence);
	}
}
