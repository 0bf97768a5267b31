/*
 * Drives a three-step exorcism, with each step registered under an action name in OnStart. Start
 * and Continue build DOTween sequences that ramp up the spirit emitter, and Finish swaps the
 * possessed doll for Lily and fires a particle burst. Every step kills the previous sequence
 * first, so only one runs at a time.
 */
using UnityEngine;
using DG.Tweening;

public class DollExorcismWB : WorldBehavior {
	const string ACTION_NAME_START_EXORCISM = "start_exorcism";
	const string ACTION_NAME_CONTINUE_EXORCISM = "continue_exorcism";
	const string ACTION_NAME_FINISH_EXORCISM = "finish_exorcism";

	public Npc possessedLilyNpc;
	public Npc lilyNpc;

	public ParticleEmitter2D spiritEmitter;
	public ParticleEmitter2D burstEmitter;

	Sequence _exoSequence;

	protected override void OnStart() {
		actionList.Add(ACTION_NAME_START_EXORCISM, StartExorcism);
		actionList.Add(ACTION_NAME_CONTINUE_EXORCISM, ContinueExorcism);
		actionList.Add(ACTION_NAME_FINISH_EXORCISM, FinishExorcism);
	}

	void StartExorcism() {
		// Killing any running sequence keeps an earlier tween from writing to spiritEmitter.force
		// alongside this one.
		TweenUtils.KillSequence(_exoSequence);
		// Both emitters sit on the possessed doll, so the burst later plays where she stood.
		spiritEmitter.transform.position = possessedLilyNpc.character.transform.position;
		burstEmitter.transform.position = possessedLilyNpc.character.transform.position;
		spiritEmitter.Init(false);

		_exoSequence = DOTween.Sequence()
			.OnComplete(StartAnimationComplete);
		// Force rises linearly from its current value to 1 over 2 seconds; executingAction stays
		// set until that tween completes.
		_exoSequence.Insert(0.0f, DOTween.To(
			() => spiritEmitter.force, 
			x => spiritEmitter.force = x, 
			1.0f, 
			2.0f).SetEase(Ease.Linear));
		_exoSequence.Play();
	}

	void StartAnimationComplete() {
		executingAction = false;
	}


	void ContinueExorcism() {
		TweenUtils.KillSequence(_exoSequence);

		// The sequence completes at 2.5 seconds, when the force tween ends; the delay and
		// multiplier tweens finish at 1 second.
		_exoSequence = DOTween.Sequence()
			.OnComplete(ContinueAnimationComplete);
		_exoSequence.Insert(0.0f, DOTween.To(
			() => spiritEmitter.particleDelay, 
			x => spiritEmitter.particleDelay = x, 
			0.05f, 
			1.0f).SetEase(Ease.Linear));
		_exoSequence.Insert(0.0f, DOTween.To(
			() => spiritEmitter.particleMultiplier, 
			x => spiritEmitter.particleMultiplier = x, 
			5, 
			1.0f).SetEase(Ease.Linear));
		_exoSequence.Insert(0.0f, DOTween.To(
			() => spiritEmitter.force, 
			x => spiritEmitter.force = x, 
			1.0f, 
			2.5f).SetEase(Ease.Linear));
		_exoSequence.Play();
	}

	void ContinueAnimationComplete() {
		executingAction = false;
	}

	void FinishExorcism() {
		TweenUtils.KillSequence(_exoSequence);

		// get the current position
		Vector3 pos = possessedLilyNpc.character.transform.position;
		// remove the doll
		Game.Session.Characters.RemoveCharacter(possessedLilyNpc.characterDefinition);
		// move Lily in
		lilyNpc.Activate(false);
		// pos was read before the doll was removed, so Lily appears exactly where the doll stood.
		lilyNpc.character.transform.position = pos;
		lilyNpc.character.FaceTowards(Game.Session.playerAvatar.transform.position, true, true, -1f, -1f, true);

		// Oneshot burst of particles
		spiritEmitter.Stop();
		// The spirit stream stops and the burst starts in the same frame; unlike the earlier
		// steps, this action clears executingAction at once.
		burstEmitter.Init(false);

		// GO
		executingAction = false;
	}

	protected override void Destructor() {
		// Kills any running exorcism tween so it won't keep writing to spiritEmitter after
		// teardown.
		TweenUtils.KillSequence(_exoSequence);
	}
}
