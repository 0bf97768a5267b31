/*
 * Heals a tree through the "heal_tree" action. The action saves state 1 at once, starts the
 * healing particles, and fades the healed sprite group in under a temporary glow. When the
 * sequence ends, it starts the healed glow pulse and the music emitter. On start, a tree already
 * in state 1 gets the pulse and music immediately, and any other state hides the healed sprite
 * group.
 */
using UnityEngine;
using DG.Tweening;

public class SpiralTreeWB : WorldBehavior
{
	private const string SCENE_FLAG_SPIRAL_TREE_HEALED = "spiral_tree_healed";

	//. Const
	private const string ACTION_NAME_HEAL_TREE = "heal_tree";

	//. Public
	public SpriteGroupFX healedSpriteGroup;
	public FadePulseGroupFX healedGlow;
	public MusicEmitter musicEmitterPulse;
	public WorldObject healingGlow;
	public ParticleEmitter2D healingEmitter;

	//. Private
	private DG.Tweening.Sequence _treeSequence;

	//=============================================================================================
	//.
	//=============================================================================================
	protected override void OnStart()
	{
		actionList.Add(ACTION_NAME_HEAL_TREE, TreeAnimation);
		
		if (worldObject.playerData.state == 1)
		{
			healedGlow.Activate(0f);
			musicEmitterPulse.Activate(true);
		} else
		{
			healedSpriteGroup.alpha = 0f;
		}
	}
	
	//=============================================================================================
	//.
	//=============================================================================================
	private void TreeAnimation()
	{
		// State is saved before the animation, so leaving partway through still loads the tree as
		// healed.
		worldObject.playerData.UpdateState(1, transform.position);
		healingEmitter.Init();

		TweenUtils.KillSequence(_treeSequence);

		_treeSequence = DG.Tweening.DOTween.Sequence().OnComplete(TreeAnimationComplete);
		// The glow rises to 0.5 by 2s. The healed group fades from 0 to 1 between 1.5s and 5.5s.
		// The glow then fades out from 4.5s to 6.5s, when completion fires.
		_treeSequence.Insert(0f, healingGlow.spriteRenderer.DOFade(0.5f, 2f).SetEase(DG.Tweening.Ease.OutSine));
		// DOTween.To drives the group's alpha through a getter and setter, because the group is
		// not a renderer with its own fade.
		_treeSequence.Insert(1.5f, DOTween.To(()=> healedSpriteGroup.alpha, x => healedSpriteGroup.alpha = x, 1f, 4f).SetEase(DG.Tweening.Ease.InOutSine));
		_treeSequence.Insert(4.5f, healingGlow.spriteRenderer.DOFade(0f, 2f).SetEase(DG.Tweening.Ease.InSine));
		_treeSequence.Play();
	}

	//=============================================================================================
	//.
	//=============================================================================================
	private void TreeAnimationComplete()
	{
		TweenUtils.KillSequence(_treeSequence);

		healingEmitter.Stop();
		// These are the same calls OnStart makes for a saved healed tree, so both paths end in the
		// same look.
		healedGlow.Activate(0f);
		musicEmitterPulse.Activate(true);
		
		executingAction = false;
	}
	
	//.	Clean Up	=========================================================================


	//------------------
	protected override void Destructor()
	{
		TweenUtils.KillSequence(_treeSequence);
	}
}
