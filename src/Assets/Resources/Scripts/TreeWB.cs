/*
 * Lets a character shake a tree. Each interaction plays a damped side-to-side wobble on the trunk
 * and on the optional leaves object, spawns a leaf emitter, triggers the character's shake
 * animation and records the tree as shaken in its player data. State 1 in that data means shaken.
 * With singleShake set, that state turns off interaction both at start and after the first shake.
 * Other code can arm a fruit-drop sound through fruitDropping, and the next shake uses it up.
 */
using System;
using System.Linq;
using UnityEngine;
using Random = UnityEngine.Random;
using Rewired;
using DG.Tweening;

public class TreeWB : WorldBehavior {
	public delegate void TreeWBDelegate();
	/// <summary>
	/// Raised on every shake before the sounds play, so a handler may still set fruitDropping and
	/// have the fruit sound play for this same shake.
	/// </summary>
	public event TreeWBDelegate TreeShakeEvent;

	private const string SHAKE_ANIM_TRIGGER = "shake";

	/// <summary>
	/// Optional; when null, both the leaves wobble and the leaf emitter are skipped.
	/// </summary>
	public WorldObject leaves;
	public ParticleEmitter2D leavesEmitterPrefab;
	/// <summary>
	/// Peak z-rotation of the trunk swing in degrees; zero or less turns the trunk wobble off.
	/// </summary>
	public float trunkShakeDegrees;
	public float leavesShakeDegrees;
	public float shakeDuration;
	public bool singleShake;
	public AudioClipVolPit sfxShake;
	public AudioClipVolPit sfxFruitDrop;

	private Sequence _trunkSequence;
	private Sequence _leavesSequence;
	private bool _fruitDropping;

	/// <summary>
	/// Write-only flag set by other code. It is read and cleared at the end of each shake, so it
	/// applies to one shake only.
	/// </summary>
	public bool fruitDropping { set { _fruitDropping = value; } }

	protected override void OnStart() {
		// Restores the one-shot lock for a tree that saved player data already marks as shaken.
		if(singleShake && worldObject.playerData.state == 1) {
			canInteract = false;
		}
	}

	protected override void OnCharacterEnter(Character character) {
	}

	protected override void OnCharacterExit(Character character) {
	}

	protected override void OnCharacterInteract(Character character) {
		character.FaceTowards(transform.position);

		// Kills any running wobble first, so repeated shakes restart the motion instead of
		// stacking tweens on the same rotation.
		TweenUtils.KillSequence(_trunkSequence, false, true);
		TweenUtils.KillSequence(_leavesSequence, false, true);

		if(trunkShakeDegrees > 0f) {
			// rotate back and forth on z axis
			_trunkSequence = DOTween.Sequence();
			// Nine steps swing to +1, -1, +0.75, -0.75, +0.5, -0.5, +0.25 and -0.25 of the peak,
			// then back to 0. The outer two steps each take 0.0625 of shakeDuration and the seven
			// middle ones 0.125, summing to exactly 1, so shakeDuration 0.8 gives a 0.8 s wobble.
			// The x angle is read as each step is built, which keeps the current tilt, while y is
			// forced to 0.
			_trunkSequence.Append(DOTween.To(() => { return transform.localRotation; }, x => { transform.localRotation = x; }, new Vector3(transform.localRotation.eulerAngles.x, 0f, trunkShakeDegrees), shakeDuration * 0.0625f).SetEase(Ease.InOutSine));
			_trunkSequence.Append(DOTween.To(() => { return transform.localRotation; }, x => { transform.localRotation = x; }, new Vector3(transform.localRotation.eulerAngles.x, 0f, -trunkShakeDegrees), shakeDuration * 0.125f).SetEase(Ease.InOutSine));
			_trunkSequence.Append(DOTween.To(() => { return transform.localRotation; }, x => { transform.localRotation = x; }, new Vector3(transform.localRotation.eulerAngles.x, 0f, trunkShakeDegrees * 0.75f), shakeDuration * 0.125f).SetEase(Ease.InOutSine));
			_trunkSequence.Append(DOTween.To(() => { return transform.localRotation; }, x => { transform.localRotation = x; }, new Vector3(transform.localRotation.eulerAngles.x, 0f, -trunkShakeDegrees * 0.75f), shakeDuration * 0.125f).SetEase(Ease.InOutSine));
			_trunkSequence.Append(DOTween.To(() => { return transform.localRotation; }, x => { transform.localRotation = x; }, new Vector3(transform.localRotation.eulerAngles.x, 0f, trunkShakeDegrees * 0.5f), shakeDuration * 0.125f).SetEase(Ease.InOutSine));
			_trunkSequence.Append(DOTween.To(() => { return transform.localRotation; }, x => { transform.localRotation = x; }, new Vector3(transform.localRotation.eulerAngles.x, 0f, -trunkShakeDegrees * 0.5f), shakeDuration * 0.125f).SetEase(Ease.InOutSine));
			_trunkSequence.Append(DOTween.To(() => { return transform.localRotation; }, x => { transform.localRotation = x; }, new Vector3(transform.localRotation.eulerAngles.x, 0f, trunkShakeDegrees * 0.25f), shakeDuration * 0.125f).SetEase(Ease.InOutSine));
			_trunkSequence.Append(DOTween.To(() => { return transform.localRotation; }, x => { transform.localRotation = x; }, new Vector3(transform.localRotation.eulerAngles.x, 0f, -trunkShakeDegrees * 0.25f), shakeDuration * 0.125f).SetEase(Ease.InOutSine));
			_trunkSequence.Append(DOTween.To(() => { return transform.localRotation; }, x => { transform.localRotation = x; }, new Vector3(transform.localRotation.eulerAngles.x, 0f, 0f), shakeDuration * 0.0625f).SetEase(Ease.InOutSine));
			_trunkSequence.Play();
		}

		if(leaves != null && leavesShakeDegrees > 0f) {
			// rotate back and forth on z axis
			_leavesSequence = DOTween.Sequence();
			// Uses the same damped pattern as the trunk, but with x and y zeroed, so the leaves
			// rotate only about z relative to their parent.
			_leavesSequence.Append(DOTween.To(() => { return leaves.transform.localRotation; }, x => { leaves.transform.localRotation = x; }, new Vector3(0f, 0f, leavesShakeDegrees), shakeDuration * 0.0625f).SetEase(Ease.InOutSine));
			_leavesSequence.Append(DOTween.To(() => { return leaves.transform.localRotation; }, x => { leaves.transform.localRotation = x; }, new Vector3(0f, 0f, -leavesShakeDegrees), shakeDuration * 0.125f).SetEase(Ease.InOutSine));
			_leavesSequence.Append(DOTween.To(() => { return leaves.transform.localRotation; }, x => { leaves.transform.localRotation = x; }, new Vector3(0f, 0f, leavesShakeDegrees * 0.75f), shakeDuration * 0.125f).SetEase(Ease.InOutSine));
			_leavesSequence.Append(DOTween.To(() => { return leaves.transform.localRotation; }, x => { leaves.transform.localRotation = x; }, new Vector3(0f, 0f, -leavesShakeDegrees * 0.75f), shakeDuration * 0.125f).SetEase(Ease.InOutSine));
			_leavesSequence.Append(DOTween.To(() => { return leaves.transform.localRotation; }, x => { leaves.transform.localRotation = x; }, new Vector3(0f, 0f, leavesShakeDegrees * 0.5f), shakeDuration * 0.125f).SetEase(Ease.InOutSine));
			_leavesSequence.Append(DOTween.To(() => { return leaves.transform.localRotation; }, x => { leaves.transform.localRotation = x; }, new Vector3(0f, 0f, -leavesShakeDegrees * 0.5f), shakeDuration * 0.125f).SetEase(Ease.InOutSine));
			_leavesSequence.Append(DOTween.To(() => { return leaves.transform.localRotation; }, x => { leaves.transform.localRotation = x; }, new Vector3(0f, 0f, leavesShakeDegrees * 0.25f), shakeDuration * 0.125f).SetEase(Ease.InOutSine));
			_leavesSequence.Append(DOTween.To(() => { return leaves.transform.localRotation; }, x => { leaves.transform.localRotation = x; }, new Vector3(0f, 0f, -leavesShakeDegrees * 0.25f), shakeDuration * 0.125f).SetEase(Ease.InOutSine));
			_leavesSequence.Append(DOTween.To(() => { return leaves.transform.localRotation; }, x => { leaves.transform.localRotation = x; }, new Vector3(0f, 0f, 0f), shakeDuration * 0.0625f).SetEase(Ease.InOutSine));
			_leavesSequence.Play();
		}

		if(leaves != null && leavesEmitterPrefab != null) {
			// Spawns a fresh emitter on each shake and parents it to the tree, one sort index
			// above the leaves so its particles draw in front of them.
			ParticleEmitter2D emitter = Instantiate(leavesEmitterPrefab);
			emitter.worldObject.AttachToParent(worldObject, 0);
			emitter.worldObject.childSortIndex = leaves.childSortIndex + 1;
			// The prefab's local offset and scale are copied after attaching, so they apply
			// relative to the tree.
			emitter.transform.localPosition = leavesEmitterPrefab.transform.localPosition;
			emitter.transform.localScale = leavesEmitterPrefab.transform.localScale;
			emitter.duration = shakeDuration;
		}
		
		character.AnimationTrigger(SHAKE_ANIM_TRIGGER);
		// Records the shaken state that OnStart checks.
		worldObject.playerData.UpdateState(1, transform.position);
		if(singleShake) {
			canInteract = false;
		}

		if(TreeShakeEvent != null) TreeShakeEvent();
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxShake);
		// Plays the fruit sound only when armed, then clears the flag so it cannot carry over to
		// the next shake.
		if(_fruitDropping) Game.Session.Audio.Play(AudioCategory.SOUND, sfxFruitDrop);
		_fruitDropping = false;
	}

	protected override void Destructor() {
		// Stops both wobbles on teardown so no tween keeps writing to these transforms.
		TweenUtils.KillSequence(_trunkSequence, false, true);
		TweenUtils.KillSequence(_leavesSequence, false, true);
	}
}
