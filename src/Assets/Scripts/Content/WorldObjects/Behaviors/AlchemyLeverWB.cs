/*
 * Rotates a lever between three angles matching a saved state of 0, 1 or 2 and advances that state
 * on each interaction. It animates the pull with a tween and a sound, and raises
 * AlchemyLeverPulledEvent when the character's grab animation reaches its step event.
 */
using DG.Tweening;
using UnityEngine;

/// <summary>
/// World behavior for alchemy lever.
/// </summary>
public class AlchemyLeverWB : WorldBehavior
{
	public delegate void AlchemyLeverWBDelegate(AlchemyLeverWB alchemyLever);

	private const string GRAB_ANIM_TRIGGER = "grab";

	public event AlchemyLeverWBDelegate AlchemyLeverPulledEvent;

	public WorldObject lever;

	private Sequence _leverSequence;

	protected override void OnStart ()
	{
		// Snaps the lever straight to the saved state with no tween; any state outside 0 to 2
		// leaves the rotation untouched.
		switch(worldObject.playerData.state)
		{
			case 0:
				lever.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 75));
				break;
			case 1:
				lever.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, 0));
				break;
			case 2:
				lever.transform.localRotation = Quaternion.Euler(new Vector3(0, 0, -75));
				break;
		}
	}

	protected override void OnCharacterInteract (Character character)
	{
		// Stays blocked until OnPullAnimationComplete runs at the end of the sequence, so repeated
		// presses cannot stack pulls.
		canInteract = false;
		// Update state
		worldObject.playerData.UpdateState(MathUtils.Wrap(worldObject.playerData.state + 1, 0, 2), transform.position);

		// Set up animation
		character.FaceTowards(transform.position);
		character.AnimationTrigger(GRAB_ANIM_TRIGGER, true, false);

		TweenUtils.KillSequence(_leverSequence);
		_leverSequence = DOTween.Sequence();
		_leverSequence.OnComplete(OnPullAnimationComplete);
		// Reads the state after UpdateState, so the angle is 75 for state 0, 0 for state 1 and -75
		// for state 2, the same angles OnStart uses.
		_leverSequence.Insert(0.125f, lever.transform.DOLocalRotate(new Vector3(0, 0, 75 + -75 * worldObject.playerData.state), 0.75f)
			.SetEase(Ease.InOutCubic));
		_leverSequence.Insert(1f, lever.spriteRenderer.DOFade(1, 0.25f).SetEase(Ease.Linear));
		_leverSequence.InsertCallback(0.125f, PlayLeverPullSound);
		_leverSequence.Play();

		// OnAnimationStepEvent removes itself, so each pull raises the event once.
		character.AnimationStepEvent += OnAnimationStepEvent;
	}

	private void OnAnimationStepEvent(Character character)
	{
		character.AnimationStepEvent -= OnAnimationStepEvent;
		if(AlchemyLeverPulledEvent != null)
		{
			AlchemyLeverPulledEvent(this);
		}
	}

	private void OnPullAnimationComplete()
	{
		canInteract = true;
	}

	private void PlayLeverPullSound()
	{
		Game.Session.Audio.Play (AudioCategory.SOUND, Game.Session.soundLibrary.sfxLeverPull, false);
	}

	protected override void Destructor()
	{
		TweenUtils.KillSequence(_leverSequence);
	}
}
