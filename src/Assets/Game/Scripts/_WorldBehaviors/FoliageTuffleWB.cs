/*
 * Makes a piece of foliage wobble when a character enters it: a squash-and-stretch bounce, a
 * side-to-side sway, or both, built as one DOTween sequence in OnCharacterEnter. A new tuffle can
 * only start once the previous one has finished, and the sway tilts away from the side the
 * character came from. Only the player's avatar triggers a sound. OnStart must run first so the
 * liftable check that picks the sound is in place, and Stop and Destructor kill whatever sequence
 * is still live.
 */
using UnityEngine;
using DG.Tweening;
using Rewired;

public class FoliageTuffleWB : WorldBehavior 
{
	public float bounceFactor;
	public float rotationDegrees;
	public float tuffleDuration;
	
	private LiftableWB _liftable;

	private Sequence _tuffleSequence;

	protected override void OnStart() 
	{
		_liftable = gameObject.GetComponent<LiftableWB> ();
	}

	protected override void OnCharacterEnter(Character character)
	{
		// Entering again while a tuffle is playing is ignored, so a character running back and
		// forth cannot restart the animation mid-swing.
		if (_tuffleSequence != null && _tuffleSequence.IsPlaying ()) 
			return;
		
		TweenUtils.KillSequence (_tuffleSequence, false);		
		_tuffleSequence = DOTween.Sequence ();

		if (bounceFactor != 0f) 
		{
			// The three scale keys start at 0, 1/3 and 2/3 of tuffleDuration and each lasts a
			// third of it. With bounceFactor 0.2 the scale goes to (1.2, 0.9, 1), then (0.95, 1.1,
			// 1), then back to 1, each multiplied by origScale.
			_tuffleSequence.Insert (0f, transform.DOScale (Vector3.Scale (new Vector3 (1f + bounceFactor, 1f - bounceFactor * 0.5f, 1f), origScale), tuffleDuration / 3f).SetEase (Ease.OutSine));
			_tuffleSequence.Insert (tuffleDuration / 3f, transform.DOScale (Vector3.Scale (new Vector3 (1f - bounceFactor * 0.25f, 1f + bounceFactor * 0.5f, 1f), origScale), tuffleDuration / 3f).SetEase (Ease.InOutSine));
			_tuffleSequence.Insert (tuffleDuration / 1.5f, transform.DOScale (Vector3.Scale (Vector3.one, origScale), tuffleDuration / 3f).SetEase (Ease.InSine));
		}

		if (rotationDegrees != 0f) 
		{
			// Positive rotationDegrees tilts one way when the character is at or right of the
			// foliage; it is negated when the character is to the left.
			float rotationDegreesFlip = rotationDegrees;
			if (character.transform.position.x - transform.position.x < 0f) rotationDegreesFlip *= -1f;

			// Append queues these after everything already in the sequence, so when both effects
			// are set the sway starts once the bounce ends. The seven steps take 0.15 + 5 × 0.14 +
			// 0.15 = 1.0 × tuffleDuration. The swing narrows from full to half to a quarter angle
			// each way, then settles at 0. Each step keeps the Euler X angle read while the
			// sequence is built and forces Y to 0.
			_tuffleSequence.Append (DOTween.To (() => transform.localRotation, x => transform.localRotation = x, new Vector3 (transform.localRotation.eulerAngles.x, 0f, rotationDegreesFlip), tuffleDuration * 0.15f).SetEase (Ease.InOutSine));
			_tuffleSequence.Append (DOTween.To (() => transform.localRotation, x => transform.localRotation = x, new Vector3 (transform.localRotation.eulerAngles.x, 0f, -rotationDegreesFlip), tuffleDuration * 0.14f).SetEase (Ease.InOutSine));
			_tuffleSequence.Append (DOTween.To (() => transform.localRotation, x => transform.localRotation = x, new Vector3 (transform.localRotation.eulerAngles.x, 0f, rotationDegreesFlip * 0.5f), tuffleDuration * 0.14f).SetEase (Ease.InOutSine));
			_tuffleSequence.Append (DOTween.To (() => transform.localRotation, x => transform.localRotation = x, new Vector3 (transform.localRotation.eulerAngles.x, 0f, -rotationDegreesFlip * 0.5f), tuffleDuration * 0.14f).SetEase (Ease.InOutSine));
			_tuffleSequence.Append (DOTween.To (() => transform.localRotation, x => transform.localRotation = x, new Vector3 (transform.localRotation.eulerAngles.x, 0f, rotationDegreesFlip * 0.25f), tuffleDuration * 0.14f).SetEase (Ease.InOutSine));
			_tuffleSequence.Append (DOTween.To (() => transform.localRotation, x => transform.localRotation = x, new Vector3 (transform.localRotation.eulerAngles.x, 0f, -rotationDegreesFlip * 0.25f), tuffleDuration * 0.14f).SetEase (Ease.InOutSine));
			_tuffleSequence.Append (DOTween.To (() => transform.localRotation, x => transform.localRotation = x, new Vector3 (transform.localRotation.eulerAngles.x, 0f, 0f), tuffleDuration * 0.15f).SetEase (Ease.InOutSine));
		}

		_tuffleSequence.Play ();

		// Pitch is randomised ±0.2 around the library pitch. The rotate sound plays only when the
		// object has no LiftableWB and no bounce is set.
		if (character == Game.Session.playerAvatar.character)
		{
			if (bounceFactor != 0f) 
			{
				Game.Session.Audio.Play (AudioCategory.SOUND, Game.Session.soundLibrary.sfxFoilageTuffleBounce.clip, Game.Session.soundLibrary.sfxFoilageTuffleBounce.volume, UnityEngine.Random.Range(Game.Session.soundLibrary.sfxFoilageTuffleBounce.pitch - 0.2f, Game.Session.soundLibrary.sfxFoilageTuffleBounce.pitch + 0.2f), false, false, 0f);
			}
			else if (_liftable == null)
			{
				Game.Session.Audio.Play (AudioCategory.SOUND, Game.Session.soundLibrary.sfxFoilageTuffleRotate.clip, Game.Session.soundLibrary.sfxFoilageTuffleRotate.volume, UnityEngine.Random.Range(Game.Session.soundLibrary.sfxFoilageTuffleRotate.pitch - 0.2f, Game.Session.soundLibrary.sfxFoilageTuffleRotate.pitch + 0.2f), false, false, 0f);
			}
		}
	}

	public void Stop ()
	{
		// Public so other code can cut a running tuffle short. It is the only call here that
		// passes true to KillSequence.
		TweenUtils.KillSequence (_tuffleSequence, true);
	}

	protected override void Destructor ()
	{
		TweenUtils.KillSequence (_tuffleSequence, false);
	}
}
