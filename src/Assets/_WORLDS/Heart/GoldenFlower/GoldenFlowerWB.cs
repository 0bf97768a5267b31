/*
 * Controls a flower that stays hidden at zero scale in saved state 0 and sprouts when its "sprout"
 * action runs. OnStart registers SproutAnimation under that name, and state 1 only starts the
 * emitter. The sprout plays a grow-and-spin tween, and its completion clears executingAction. One
 * stored sequence is killed before each restart and in Destructor, so no tween outlives the
 * object.
 */
using UnityEngine;
using DG.Tweening;

public class GoldenFlowerWB : WorldBehavior
{
	//. Const
	private const string ACTION_NAME_SPROUT = "sprout";

	//. Public
	public ParticleEmitter2D emitter;
	public AudioClipVolPit sfxSprout;

	//. Private
	private DG.Tweening.Sequence _sproutSequence;

	//=============================================================================================
	//.
	//=============================================================================================
	protected override void OnStart()
	{
		actionList.Add(ACTION_NAME_SPROUT, SproutAnimation);

		switch(worldObject.playerData.state)
		{
			case 0:
				canInteract = false;
				// Zero X and Y hide the flower until it sprouts. Z stays 1.
				transform.localScale = new Vector3(0f, 0f, 1f);
				break;

			case 1:
				if (emitter != null)
				{
					emitter.Init();
				}
				break;
		}
	}

	//=============================================================================================
	//.
	//=============================================================================================
	public void SproutAnimation()
	{
		TweenUtils.KillSequence(_sproutSequence);

		if (emitter != null)
		{
			emitter.Init();
		}

		// It starts as a thin sliver (0.15 wide, 0 tall), so the Y tween rises first. X then
		// widens from 0.7s with an OutBack overshoot, just before Y finishes at 0.75s.
		transform.localScale = new Vector3(0.15f, 0f, 1f);

		_sproutSequence = DG.Tweening.DOTween.Sequence().OnComplete(SproutAnimationComplete);
		_sproutSequence.Insert(0f, transform.DOScaleY(1f, 0.75f).SetEase(DG.Tweening.Ease.OutCubic));
		_sproutSequence.Insert(0.7f, transform.DOScaleX(1f, 0.5f).SetEase(DG.Tweening.Ease.OutBack));
		// Adds 720 degrees about local Y over 1.2s, which is two full turns relative to the
		// current rotation. This and the X tween both end at 1.2s, so the sequence completes then.
		_sproutSequence.Insert(0f, transform.DOLocalRotate(new Vector3(0f, 720f, 0f), 1.2f, DG.Tweening.RotateMode.LocalAxisAdd).SetEase(DG.Tweening.Ease.OutCubic));
		_sproutSequence.Play();

		Game.Session.Audio.Play(AudioCategory.SOUND, sfxSprout);
	}

	//=============================================================================================
	//.
	//=============================================================================================
	private void SproutAnimationComplete()
	{
		// For the sprout action, completion of the sequence is the only place that clears
		// executingAction.
		executingAction = false;
	}

	//.	Clean Up	=========================================================================


	//------------------
	protected override void Destructor()
	{
		TweenUtils.KillSequence(_sproutSequence);
	}
}
