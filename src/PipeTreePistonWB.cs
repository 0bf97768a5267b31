/*
 * Toggles a piston between two local heights on each interaction, saving the position in
 * playerData.state (0 bottom, 1 top). OnStart snaps to the saved height. Interacting flips the
 * state, plays the grab animation, and tweens the piston for one second after a 0.25 second delay.
 * Interaction is blocked until the tween completes, while PistonMovedEvent fires right away.
 */
using FullInspector;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class PipeTreePistonWB : WorldBehavior {
	public delegate void PipeTreePistonWBDelegate(PipeTreePistonWB piston);
	public event PipeTreePistonWBDelegate PistonMovedEvent = null;

	private const string GRAB_ANIM_TRIGGER = "grab";
	public const float PISTON_Y_BOTTOM = 0.6f;
	public const float PISTON_Y_TOP = 1.33f;

	public WorldObject piston;
	public AudioClipVolPit sfxMove;

	private Sequence _pistonSequence;

	protected override void OnStart() {
		// Any other state value leaves the piston where the scene placed it.
		switch (worldObject.playerData.state) {
			case 0:
				piston.transform.localPosition = new Vector3(piston.transform.localPosition.x, PISTON_Y_BOTTOM, 0);
			break;
			case 1:
				piston.transform.localPosition = new Vector3(piston.transform.localPosition.x, PISTON_Y_TOP, 0);
			break;
		}
	}

	protected override void OnCharacterInteract(Character character) {
		// Only OnPistonAnimationComplete turns this back on, so a second press cannot start a
		// tween mid-move.
		canInteract = false;

		if (worldObject.playerData.state == 0) {
			worldObject.playerData.UpdateState(1, transform.position);
		}
		else {
			worldObject.playerData.UpdateState(0, transform.position);
		}

		character.FaceTowards(transform.position);
		character.AnimationTrigger(GRAB_ANIM_TRIGGER);

		// Kills the old sequence before replacing it so that two tweens never drive the piston at
		// once.
		TweenUtils.KillSequence(_pistonSequence);
		_pistonSequence = DOTween.Sequence().OnComplete(OnPistonAnimationComplete);
		// Reads the state after the flip: if it is now 0, the piston moves down to 0.6; if it is
		// 1, up to 1.33.
		_pistonSequence.Insert(0.25f, piston.transform.DOLocalMoveY(worldObject.playerData.state == 0 ? PISTON_Y_BOTTOM : PISTON_Y_TOP, 1).SetEase(Ease.InOutSine));
		_pistonSequence.InsertCallback(0.25f, PlayMoveSound);
		_pistonSequence.Play();

		// Fires when the move starts, before the piston reaches its new height.
		if (PistonMovedEvent != null) {
			PistonMovedEvent(this);
		}
	}

	private void OnPistonAnimationComplete() {
		canInteract = true;
	}

	private void PlayMoveSound() {
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxMove);
	}

	protected override void Destructor() {
		TweenUtils.KillSequence(_pistonSequence);
	}
}
