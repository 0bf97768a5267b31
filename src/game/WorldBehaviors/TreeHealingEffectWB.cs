/*
 * Registers a "heal" action that starts the leaf emitter and builds one tween sequence: both glows
 * fade to 0.4 alpha over 0–2 s, hold until 4 s, then fade to 0 by 6 s. The character's sick bool
 * is cleared at 1 s and the emitter stops at 5 s. When the sequence completes, executingAction is
 * cleared so the cutscene can continue. Rerunning the action first kills any sequence still
 * playing.
 */
using UnityEngine;
using DG.Tweening;

public class TreeHealingEffectWB : WorldBehavior
{
	//1 - Do Heal ANimation
	private const string	ACTION_NAME_HEAL = "heal";

	//
	public ParticleEmitter2D	healingEmitter;
	public SpriteRenderer		healingGlow;
	public SpriteRenderer		healingGlowUnder;
	public CharacterDefinition	healCharacterDef;

	//
	private Sequence	_healSequence;

	private const string CHARACTER_ANIM_PARAM_SICK = "sick";

	//
	//Unity Functions
	//
	protected override void OnStart()
	{
		//Add actions
		actionList.Add(ACTION_NAME_HEAL, HealAnimation);
	}

	//
	//Do Healing Animation
	//
	public void HealAnimation()
	{
		//Kill if already running
		TweenUtils.KillSequence(_healSequence);

		//Turn on emitter on leaves
		healingEmitter.Init(false);

		//Glow tween
		_healSequence = DOTween.Sequence().OnComplete(HealAnimationComplete);
		_healSequence.Insert(0,healingGlow.DOFade(0.4f,2f).SetEase(Ease.InOutSine));
		_healSequence.Insert(0,healingGlowUnder.DOFade(0.4f,2f).SetEase(Ease.InOutSine));
		_healSequence.Insert(4,healingGlow.DOFade(0f,2f).SetEase(Ease.InOutSine));
		_healSequence.Insert(4,healingGlowUnder.DOFade(0f,2f).SetEase(Ease.InOutSine));

		//Animate tree
		_healSequence.InsertCallback(1,InitHealingEmitter);
		_healSequence.InsertCallback(5,StopHealingEmitter);
		_healSequence.Play();

	}


	private void InitHealingEmitter()
	{
		// Runs one second in and sets the healed character's sick animation bool to false.
		Game.Session.Characters.GetCharacter(healCharacterDef).AnimationBool(CHARACTER_ANIM_PARAM_SICK, false);
	}

	private void StopHealingEmitter()
	{
		healingEmitter.Stop();
	}
	//
	//Animation Complete
	//
	private void HealAnimationComplete()
	{
		//Kill tween
		TweenUtils.KillSequence(_healSequence);

		// Cutscene action logic
		executingAction = false;
	}

	//
	//Destructor
	//
	protected override void Destructor()
	{
		// Kills the sequence so none of its callbacks can fire after teardown.
		TweenUtils.KillSequence(_healSequence);
	}
}
