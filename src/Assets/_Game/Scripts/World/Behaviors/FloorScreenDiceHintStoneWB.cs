using UnityEngine;
using System;

/// <summary>
/// Whenever a die changes, checks every path's arithmetic. When all match, it locks every die, sets
/// the scene flag and plays the cutscene.
/// </summary>
public class FloorScreenDiceHintStoneWB : WorldBehavior 
{
	// Constants ---------------------------------------
	// WorldObjects in scene with scene-specific implementation MUST hardcode these so that they
	// don't get desynced or missing.
	private const string SCENE_FLAG_DICE_COMPLETE = "dice_complete";

	private const string ACTION_NAME_START_GLOW = "start_glow"; 

	// Public props -------------------------------------
	public FadePulseGroupFX glowFadePulse;	// Pulse to start when completed
	public MusicEmitter musicEmitterPulse;	// Pulse to start when dice complete
	public FloorScreenDiceWB[] allDice;
	public FloorScreenDicePathInfo[] pathInfos;
	public Cutscene solvedCutscene;
	public AudioClipVolPit sfxActivate;

	// Init ---------------------------------------------
	protected override void OnStart()
	{
		// Action callbacks
		this.actionList.Add(ACTION_NAME_START_GLOW, StartGlowAnimation);

		// Set initial fade pulse if necessary
		if(Game.Session.Player.IsSceneFlagSet(null, SCENE_FLAG_DICE_COMPLETE))
		{
			this.glowFadePulse.Activate(0f);
			this.musicEmitterPulse.Activate(true);
		}
		else
		{
			// Listen for changes
			for(int i=0; i<this.allDice.Length; ++i)
			{
				// Only subscribed while unsolved. Unsubscribing in Destructor is harmless when
				// nothing was added.
				this.allDice[i].FloorScreenDiceChangedEvent += OnDiceChangedEvent;
			}
		}
	}

	// Handlers -----------------------------------------
	private void OnDiceChangedEvent(FloorScreenDiceWB floorScreenDice)
	{
		// Evaluate puzzle
		if(Game.Session.Player.IsSceneFlagSet(null, SCENE_FLAG_DICE_COMPLETE))
		{
			return;
		}
		else
		{
			bool solved = true;
			
			// All paths
			for(int i=0; i<this.pathInfos.Length; ++i)
			{
				FloorScreenDicePathInfo pathInfo = this.pathInfos[i];
				
				// Start with digit one
				int add = pathInfo.pathDice[0].worldObject.playerData.secondaryState+1;	// Like we start at two, but really start at one
				
				// Add or subtract remaning digits
				for(int j=1; j<pathInfo.pathDice.Length; ++j)
				{
					// mathOperations[j-1] sits between die j-1 and die j, so it needs
					// pathDice.Length-1 entries. 0 adds and any other value subtracts.
					if(pathInfo.mathOperations[j-1]==0)
					{
						add += pathInfo.pathDice[j].worldObject.playerData.secondaryState+1;
					}
					else
					{
						add -= pathInfo.pathDice[j].worldObject.playerData.secondaryState+1;
					}
				}		
				
				// Double check math
				if(add != pathInfo.mathResult)
				{
					// One failing path is enough, so the remaining paths are skipped.
					solved = false;
					break;
				}
			}	
			
			// The instantPuzzles debug setting solves on any change.
			if(solved || Game.Session.World.current.worldDebug.instantPuzzles)
			{
				// Solved
				for(int i=0; i<this.allDice.Length; ++i)
				{
					// State 2 marks a die as locked. FloorScreenDiceWB checks it to keep
					// interaction off.
					this.allDice[i].worldObject.playerData.UpdateState(2, this.allDice[i].transform.position);
					this.allDice[i].canInteract = false;
				}
				Game.Session.Player.SetSceneFlag(null, SCENE_FLAG_DICE_COMPLETE);
				Game.Session.Cutscenes.StartCutscene(this.solvedCutscene);
			}
		}
	}

	// Methods ---------------------------------
	private void StartGlowAnimation()
	{
		this.glowFadePulse.Activate(0f);
		this.musicEmitterPulse.Activate(true);
		Game.Session.Audio.Play(AudioCategory.SOUND, this.sfxActivate);

		this.executingAction = false;
	}

	protected override void Destructor()
	{
		// Stop listening for changes
		for(int i=0; i<this.allDice.Length; ++i)
		{
			this.allDice[i].FloorScreenDiceChangedEvent -= OnDiceChangedEvent;
		}
	}
}
