/*
 * Runs a summoning circle that holds one placed item and plays a timed success or failure
 * summoning animation. An item handed in through itemRecipient is taken from the player's
 * inventory and spawned as a collectable on the circle. In playerData, state 1 with secondaryState
 * holding the item id marks the circle occupied, and state 0 with -1 marks it empty. Picking the
 * item up, or consuming it in a successful summon, clears that state, and both placing and
 * clearing raise SummoningCircleChangedEvent. The two summon actions are registered by name, and
 * each one clears executingAction when its DOTween sequence completes.
 */
using UnityEngine;
using DG.Tweening;

public class SummoningCircleWB : WorldBehavior
{
	private const string ACTION_NAME_SUMMON_FAILURE = "summon_failure";
	private const string ACTION_NAME_SUMMON_SUCCESS = "summon_success";
	private const string PICKUP_ANIM_TRIGGER = "pickup";



	public delegate void SummoningCircleWBDelegate();



	public ItemRecipientWB itemRecipient;
	public WorldObject glowLines;
	public WorldObject glow;
	public ParticleEmitter2D spiritEmitter;
	public ParticleEmitter2D burstEmitter;
	public SummoningBookWB summoningBook;
	public ColoredSkullTorchLogic skullTorchLogic;
	public AudioClipVolPit sfxSummonSuccess;
	public AudioClipVolPit sfxSummonFailure;

	private CollectableWB _collectable;
	/// <summary>
	/// Current summon animation. It is killed before a new one is built and in Destructor, so its
	/// callbacks stop once it is replaced or the circle is torn down.
	/// </summary>
	private Sequence _summonSequence;



	public event SummoningCircleWBDelegate SummoningCircleChangedEvent;



	protected override void OnStart()
	{
		actionList.Add(ACTION_NAME_SUMMON_FAILURE, SummonFailure);
		actionList.Add(ACTION_NAME_SUMMON_SUCCESS, SummonSuccess);

		// Restores a placed item when the scene starts: state 1 means an item was on the circle,
		// and secondaryState holds its id.
		if(worldObject.playerData.state == 1)
		{
			SpawnCollectable(Game.Data.Items.Get(worldObject.playerData.secondaryState));
		}


		itemRecipient.ItemsReceivedEvent += OnItemsReceived;
	}



	private void OnItemsReceived()
	{
		// Only an empty circle accepts an item. When one is already placed, the delivery is
		// ignored and nothing is removed from the inventory.
		if(worldObject.playerData.state != 0)
		{
			return;
		}


		// Only the first received item is used, and exactly one unit of it is taken from the
		// inventory.
		ItemDefinition itemDef = itemRecipient.receivedItemDefs[0];
		Game.Session.Player.RemoveInventoryItem(itemDef, 1);
		SpawnCollectable(itemDef);

		Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxItemPlace, false);
	}



	private void SpawnCollectable(ItemDefinition itemDef)
	{
		_collectable = CollectableWB.Instantiate(Game.Session.prefabLibrary.collectable);
		_collectable.itemDefinition = itemDef;
		// The collectable goes under the world's object root at the circle's position; it is not
		// parented to the circle.
		_collectable.transform.SetParent(Game.Session.World.current.worldObjects.transform);
		_collectable.transform.position = transform.position;
		_collectable.worldObject.RefreshSortingOrder();
		_collectable.CollectEvent += OnCollectableCollect;

		// OnStart reads this state and item id back to respawn the item. Interaction is turned off
		// while the circle is occupied.
		worldObject.playerData.UpdateState(1, transform.position);
		worldObject.playerData.secondaryState = itemDef.id;
		canInteract = false;


		if(SummoningCircleChangedEvent != null)
		{
			SummoningCircleChangedEvent();
		}
	}



	private void ClearCollectable(bool destroyCollectable = false)
	{
		// The state guard means a second clear, for example after the item was already picked up,
		// returns before touching the null _collectable.
		if(worldObject.playerData.state != 1)
		{
			return;
		}


		_collectable.CollectEvent -= OnCollectableCollect;

		// A pickup leaves the object alone; only ConsumeSummonRemainsItem passes true to remove it
		// from the scene.
		if(destroyCollectable)
		{
			Destroy(_collectable.gameObject);
		}

		_collectable = null;


		worldObject.playerData.UpdateState(0, transform.position);
		worldObject.playerData.secondaryState = -1;
		canInteract = true;


		if(SummoningCircleChangedEvent != null)
		{
			SummoningCircleChangedEvent();
		}
	}



	private void OnCollectableCollect(bool characterIsPlayer)
	{
		ClearCollectable();
	}



	private void SummonFailure()
	{
		TweenUtils.KillSequence(_summonSequence, false, true);
		// Failure timeline, 6 s in total: the glows fade in over 0–4 s, the failure sound plays at
		// 0.25 s, the torches go out at 4.5 s and the glows fade out over 5–6 s, after which
		// OnComplete clears executingAction.
		_summonSequence = DOTween.Sequence().OnComplete(OnSummonAnimationComplete);
		_summonSequence.Insert(0.0f, glowLines.spriteRenderer.DOFade(1.0f, 4.0f).SetEase(Ease.InCubic));
		_summonSequence.Insert(0.0f, glow.spriteRenderer.DOFade(1.0f, 4.0f).SetEase(Ease.InCubic));
		_summonSequence.Insert(5.0f, glowLines.spriteRenderer.DOFade(0.0f, 1.0f).SetEase(Ease.InCubic));
		_summonSequence.Insert(5.0f, glow.spriteRenderer.DOFade(0.0f, 1.0f).SetEase(Ease.InCubic));
		_summonSequence.InsertCallback(0.25f, PlaySummonFaliureSound);
		_summonSequence.InsertCallback(4.5f, ExtinguishTorches);
		_summonSequence.Play();
	}



	private void SummonSuccess()
	{
		TweenUtils.KillSequence(_summonSequence, false, true);
		// The NPC comes from the book's currently selected recipe. It is activated fully
		// transparent at the circle's position, facing west, so the sequence can fade it in.
		Npc npc = summoningBook.summonRecipes[summoningBook.summonRecipeIndex].summonNpc;
		npc.character.alpha = 0.0f;
		npc.Activate(false);
		npc.character.transform.position = transform.position;
		npc.character.SetHorizontalDirection(WorldDirection.WEST, true);
		// Success timeline, 13 s in total: glows in over 0–4 s, sound at 0.25 s, item consumed at
		// 4.5 s, NPC alpha 0→1 over 5–10 s, torches out at 11.5 s, glows out over 12–13 s.
		_summonSequence = DOTween.Sequence().OnComplete(OnSummonAnimationComplete);

		_summonSequence.Insert(0.0f, glowLines.spriteRenderer.DOFade(1.0f, 4.0f).SetEase(Ease.InCubic));
		_summonSequence.Insert(0.0f, glow.spriteRenderer.DOFade(1.0f, 4.0f).SetEase(Ease.InCubic));
		_summonSequence.Insert(5.0f, DOTween.To(delegate(){ return npc.character.alpha; }, delegate(float x){ npc.character.alpha = x; }, 1.0f, 5.0f).SetEase(Ease.InCubic));
		_summonSequence.Insert(12.0f, glowLines.spriteRenderer.DOFade(0.0f, 1.0f).SetEase(Ease.InCubic));
		_summonSequence.Insert(12.0f, glow.spriteRenderer.DOFade(0.0f, 1.0f).SetEase(Ease.InCubic));
		_summonSequence.InsertCallback(0.25f, PlaySummonSuccessSound);
		_summonSequence.InsertCallback(4.5f, ConsumeSummonRemainsItem);
		_summonSequence.InsertCallback(11.5f, ExtinguishTorches);
		_summonSequence.Play();
	}



	private void OnSummonAnimationComplete()
	{
		executingAction = false;
	}



	private void ExtinguishTorches()
	{
		for(int i = 0; i < skullTorchLogic.skullTorches.Length; i++)
		{
			skullTorchLogic.skullTorches[i].Extinguish();
		}


		Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxTorchExtinguished, false);
		spiritEmitter.Stop();
	}



	private void ConsumeSummonRemainsItem()
	{
		// Both emitters start when the item is consumed, and ExtinguishTorches stops the spirit
		// emitter later in the sequence.
		burstEmitter.Init(false);
		spiritEmitter.Init(false);
		ClearCollectable(true);
	}



	protected override void Destructor()
	{
		// Kills the animation and detaches both handlers, so neither the tween nor the collectable
		// or recipient calls back into this object after teardown.
		TweenUtils.KillSequence(_summonSequence, false, true);

		if(_collectable != null)
		{
			_collectable.CollectEvent -= OnCollectableCollect;
		}

		itemRecipient.ItemsReceivedEvent -= OnItemsReceived;
	}



	private void PlaySummonSuccessSound()
	{
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxSummonSuccess, false);
	}



	private void PlaySummonFaliureSound()
	{
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxSummonFailure, false);
	}
}
