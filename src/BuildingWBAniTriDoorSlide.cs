/*
 * Animates a building entrance whose left, right and top doors slide apart and back, with a door
 * light, a particle emitter, a pulse group and a looping ambient sound, while a character shrinks
 * into the doorway or grows out of it. Entering runs EnterAnimation to open, then EnterDoorOpened
 * on completion to close while the character vanishes, then EnterDoorClosed to reset and report
 * completion. Exiting mirrors this through ExitAnimation, ExitDoorOpened and ExitDoorClosed. Every
 * phase builds its tweens into the single inherited `sequence` field and chains the next phase
 * through OnComplete. The rest positions and emitter values cached in OnAwake are the targets that
 * every closing phase returns to.
 */
using UnityEngine;
using DG.Tweening;

// -----------------------------------------------
// BuildingFunction : Tri Door Slide
// -----------------------------------------------

public class BuildingWBAniTriDoorSlide : BuildingWBAni {
	/// <summary>
	/// Each door's first child must carry a WorldObject: the outer door transform is slid while
	/// that inner child is shaken, so the two tweens drive different transforms and never overwrite
	/// each other.
	/// </summary>
	public WorldObject leftDoor;
	public WorldObject rightDoor;
	public WorldObject topDoor;
	public SpriteRenderer doorLight;
	public ParticleEmitter2D doorEmitter;
	public FadePulseGroupFX fadePulseGroup;

	/// <summary>
	/// Length in seconds of each open or close phase; light and emitter tweens use fixed fractions
	/// of it (0.25 and 0.75).
	/// </summary>
	public float stepDuration;
	/// <summary>
	/// Each door moves this far from its cached rest position along its own axis (left, right, up)
	/// in local space.
	/// </summary>
	public float slideDistance;
	public float shakeFactor;
	/// <summary>
	/// When set, ExitDoorOpened appends a 1 s tween, which pushes ExitDoorClosed and
	/// AnimationComplete back by that second.
	/// </summary>
	public bool exitDelay;
	public AudioClipVolPit sfxInnerAmb;

	private WorldObject _leftDoorInner;
	private WorldObject _rightDoorInner;
	private WorldObject _topDoorInner;
	private Vector3 _leftDoorOrigPos;
	private Vector3 _rightDoorOrigPos;
	private Vector3 _topDoorOrigPos;
	/// <summary>
	/// Read before OnAwake zeroes the light, so opening can fade back to the authored alpha.
	/// </summary>
	private float _doorLightOrigAlpha;
	private Vector3 _doorEmitterOrigPos;
	private Vector2 _doorEmitterOrigSpread;
	private int _doorEmitterOrigMultiplier;
	/// <summary>
	/// Restored directly when a phase ends, because closing tweens particleDelay up to 10 rather
	/// than back to this value.
	/// </summary>
	private float _doorEmitterOrigDelay;
	
	/// <summary>
	/// Non-null while an ambient loop is held; StopInnerAmbSoundPass clears it so the next
	/// PlayInnerAmbSound starts a fresh loop.
	/// </summary>
	private AudioLink _innerAmbAudioLink;

// -----------------------------------------------
// Init
// -----------------------------------------------

	protected override void OnAwake() {
		// GetChild(0) requires every door to have at least one child.
		_leftDoorInner = leftDoor.transform.GetChild(0).GetComponent<WorldObject>();
		_rightDoorInner = rightDoor.transform.GetChild(0).GetComponent<WorldObject>();
		_topDoorInner = topDoor.transform.GetChild(0).GetComponent<WorldObject>();
		
		// Open targets are offsets from these rest positions and close targets are the positions
		// themselves, so repeated cycles don't drift.
		_leftDoorOrigPos = leftDoor.transform.localPosition;
		_rightDoorOrigPos = rightDoor.transform.localPosition;
		_topDoorOrigPos = topDoor.transform.localPosition;
		
		_doorLightOrigAlpha = doorLight.color.a;
		
		_doorEmitterOrigPos = doorEmitter.transform.localPosition;
		_doorEmitterOrigSpread = doorEmitter.originSpreadArea;
		_doorEmitterOrigMultiplier = doorEmitter.particleMultiplier;
		_doorEmitterOrigDelay = doorEmitter.particleDelay;
		
		// The light starts invisible; opening fades it from 0 to the cached alpha.
		doorLight.color = ColorUtils.ColorAlpha(doorLight.color, 0f);
		
		building.fadeDuration = 2f;
		building.travelDelay = 1f;
	}
	
	protected override void OnStart() { }
	protected override void OnUpdate() { }

// -----------------------------------------------
// Enter Animation
// -----------------------------------------------
	
	protected override void EnterAnimation() {
		// Stops whatever phase sequence is still running before `sequence` is replaced.
		TweenUtils.KillSequence(sequence, false, true);
		
		// INIT
		doorEmitter.Init(false);
		fadePulseGroup.Activate();
		
		// SEQ
		sequence = DOTween.Sequence().OnComplete(EnterDoorOpened);

		// doors
		sequence.Insert(0f, DOTween.To(() => leftDoor.transform.localPosition, x => leftDoor.transform.localPosition = x, _leftDoorOrigPos + Vector3.left * slideDistance, stepDuration).SetEase(Ease.InOutSine));
		// All three slides start at 0 with equal duration and read the current localPosition, so a
		// door stopped mid-move continues from where it stands.
		sequence.Insert(0f, DOTween.To(() => rightDoor.transform.localPosition, x => rightDoor.transform.localPosition = x, _rightDoorOrigPos + Vector3.right * slideDistance, stepDuration).SetEase(Ease.InOutSine));
		sequence.Insert(0f, DOTween.To(() => topDoor.transform.localPosition, x => topDoor.transform.localPosition = x, _topDoorOrigPos + Vector3.up * slideDistance, stepDuration).SetEase(Ease.InOutSine));
		// DOShakePosition arguments are duration, strength, vibrato 25, randomness 100, no
		// snapping and fade-out, so the shake dies away as the slide ends.
		sequence.Insert(0f, _leftDoorInner.transform.DOShakePosition(stepDuration, shakeFactor, 25, 100f, false, true).SetEase(Ease.Linear));
		sequence.Insert(0f, _rightDoorInner.transform.DOShakePosition(stepDuration, shakeFactor, 25, 100f, false, true).SetEase(Ease.Linear));
		sequence.Insert(0f, _topDoorInner.transform.DOShakePosition(stepDuration, shakeFactor, 25, 100f, false, true).SetEase(Ease.Linear));
		
		// light
		sequence.Insert(0f, doorLight.transform.DOScaleX(1f, stepDuration).SetEase(Ease.InOutSine));
		// The fade takes the first quarter of the step: with stepDuration 2 the light is fully
		// visible at 0.5 s while its width keeps growing until 2 s.
		sequence.Insert(0f, doorLight.DOFade(_doorLightOrigAlpha, stepDuration * 0.25f).SetEase(Ease.InSine));
		
		// emittor
		sequence.Insert(0f, DOTween.To(() => doorEmitter.transform.localPosition, x => doorEmitter.transform.localPosition = x, _doorEmitterOrigPos + Vector3.up * 0.15f, stepDuration * 0.75f).SetEase(Ease.InOutSine));
		sequence.Insert(0f, DOTween.To(() => doorEmitter.originSpreadArea, x => doorEmitter.originSpreadArea = x, new Vector2(1.5f, 1.25f), stepDuration * 0.75f).SetEase(Ease.InOutSine));
		// The multiplier is an int, so this tween steps through whole values up to 6.
		sequence.Insert(0f, DOTween.To(() => doorEmitter.particleMultiplier, x => doorEmitter.particleMultiplier = x, 6, stepDuration * 0.75f).SetEase(Ease.InOutSine));
		// The delay drops to 0.1 within the first quarter, ahead of the 0.75-step spread and
		// multiplier tweens.
		sequence.Insert(0f, DOTween.To(() => doorEmitter.particleDelay, x => doorEmitter.particleDelay = x, 0.1f, stepDuration * 0.25f).SetEase(Ease.InOutSine));
		
		
		// SET
		sequence.Play();
		
		// SND
		if(!noAmbSound) {
			// The ambient loop is skipped when noAmbSound is set; the door-open sound plays either
			// way.
			PlayInnerAmbSound();
		}
		
		PlayDoorOpenSound();
	}
	
	/// <summary>
	/// Runs as OnComplete of the open sequence. With no character only AnimationHalfComplete is
	/// called, the doors stay open and EnterDoorClosed is never scheduled.
	/// </summary>
	protected override void EnterDoorOpened() {
		TweenUtils.KillSequence(sequence, false, true);
		
		if(character != null) {
			// addt
			character.sortOrder = building.worldObject.sortOrder + 1;
			character.sortOrderLocked = true;
			character.AnimationBool("walk", true);

			// SEQ
			sequence = DOTween.Sequence().OnComplete(EnterDoorClosed);
		
			// doors
			sequence.Insert(0f, DOTween.To(() => leftDoor.transform.localPosition, x => leftDoor.transform.localPosition = x, _leftDoorOrigPos, stepDuration).SetEase(Ease.InOutSine));
			sequence.Insert(0f, DOTween.To(() => rightDoor.transform.localPosition, x => rightDoor.transform.localPosition = x, _rightDoorOrigPos, stepDuration).SetEase(Ease.InOutSine));
			sequence.Insert(0f, DOTween.To(() => topDoor.transform.localPosition, x => topDoor.transform.localPosition = x, _topDoorOrigPos, stepDuration).SetEase(Ease.InOutSine));
			sequence.Insert(0f, _leftDoorInner.transform.DOShakePosition(stepDuration, shakeFactor, 25, 100f, false, true).SetEase(Ease.Linear));
			sequence.Insert(0f, _rightDoorInner.transform.DOShakePosition(stepDuration, shakeFactor, 25, 100f, false, true).SetEase(Ease.Linear));
			sequence.Insert(0f, _topDoorInner.transform.DOShakePosition(stepDuration, shakeFactor, 25, 100f, false, true).SetEase(Ease.Linear));

			// faller
			sequence.Insert(0f, DOTween.To(() => ( character.transform.position ), x => character.transform.position = x, base.transform.position + (Vector3.up * 0.32f), 0.5f).SetEase(Ease.InSine));
			// The target is computed once from the scale at build time: a (1, 1, 1) character
			// heads to (0.85, 0.85, 1), with z forced to 1.
			sequence.Insert(0f, DOTween.To(() => ( character.transform.localScale ), x => character.transform.localScale = x, new Vector3(character.transform.localScale.x * 0.85f, character.transform.localScale.y * 0.85f, 1f), 0.5f).SetEase(Ease.InCubic));
			// Alpha drops to 0 in the last 0.1 s of the 0.5 s move, from 0.4 to 0.5.
			sequence.Insert(0.4f, DOTween.To(() => ( character.alpha ), x => { character.alpha = x; }, 0f, 0.1f).SetEase(Ease.Linear));
		
			// light
			sequence.Insert(0f, doorLight.transform.DOScaleX(0f, stepDuration).SetEase(Ease.InOutSine));
			// The light fades in the last quarter while its width shrinks: with stepDuration 2,
			// from 1.5 s to 2 s.
			sequence.Insert(stepDuration * 0.75f, doorLight.DOFade(0f, stepDuration * 0.25f).SetEase(Ease.OutSine));
			
			// emittor
			sequence.Insert(0f, DOTween.To(() => doorEmitter.transform.localPosition, x => doorEmitter.transform.localPosition = x, _doorEmitterOrigPos, stepDuration * 0.75f).SetEase(Ease.InOutSine));
			sequence.Insert(0f, DOTween.To(() => doorEmitter.originSpreadArea, x => doorEmitter.originSpreadArea = x, _doorEmitterOrigSpread, stepDuration * 0.75f).SetEase(Ease.InOutSine));
			sequence.Insert(0f, DOTween.To(() => doorEmitter.particleMultiplier, x => doorEmitter.particleMultiplier = x, _doorEmitterOrigMultiplier, stepDuration * 0.75f).SetEase(Ease.InOutSine));
			// The delay rises to 10 only in the final quarter; EnterDoorClosed then sets the
			// cached value directly.
			sequence.Insert(stepDuration * 0.75f, DOTween.To(() => doorEmitter.particleDelay, x => doorEmitter.particleDelay = x, 10f, stepDuration * 0.25f).SetEase(Ease.InOutSine));
		
			// snd
			sequence.InsertCallback(sequence.Duration(true) - 2f, StopInnerAmbSound);
		
			// PLAY
			sequence.Play();
			
			PlayDoorCloseSound();
		}

		// Reported as soon as closing starts, not when it ends.
		AnimationHalfComplete();
	}
	
	/// <summary>
	/// Only scheduled from inside the character check in EnterDoorClosed's caller, so character is
	/// non-null here.
	/// </summary>
	private void EnterDoorClosed() {
		character.AnimationBool("walk", false);
		character.sortOrderLocked = false;
		
		doorEmitter.particleDelay = _doorEmitterOrigDelay;
		doorEmitter.Stop();
		
		fadePulseGroup.Deactivate();
		
		// Normally does nothing because the 2 s callback already cleared the link; otherwise it
		// cuts any remaining ambient at once.
		StopInnerAmbSoundPass(0f);

		AnimationComplete();
	}

// -----------------------------------------------
// Exit Animation
// -----------------------------------------------
	
	protected override void ExitAnimation() {
		TweenUtils.KillSequence(sequence, false, true);
		
		// addt
		character.sortOrder = building.worldObject.sortOrder + 1;
		character.sortOrderLocked = true;
		character.AnimationBool("walk", true);
		
		// timeDelay
		float timeDelay = 0f;
		// The player's own avatar gets a 0.5 s lead-in; every door, light, emitter and sound step
		// below is offset by it.
		if(character == Game.Session.playerAvatar.character) {
			timeDelay = 0.5f;
		}
		
		// fall down pt.1
		character.alpha = 0f;
		// Recreates the state entering ends in (hidden, scaled 0.85 on x and y, 0.32 above the
		// origin) so the character can emerge from the doorway.
		character.transform.localScale = new Vector3(character.transform.localScale.x * 0.85f, character.transform.localScale.y * 0.85f, 1f);
		character.transform.position = base.transform.position + (Vector3.up * 0.32f);

		// init emitter
		doorEmitter.particleDelay = 1.25f;
		// particleDelay is set to 1.25 before Init, and the opening tween later lowers it to 0.1.
		doorEmitter.Init(false);
		
		fadePulseGroup.Activate();
		
		// SEQ
		sequence = DOTween.Sequence().OnComplete(ExitDoorOpened);

		// doors
		sequence.Insert(timeDelay, DOTween.To(() => leftDoor.transform.localPosition, x => leftDoor.transform.localPosition = x, _leftDoorOrigPos + Vector3.left * slideDistance, stepDuration).SetEase(Ease.InOutSine));
		sequence.Insert(timeDelay, DOTween.To(() => rightDoor.transform.localPosition, x => rightDoor.transform.localPosition = x, _rightDoorOrigPos + Vector3.right * slideDistance, stepDuration).SetEase(Ease.InOutSine));
		sequence.Insert(timeDelay, DOTween.To(() => topDoor.transform.localPosition, x => topDoor.transform.localPosition = x, _topDoorOrigPos + Vector3.up * slideDistance, stepDuration).SetEase(Ease.InOutSine));
		sequence.Insert(timeDelay, _leftDoorInner.transform.DOShakePosition(stepDuration, shakeFactor, 25, 100f, false, true).SetEase(Ease.Linear));
		sequence.Insert(timeDelay, _rightDoorInner.transform.DOShakePosition(stepDuration, shakeFactor, 25, 100f, false, true).SetEase(Ease.Linear));
		sequence.Insert(timeDelay, _topDoorInner.transform.DOShakePosition(stepDuration, shakeFactor, 25, 100f, false, true).SetEase(Ease.Linear));
		
		// faller
		sequence.Insert(timeDelay + (stepDuration - 0.5f), DOTween.To(() => ( character.transform.position ), x => character.transform.position = x, base.transform.position + (Vector3.down * 0.25f), 0.5f).SetEase(Ease.OutSine));
		// The target is Vector3.one, not the scale the character had before ExitAnimation shrank
		// it.
		sequence.Insert(timeDelay + (stepDuration - 0.5f), DOTween.To(() => ( character.transform.localScale ), x => character.transform.localScale = x, Vector3.one, 0.5f).SetEase(Ease.OutCubic));
		// The character becomes visible in the first 0.1 s of its 0.5 s emergence.
		sequence.Insert(timeDelay + (stepDuration - 0.5f), DOTween.To(() => ( character.alpha ), x => character.alpha = x, 1f, 0.1f).SetEase(Ease.Linear));
		
		// light
		sequence.Insert(timeDelay, doorLight.transform.DOScaleX(1f, stepDuration).SetEase(Ease.InOutSine));
		sequence.Insert(timeDelay, doorLight.DOFade(_doorLightOrigAlpha, stepDuration * 0.25f).SetEase(Ease.InSine));
		
		// emittor
		sequence.Insert(timeDelay, DOTween.To(() => doorEmitter.transform.localPosition, x => doorEmitter.transform.localPosition = x, _doorEmitterOrigPos + Vector3.up * 0.15f, stepDuration * 0.75f).SetEase(Ease.InOutSine));
		sequence.Insert(timeDelay, DOTween.To(() => doorEmitter.originSpreadArea, x => doorEmitter.originSpreadArea = x, new Vector2(1.5f, 1.25f), stepDuration * 0.75f).SetEase(Ease.InOutSine));
		sequence.Insert(timeDelay, DOTween.To(() => doorEmitter.particleMultiplier, x => doorEmitter.particleMultiplier = x, 6, stepDuration * 0.75f).SetEase(Ease.InOutSine));
		sequence.Insert(timeDelay, DOTween.To(() => doorEmitter.particleDelay, x => doorEmitter.particleDelay = x, 0.1f, stepDuration * 0.25f).SetEase(Ease.InOutSine));
		
		// snd
		if(!noAmbSound) {
			// Scheduled as callbacks at timeDelay so the sounds start with the doors instead of
			// immediately.
			sequence.InsertCallback(timeDelay, PlayInnerAmbSound);
		}
		sequence.InsertCallback(timeDelay, PlayDoorOpenSound);
		
		// PLAY
		sequence.Play();
	}
	
	/// <summary>
	/// Unlike entering, the character is released before the doors close, not after.
	/// </summary>
	protected override void ExitDoorOpened() {
		TweenUtils.KillSequence(sequence, false, true);
		
		character.AnimationBool("walk", false);
		character.sortOrderLocked = false;
		
		// SEQ
		sequence = DOTween.Sequence().OnComplete(ExitDoorClosed);

		// doors
		sequence.Insert(0f, DOTween.To(() => leftDoor.transform.localPosition, x => leftDoor.transform.localPosition = x, _leftDoorOrigPos, stepDuration).SetEase(Ease.InOutSine));
		sequence.Insert(0f, DOTween.To(() => rightDoor.transform.localPosition, x => rightDoor.transform.localPosition = x, _rightDoorOrigPos, stepDuration).SetEase(Ease.InOutSine));
		sequence.Insert(0f, DOTween.To(() => topDoor.transform.localPosition, x => topDoor.transform.localPosition = x, _topDoorOrigPos, stepDuration).SetEase(Ease.InOutSine));
		sequence.Insert(0f, _leftDoorInner.transform.DOShakePosition(stepDuration, shakeFactor, 25, 100f, false, true).SetEase(Ease.Linear));
		sequence.Insert(0f, _rightDoorInner.transform.DOShakePosition(stepDuration, shakeFactor, 25, 100f, false, true).SetEase(Ease.Linear));
		sequence.Insert(0f, _topDoorInner.transform.DOShakePosition(stepDuration, shakeFactor, 25, 100f, false, true).SetEase(Ease.Linear));
			
		// light
		sequence.Insert(0f, doorLight.transform.DOScaleX(0f, stepDuration).SetEase(Ease.InOutSine));
		sequence.Insert(stepDuration * 0.75f, doorLight.DOFade(0f, stepDuration * 0.25f).SetEase(Ease.OutSine));
		
		// emittor
		sequence.Insert(0f, DOTween.To(() => doorEmitter.transform.localPosition, x => doorEmitter.transform.localPosition = x, _doorEmitterOrigPos, stepDuration * 0.75f).SetEase(Ease.InOutSine));
		sequence.Insert(0f, DOTween.To(() => doorEmitter.originSpreadArea, x => doorEmitter.originSpreadArea = x, _doorEmitterOrigSpread, stepDuration * 0.75f).SetEase(Ease.InOutSine));
		sequence.Insert(0f, DOTween.To(() => doorEmitter.particleMultiplier, x => doorEmitter.particleMultiplier = x, _doorEmitterOrigMultiplier, stepDuration * 0.75f).SetEase(Ease.InOutSine));
		sequence.Insert(stepDuration * 0.75f, DOTween.To(() => doorEmitter.particleDelay, x => doorEmitter.particleDelay = x, 10f, stepDuration * 0.25f).SetEase(Ease.InOutSine));

		// snd
		sequence.InsertCallback(sequence.Duration(true) - 2f, StopInnerAmbSound);
		
		if(exitDelay) {
			// The emitter already sits at its rest position after the earlier tween, so this
			// mainly acts as a 1 s wait.
			sequence.Append(doorEmitter.transform.DOLocalMove(_doorEmitterOrigPos, 1f));
		}
		
		// PLAY
		sequence.Play();
		
		// Reported as closing starts, before PlayDoorCloseSound.
		AnimationHalfComplete();

		PlayDoorCloseSound();
	}
	
	private void ExitDoorClosed() {
		// Undoes the rise to 10 from the closing tweens.
		doorEmitter.particleDelay = _doorEmitterOrigDelay;
		doorEmitter.Stop();
		
		fadePulseGroup.Deactivate();
		
		// As in EnterDoorClosed, this cuts the ambient only if the 2 s callback has not already
		// released it.
		StopInnerAmbSoundPass(0f);

		AnimationComplete();
	}

// -----------------------------------------------
// Sounds
// -----------------------------------------------

	private void PlayInnerAmbSound() {
		// Skip if the ambient is already playing
		if(_innerAmbAudioLink != null && sfxInnerAmb.clip != null) {
			// This returns only when a link is held and a clip is set; otherwise a new loop starts
			// and replaces the held link.
			return;
		}

		// The loop starts at volume 0 and the next line raises it to the configured volume over 2
		// s.
		_innerAmbAudioLink = Game.Session.Audio.Play(AudioCategory.SOUND, sfxInnerAmb.clip, 0f, sfxInnerAmb.pitch, false, true);
		_innerAmbAudioLink.VolumeTo(sfxInnerAmb.volume, 2f);
	}
	
	private void StopInnerAmbSound() {
		// The 2 s fade matches the callback inserted 2 s before each closing sequence ends.
		StopInnerAmbSoundPass(2f);
	}
	
	private void StopInnerAmbSoundPass(float duration) {
		// With no held link there is nothing to fade.
		if(_innerAmbAudioLink == null) return;
		
		_innerAmbAudioLink.FadeOut(duration);
		// Cleared right after FadeOut so the guard in PlayInnerAmbSound lets a later phase start a
		// new loop.
		_innerAmbAudioLink = null;
	}
}
