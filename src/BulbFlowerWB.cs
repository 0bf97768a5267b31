/*
 * Each bulb flower may host one bee, and shaking it sends that bee to the next flower in the big
 * flower's list that has none. The saved state counts open bulbs plus one (1 to 4 while playing, 5
 * once solved), and secondaryState holds the hosted bee's index in beeNpcs or -1. While a bee
 * flies every flower is locked; the receiver gains a state step on landing, plays a bounce and
 * then unlocks them all. BulbFlowerChangedEvent tells the big flower which flower is receiving a
 * bee.
 */
using DG.Tweening;
using UnityEngine;

public class BulbFlowerWB : WorldBehavior {
	private const string SHAKE_ANIM_TRIGGER = "shake";
	
	public BigBulbFlowerWB bigBulbFlower = null;
	public WorldObject stem = null;
	public WorldObject[] bulbs = null;
	public ParticleEmitter2D pollenEmitter = null;
	public Sprite bulbSpriteClosed = null;
	public Sprite bulbSpriteOpen = null;
	public float shakeDegrees = 0.0f;
	public float shakeDuration = 0.0f;
	public int initialState = 0;
	public int initialBee = 0;
	public AudioClipVolPit sfxShake = null;
	public SoundEmitter soundEmitterChange = null;
	
	private Character _bee = null;
	
	private Sequence _shakeSequence = null;
	private Sequence _bloomSequence = null;


	//====================================================================================================
	// Events
	//====================================================================================================
	public event BulbFlowerWBDelegate BulbFlowerChangedEvent = null;
	public delegate void BulbFlowerWBDelegate(BulbFlowerWB bulbFlower);


	//====================================================================================================
	// Behaviors
	//====================================================================================================
	protected override void OnAwake() {
		// State 0 is treated as unset, so the first load copies the inspector's initial state and
		// bee.
		if (worldObject.playerData.state == 0) {
			worldObject.playerData.UpdateState(initialState, transform.position);
			
			worldObject.playerData.secondaryState = initialBee;
		}
		
		if (worldObject.playerData.secondaryState != -1) {
			// Seats the hosted bee at the same offset the flight targets.
			bigBulbFlower.beeNpcs[worldObject.playerData.secondaryState].transform.position = transform.position + new Vector3(-0.5f, 0.25f, 0);
		}
	}
	
	protected override void OnStart() {
		Refresh();
		
		if (worldObject.playerData.state == 5) {
			canInteract = false;
		}
	}
	
	private void Refresh() {
		for (int i = 0; i < bulbs.Length; i++) {
			// State s opens the first s-1 bulbs: state 3 opens bulbs 0 and 1, and state 1 opens
			// none.
			if (worldObject.playerData.state - 1 > i) {
				bulbs[i].spriteRenderer.sprite = bulbSpriteOpen;
			}
			else {
				bulbs[i].spriteRenderer.sprite = bulbSpriteClosed;
			}
		}
	}
	
	protected override void OnCharacterInteract(Character character) {
		// Stays off until the shake ends, or until a bee's landing bounce ends.
		canInteract = false;
		
		character.FaceTowards(transform.position);
		character.AnimationTrigger(SHAKE_ANIM_TRIGGER, true);
		character.AnimationStepEvent += OnAnimationStepEvent;
	}
	
	private void OnAnimationStepEvent(Character character) {
		// One-shot: the shake logic runs on the first animation step only.
		character.AnimationStepEvent -= OnAnimationStepEvent;
		
		if (worldObject.playerData.secondaryState != -1) {
			BulbFlowerWB newFlower = this;
			
			// This flower holds a bee, so the loop steps forward at least once, wrapping past the
			// end of the list, and stops at the first flower without a bee.
			while (newFlower.worldObject.playerData.secondaryState != -1) {
				newFlower = bigBulbFlower.bulbFlowers[MathUtils.Wrap(bigBulbFlower.bulbFlowers.IndexOf(newFlower) + 1, 0, bigBulbFlower.bulbFlowers.Count - 1)];
			}
			
			// RecieveBee must run before the event, since the big flower ignores events unless
			// isBeeMoving is set.
			newFlower.RecieveBee(worldObject.playerData.secondaryState);
			
			worldObject.playerData.secondaryState = -1;
			
			if (BulbFlowerChangedEvent != null) {
				BulbFlowerChangedEvent(newFlower);
			}
		}
		
		TweenUtils.KillSequence(_shakeSequence, false);
		_shakeSequence = DOTween.Sequence().OnComplete(OnShakeAnimationComplete);
		// Nine steps swing the stem's z rotation to ±shakeDegrees, then ±0.75, ±0.5 and ±0.25 of
		// it, then back to 0, keeping x; the durations 1/16 + 7×1/8 + 1/16 add up to exactly
		// shakeDuration.
		_shakeSequence.Append(DOTween.To(() => stem.transform.localRotation, x => stem.transform.localRotation = x, new Vector3(stem.transform.localRotation.eulerAngles.x, 0.0f, shakeDegrees), (shakeDuration * 0.0625f)).SetEase(Ease.InOutSine));
		_shakeSequence.Append(DOTween.To(() => stem.transform.localRotation, x => stem.transform.localRotation = x, new Vector3(stem.transform.localRotation.eulerAngles.x, 0.0f, -shakeDegrees), (shakeDuration * 0.125f)).SetEase(Ease.InOutSine));
		_shakeSequence.Append(DOTween.To(() => stem.transform.localRotation, x => stem.transform.localRotation = x, new Vector3(stem.transform.localRotation.eulerAngles.x, 0.0f, (shakeDegrees * 0.75f)), (shakeDuration * 0.125f)).SetEase(Ease.InOutSine));
		_shakeSequence.Append(DOTween.To(() => stem.transform.localRotation, x => stem.transform.localRotation = x, new Vector3(stem.transform.localRotation.eulerAngles.x, 0.0f, -(shakeDegrees * 0.75f)), (shakeDuration * 0.125f)).SetEase(Ease.InOutSine));
		_shakeSequence.Append(DOTween.To(() => stem.transform.localRotation, x => stem.transform.localRotation = x, new Vector3(stem.transform.localRotation.eulerAngles.x, 0.0f, (shakeDegrees * 0.5f)), (shakeDuration * 0.125f)).SetEase(Ease.InOutSine));
		_shakeSequence.Append(DOTween.To(() => stem.transform.localRotation, x => stem.transform.localRotation = x, new Vector3(stem.transform.localRotation.eulerAngles.x, 0.0f, -(shakeDegrees * 0.5f)), (shakeDuration * 0.125f)).SetEase(Ease.InOutSine));
		_shakeSequence.Append(DOTween.To(() => stem.transform.localRotation, x => stem.transform.localRotation = x, new Vector3(stem.transform.localRotation.eulerAngles.x, 0.0f, (shakeDegrees * 0.25f)), (shakeDuration * 0.125f)).SetEase(Ease.InOutSine));
		_shakeSequence.Append(DOTween.To(() => stem.transform.localRotation, x => stem.transform.localRotation = x, new Vector3(stem.transform.localRotation.eulerAngles.x, 0.0f, -(shakeDegrees * 0.25f)), (shakeDuration * 0.125f)).SetEase(Ease.InOutSine));
		_shakeSequence.Append(DOTween.To(() => stem.transform.localRotation, x => stem.transform.localRotation = x, new Vector3(stem.transform.localRotation.eulerAngles.x, 0.0f, 0.0f), (shakeDuration * 0.0625f)).SetEase(Ease.InOutSine));
		_shakeSequence.Play();
		
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxShake);
	}
	
	private void OnShakeAnimationComplete() {
		// Stays locked while a bee flies, because OnBloomAnimationComplete unlocks every flower,
		// and stays locked once solved.
		if (!bigBulbFlower.isBeeMoving && worldObject.playerData.state < 5) {
			canInteract = true;
		}
	}


	//====================================================================================================
	// Actions
	//====================================================================================================
	public void RecieveBee(int beeIndex) {
		worldObject.playerData.secondaryState = beeIndex;
		
		// Read by BigBulbFlowerWB and by the shake-complete check; it is cleared only when the
		// landing bounce finishes.
		bigBulbFlower.isBeeMoving = true;
		
		// Locks every flower, including the shaker, until the bee lands.
		for (int i = 0; i < bigBulbFlower.bulbFlowers.Count; i++) {
			bigBulbFlower.bulbFlowers[i].canInteract = false;
		}
		
		_bee = bigBulbFlower.beeNpcs[worldObject.playerData.secondaryState].character;
		_bee.polyNavAgent.OnDestinationReached += OnBeeReached;
		_bee.SetDestination(transform.position + new Vector3(-0.5f, 0.25f, 0), 1.5f);
	}
	
	private void OnBeeReached() {
		if (worldObject.playerData.state < 5) {
			// The clamp keeps the result within 1 to 4, so 3 becomes 4; state 5 is only reached
			// through BigBulbFlowerWB and is left as it is.
			worldObject.playerData.UpdateState(Mathf.Clamp(MathUtils.Wrap(worldObject.playerData.state + 1, 1, 4), 1, 4), transform.position);
		}
		
		// The handler is unhooked first, then the bee is snapped onto the perch and turned to face
		// east and south.
		_bee.polyNavAgent.OnDestinationReached -= OnBeeReached;
		_bee.transform.position = transform.position + new Vector3(-0.5f, 0.25f, 0);
		_bee.SetHorizontalDirection(WorldDirection.EAST, false);
		_bee.SetVerticalDirection(WorldDirection.SOUTH);
		_bee = null;
		
		Refresh();
		
		TweenUtils.KillSequence(_bloomSequence, false);
		
		_bloomSequence = DOTween.Sequence().OnComplete(OnBloomAnimationComplete);
		// Squash-and-stretch around origScale: 0.9 by 1.2, then 1.1 by 0.95, then back, each step
		// taking 0.1 s.
		_bloomSequence.Insert(0.0f, transform.DOScale(Vector3.Scale(new Vector3(0.9f, 1.2f, 1.0f), origScale), 0.1f).SetEase(Ease.OutSine));
		_bloomSequence.Insert(0.1f, transform.DOScale(Vector3.Scale(new Vector3(1.1f, 0.95f, 1.0f), origScale), 0.1f).SetEase(Ease.InOutSine));
		_bloomSequence.Insert(0.2f, transform.DOScale(Vector3.Scale(Vector3.one, origScale), 0.1f).SetEase(Ease.InSine));
		_bloomSequence.Play();
		
		pollenEmitter.Init(false);
		
		soundEmitterChange.EmitSound();
	}
	
	private void OnBloomAnimationComplete() {
		// Clearing this lets BigBulbFlowerWB.Update start a deferred solve cutscene.
		bigBulbFlower.isBeeMoving = false;
		
		// A solved receiver leaves all flowers locked, since BigBulbFlowerWB has already set them
		// to 5.
		if (worldObject.playerData.state < 5) {
			for (int i = 0; i < bigBulbFlower.bulbFlowers.Count; i++) {
				bigBulbFlower.bulbFlowers[i].canInteract = true;
			}
		}
	}
	
	protected override void Destructor() {
		TweenUtils.KillSequence(_shakeSequence, false);
		TweenUtils.KillSequence(_bloomSequence, false);
		
		// A bee still in flight keeps this handler subscribed until it lands.
		if (_bee != null) {
			_bee.polyNavAgent.OnDestinationReached -= OnBeeReached;
		}
	}
}
