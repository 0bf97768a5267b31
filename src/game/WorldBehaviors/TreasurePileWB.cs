using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

/// <summary>
/// The treasure stays hidden at state 0. The summon_treasure action moves it to state 1, fades it
/// in and plays the emitters.
/// </summary>
public class TreasurePileWB : WorldBehavior
{
	//1 - Summon Treasure
	private const string ACTION_NAME_SUMMON_TREASURE = "summon_treasure";

	//
	public ParticleEmitter2D[]	totemEmitters;
	public ParticleEmitter2D	treasureEmitter;
	public SpriteRenderer[]		treasureSprites;
	public BoxCollider2D[]		treasureColliders;
	public AudioClipVolPit		sfxFadeIn;

	//Private
	private List<Vector3>		_origPositions = new List<Vector3>();
	private List<float>			_origAlphas = new List<float>();
	private Color				_treasureColor;
	private Sequence			_treasureSequence;

	//
	//MonoBehavior Functions
	//
	protected override void OnAwake()
	{
		//Store the original positions
		for(int i = 0; i < treasureColliders.Length; i++)
		{
			_origPositions.Add( treasureColliders[i].transform.position );
			// Hidden treasure colliders are moved 9999 units up so they can't block. The real
			// positions are stored first so SummonTreasure can restore them.
			if(worldObject.playerData.state == 0) treasureColliders[i].transform.position += Vector3.up * 9999;
		}
	}

	protected override void OnStart()
	{		
		//Add actions
		actionList.Add(ACTION_NAME_SUMMON_TREASURE, SummonTreasure);

		//Store the original alphas of sprites
		for(int i = 0; i < treasureSprites.Length; i++)
		{
			// The alphas are recorded before state 0 zeroes them, because the fade-in uses them as
			// targets.
			_origAlphas.Add( treasureSprites[i].color.a );
		}
		
		//Set the initial Declared State of the World Element. If state is active, treasure emitter will start
		if(worldObject.playerData.state == 0)
		{
			for(int i = 0; i < treasureSprites.Length; i++)
			{
				//Set alpha to 0
				_treasureColor = treasureSprites[i].color;
				_treasureColor.a = 0; 
				treasureSprites[i].color = _treasureColor;
			}
		}
		else
		{
			// A pile that was already summoned only restarts its treasure emitter. Its sprites
			// keep their stored alphas.
			treasureEmitter.Init(true);
		}
	}

	void LateUpdate()
	{
		// Clears the regeneration request after the frame's Update calls, so each request is asked
		// for only once.
		if (Game.Session.World.current.polyNav.generateOnUpdate)
			Game.Session.World.current.polyNav.generateOnUpdate = false;
	}

	//
	// 1 - Summon Treasure
	//
	private void SummonTreasure()
	{
		//Update World State
		worldObject.playerData.UpdateState(1, transform.position);

		//Update level mesh so you don't get stuck in the treasure
		Game.Session.World.current.polyNav.generateOnUpdate = true;

		//Restore the original positions of the colliders
		for(int i = 0; i < treasureColliders.Length; i++)
		{
			treasureColliders[i].transform.position = _origPositions[i];
		}

		//Turn on all emitters
		for(int i = 0; i < totemEmitters.Length; i++)
		{
			totemEmitters[i].Init(false);
		}
		
		//Kill if already running
		TweenUtils.KillSequence(_treasureSequence);

		//Create main sequence
		_treasureSequence = DOTween.Sequence().OnComplete(OnSummonTreasureComplete);
		// The treasure emitter and sound start at 2.5s, and the sprites fade in from 5s over 4s.
		// The sequence completes at 9s, which stops the totem emitters and ends the action.
		_treasureSequence.InsertCallback(2.5f,StartTreasureEmitter);
		
		//Tween to orig alphas
		for(int i = 0; i < treasureSprites.Length; i++)
		{
			_treasureSequence.Insert(5f, treasureSprites[i].DOFade( _origAlphas[i],4f).SetEase(Ease.InSine));
		}
		
		_treasureSequence.Play();					
	}

	private void StartTreasureEmitter()
	{
		treasureEmitter.Init(false);
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxFadeIn);
	}

	private void OnSummonTreasureComplete()
	{
		//Stop all emitters
		for(int i = 0; i < totemEmitters.Length; i++)
		{
			totemEmitters[i].Stop();
		}

		// Cutscene action logic
		executingAction = false;
	}

	//
	// Destructor
	//
	protected override void Destructor()
	{
		TweenUtils.KillSequence(_treasureSequence);
	}
}
