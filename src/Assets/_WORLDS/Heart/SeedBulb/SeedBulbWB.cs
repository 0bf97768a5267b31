/*
 * Runs a seed bulb through saved playerData.state. State 0 is closed and breathing, state 1 is
 * open after sprinkling, and state 2 is open after the seed is collected. A sprinkle in state 0
 * saves state 1 and starts the pollinate cutscene. The "pollinate" action maps to
 * PollinateAnimation, which stretches the bulb, swaps in the open sprite, and grows and enables
 * the seed. Collecting the seed saves state 2. Events are subscribed only in states that can still
 * advance, and Destructor releases them under the same tests.
 */
using UnityEngine;
using DG.Tweening;

public class SeedBulbWB : WorldBehavior
{
	//. Const
	private const string ACTION_NAME_POLLINATE = "pollinate";

	//. Public
	public WorldObject bulb;
	public WorldObject bulbInner;
	public WorldObject bulbDeepInner;
	public CollectableWB seedCollectable;
	public ParticleEmitter2D pollinateEmitter;

	public UnityEngine.Sprite bulbOpenSprite;

	public SprinkleTargetWB sprinkleTarget;
	public Cutscene pollinateCutscene;

	public AudioClipVolPit sfxBloom;

	//. Private
	private DG.Tweening.Tweener _bulbTweener;
	private DG.Tweening.Sequence _pollinateSequence;

	//=============================================================================================
	//.
	//=============================================================================================
	protected override void OnStart()
	{
		actionList.Add(ACTION_NAME_POLLINATE, PollinateAnimation);

		switch(worldObject.playerData.state)
		{
			case 0:
				seedCollectable.canInteract = false;
				// The seed is shrunk to 0.1 and cannot be used until the pollinate sequence grows
				// it to 1 and enables it.
				seedCollectable.transform.localScale = new Vector3(0.1f, 0.1f, 1f);
				// An endless yoyo squash of the inner bulb. It is stored so ChangeBulbSprite and
				// Destructor can kill it.
				_bulbTweener = bulbDeepInner.transform.DOScale(new Vector3(0.975f, 0.9f, 1f), 1.25f).SetEase(DG.Tweening.Ease.InOutSine).SetLoops(-1, DG.Tweening.LoopType.Yoyo);
				break;

			case 1:
				canInteract = false;
				bulbDeepInner.spriteRenderer.sprite = bulbOpenSprite;
				break;

			case 2:
				bulbDeepInner.spriteRenderer.sprite = bulbOpenSprite;
				break;
		}

		if (worldObject.playerData.state == 0)
			sprinkleTarget.SprinkledEvent += OnSprinkled;
		
		// States 0 and 1 still have a seed to collect. Only state 0 can still be sprinkled.
		if (worldObject.playerData.state < 2)
			seedCollectable.CollectEvent += OnSeedCollect;
	}
	public void OnSprinkled(SprinkleTargetWB sprinkleTarget)
	{
		// Removes itself at once, so a later sprinkle cannot start the cutscene again.
		sprinkleTarget.SprinkledEvent -= OnSprinkled;
		
		// State 1 is saved before the cutscene starts.
		worldObject.playerData.UpdateState(1, transform.position);
		Game.Session.Cutscenes.StartCutscene(pollinateCutscene);
	}
	public void PollinateAnimation()
	{
		TweenUtils.KillSequence(_pollinateSequence);
		
		_pollinateSequence = DG.Tweening.DOTween.Sequence().OnComplete(PollinateAnimationComplete);
		// From 0.5s the inner bulb shakes for 2.25s while the outer bulb stretches to 0.5 by 1.5
		// over 2.5s. At 3s the bulb springs back to scale 1, the seed grows to full size, and the
		// sprite swaps. The bloom sound plays at 0.5s.
		_pollinateSequence.Insert(0.5f, bulbInner.transform.DOShakeScale(2.25f, 0.025f, 25, 100f, false).SetEase(DG.Tweening.Ease.InOutCubic));
		_pollinateSequence.Insert(0.5f, bulb.transform.DOScale(new Vector3(0.5f, 1.5f, 1.0f), 2.5f).SetEase(DG.Tweening.Ease.InOutCubic));
		_pollinateSequence.Insert(3, bulb.transform.DOScale(Vector3.one, 0.25f).SetEase(DG.Tweening.Ease.OutBack));
		_pollinateSequence.Insert(3, seedCollectable.transform.DOScale(Vector3.one, 0.25f).SetEase(DG.Tweening.Ease.OutBack));
		_pollinateSequence.InsertCallback(3, ChangeBulbSprite);
		_pollinateSequence.InsertCallback(0.5f, PlayBloomSound);
		_pollinateSequence.Play();
	}
	private void ChangeBulbSprite()
	{
		// Stops the breathing loop and resets the scale, so the open sprite is not shown
		// mid-squash.
		TweenUtils.KillTweener(_bulbTweener);
		
		bulbDeepInner.transform.localScale = Vector3.one;
		bulbDeepInner.spriteRenderer.sprite = bulbOpenSprite;
		pollinateEmitter.Init();
	}
	private void PollinateAnimationComplete()
	{
		TweenUtils.KillSequence(_pollinateSequence);
		
		seedCollectable.canInteract = true;
		// The seed becomes usable and the bulb does not. OnSeedCollect re-enables the bulb after
		// pickup.
		canInteract = false;
		executingAction = false;
	}
	
	//=============================================================================================
	//.
	//=============================================================================================
	private void OnSeedCollect(bool characterIsPlayer)
	{
		seedCollectable.CollectEvent -= OnSeedCollect;
		// Saving state 2 means Destructor's state tests skip the handlers that have already
		// removed themselves.
		worldObject.playerData.UpdateState(2, transform.position);
		canInteract = true;
	}

	//=============================================================================================
	//.
	//=============================================================================================
	private void PlayBloomSound()
	{
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxBloom);
	}

	//.	Clean Up	=========================================================================


	//------------------
	protected override void Destructor()
	{
		TweenUtils.KillTweener(_bulbTweener);
		TweenUtils.KillSequence(_pollinateSequence);

		// The tests use the current state. Each handler removes itself when it advances the state,
		// so the subscriptions still held match these conditions.
		if (worldObject.playerData.state == 0)
			sprinkleTarget.SprinkledEvent -= OnSprinkled;

		if (worldObject.playerData.state < 2)
			seedCollectable.CollectEvent -= OnSeedCollect;
	}
}
