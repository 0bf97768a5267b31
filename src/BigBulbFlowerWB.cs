/*
 * Runs a bee-and-flower puzzle: it listens to the bulb flowers, and when a bee move leaves all of
 * them fully bloomed it locks them, saves state 1, sets a scene flag and plays a cutscene. The
 * pollinate action animates the bloom and drops a reward collectable, and collecting it saves
 * state 2.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class BigBulbFlowerWB : WorldBehavior {
	private const string SCENE_FLAG_BULB_FLOWERS_COMPLETE = "bulb_flowers_complete";
	private const string REWARD_COLLECTABLE_NAME = "BigBulbFlowerReward";
	private const string ACTION_NAME_POLLINATE = "pollinate";
	
	public WorldObject flower = null;
	public WorldObject flowerInner = null;
	public List<BulbFlowerWB> bulbFlowers = new List<BulbFlowerWB>();
	public ParticleEmitter2D pollinateEmitter = null;
	public Npc[] beeNpcs = null;
	public Sprite bloomedSprite = null;
	public ItemDefinition rewardItemDefinition = null;
	public Cutscene solvedCutscene = null;
	public AudioClipVolPit sfxBloom = null;
	
	public bool isBeeMoving {
		get { return _isBeeMoving; }
		set { _isBeeMoving = value; }
	}
	
	private bool _isBeeMoving = false;
	
	/// <summary>
	/// Set when the puzzle is solved while a bee flies, so that Update starts the cutscene after it
	/// lands.
	/// </summary>
	private bool _puzzleSolved = false;
	/// <summary>
	/// Pause level returned by Game.Session.Pause, handed back to Unpause.
	/// </summary>
	private int _pauseLevel = 0;
	
	private CollectableWB _rewardCollectable = null;
	
	private Sequence _pollinateSequence = null;
	
	
	//====================================================================================================
	// Behaviors
	//====================================================================================================
	protected override void OnStart() {
		actionList.Add(ACTION_NAME_POLLINATE, PollinateAnimation);
		
		if (worldObject.playerData.state > 0) {
			flowerInner.spriteRenderer.sprite = bloomedSprite;
			
			// State 1 means solved with the reward not yet taken, so the reward is recreated
			// without the drop animation.
			if (worldObject.playerData.state == 1) {
				SpawnReward();
			}
		}
		
		if (Game.Session.Player.IsSceneFlagSet(null, SCENE_FLAG_BULB_FLOWERS_COMPLETE)) {
			return;
		}
		
		for (int i = 0; i < bulbFlowers.Count; i++) {
			bulbFlowers[i].BulbFlowerChangedEvent += OnBulbFlowerChanged;
		}
	}
	
	private void Update() {
		if (_puzzleSolved && !_isBeeMoving) {
			_puzzleSolved = false;
			
			_pauseLevel = Game.Session.Unpause(_pauseLevel);
			
			Game.Session.Cutscenes.StartCutscene(solvedCutscene);
		}
	}
	
	private void OnBulbFlowerChanged(BulbFlowerWB bulbFlower) {
		if (Game.Session.Player.IsSceneFlagSet(null, SCENE_FLAG_BULB_FLOWERS_COMPLETE)) {
			return;
		}
		
		// BulbFlowerWB raises this event right after RecieveBee sets isBeeMoving, so events
		// arriving while no bee is in flight are ignored.
		if (!_isBeeMoving) {
			return;
		}
		
		bool flowersEqual = true;
		
		// The event carries the flower receiving the bee, whose state rises by one on landing;
		// solved means that flower is at 3 and every other flower is at 4.
		for (int i = 0; i < bulbFlowers.Count; i++) {
			if ((bulbFlowers[i] == bulbFlower && bulbFlowers[i].worldObject.playerData.state != 3) || (bulbFlowers[i] != bulbFlower && bulbFlowers[i].worldObject.playerData.state != 4)) {
				flowersEqual = false;
				
				break;
			}
		}
		
		if (flowersEqual || Game.Session.World.current.worldDebug.instantPuzzles) {
			for (int i = 0; i < bulbFlowers.Count; i++) {
				// State 5 stops further rises on landing and keeps interaction off.
				bulbFlowers[i].worldObject.playerData.UpdateState(5, bulbFlowers[i].transform.position);
				
				bulbFlowers[i].canInteract = false;
			}
			
			worldObject.playerData.UpdateState(1, transform.position);
			
			Game.Session.Player.SetSceneFlag(null, SCENE_FLAG_BULB_FLOWERS_COMPLETE);
			
			// The bee is still flying, so the game pauses and Update runs the cutscene once the
			// landing animation clears isBeeMoving.
			if (_isBeeMoving) {
				_pauseLevel = Game.Session.Pause();
				
				_puzzleSolved = true;
			}
			else {
				Game.Session.Cutscenes.StartCutscene(solvedCutscene);
			}
		}
	}
	
	
	//====================================================================================================
	// Actions
	//====================================================================================================
	public void PollinateAnimation() {
		TweenUtils.KillSequence(_pollinateSequence, false);
		
		// At 0.5 s the sound plays, the inner part shakes for 2.25 s and the flower stretches to
		// 0.5 by 1.5 over 2.5 s; at 3.0 s it springs back over 0.25 s and the sprite swaps.
		_pollinateSequence = DOTween.Sequence().OnComplete(PollinateAnimationComplete);
		_pollinateSequence.Insert(0.5f, flowerInner.transform.DOShakeScale(2.25f, 0.025f, 25, 100, false).SetEase(Ease.InOutCubic));
		_pollinateSequence.Insert(0.5f, flower.transform.DOScale(new Vector3(0.5f, 1.5f, 1.0f), 2.5f).SetEase(Ease.InOutCubic));
		_pollinateSequence.Insert(3.0f, flower.transform.DOScale(Vector3.one, 0.25f).SetEase(Ease.OutBack));
		_pollinateSequence.InsertCallback(3.0f, ChangeFlowerSprite);
		_pollinateSequence.InsertCallback(0.5f, PlayBloomSound);
		_pollinateSequence.Play();
	}
	
	private void ChangeFlowerSprite() {
		flowerInner.spriteRenderer.sprite = bloomedSprite;
		
		pollinateEmitter.Init(false);
		
		SpawnReward(true);
	}
	
	private void PollinateAnimationComplete() {
		TweenUtils.KillSequence(_pollinateSequence, false);
		
		// Clears the inherited executingAction flag so the action counts as finished.
		executingAction = false;
	}
	
	private void SpawnReward(bool spawnAnim = false) {
		// Prevents a second reward, for example after the start-up spawn for state 1.
		if (rewardItemDefinition == null || _rewardCollectable != null) {
			return;
		}
		
		_rewardCollectable = Instantiate<CollectableWB>(Game.Session.prefabLibrary.collectable);
		_rewardCollectable.name = REWARD_COLLECTABLE_NAME;
		_rewardCollectable.transform.SetParent(Game.Session.World.current.worldObjects.transform);
		_rewardCollectable.itemDefinition = rewardItemDefinition;
		
		if (spawnAnim) {
			_rewardCollectable.transform.position = transform.position + (Vector3.down * 0.25f);
			DroppableWB droppable = _rewardCollectable.gameObject.AddComponent<DroppableWB>();
			// Rotating up 180 degrees about z gives straight down.
			droppable.AttemptPreferred(Quaternion.AngleAxis(180, Vector3.back) * Vector3.up, 0.75f, false, false);
			droppable.dropHeightOffset = 1.5f;
		}
		else {
			_rewardCollectable.transform.position = transform.position + (Vector3.down * 1.0f);
		}
		
		_rewardCollectable.CollectEvent += OnResultCollected;
	}
	
	private void OnResultCollected(bool characterIsPlayer) {
		_rewardCollectable.CollectEvent -= OnResultCollected;
		_rewardCollectable = null;
		
		// On reload, state 2 shows the bloom without spawning a reward.
		worldObject.playerData.UpdateState(2, transform.position);
	}
	
	private void PlayBloomSound() {
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxBloom);
	}
	
	protected override void Destructor() {
		TweenUtils.KillSequence(_pollinateSequence, false);
		
		for (int i = 0; i < bulbFlowers.Count; i++) {
			bulbFlowers[i].BulbFlowerChangedEvent -= OnBulbFlowerChanged;
		}
		
		if (_rewardCollectable != null) {
			_rewardCollectable.CollectEvent -= OnResultCollected;
		}
	}
}
