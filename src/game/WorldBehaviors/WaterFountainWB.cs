using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class WaterFountainWB : WorldBehavior
{
	//Scene
	public const string	SCENE_NAME = "WaterFountain";

	//Flags
	public const string	SCENE_FLAG_FOUNTAIN_SOLVED = "fountain_solved";
	public const string	SCENE_FLAG_WATER_SOLVED = "water_solved";

	//Constants
	private const int	DEFAULT_SECONDARY_STATE = 0;
	/// <summary>
	/// Slab i shows sprite secondaryState + i - 4, wrapped into the sprite range, so slab 4 shows
	/// the current state; with state 2, slab 5 shows sprite 3.
	/// </summary>
	private const int	SLAB_SPRITE_OFFSET = 4;

	//Public
	public Sprite[]							slabSprites;
	/// <summary>
	/// Slab i tweens to the rest position of slab i + spin value, so array order must match the
	/// on-screen order of neighbours.
	/// </summary>
	public WorldObject[]					comboSlabs;
	public ParticleEmitter2D[]				waterEmitters;
	public FloorSwitchWB					floorSwitchLeft;
	public FloorSwitchWB					floorSwitchRight;
	/// <summary>
	/// Target sequence; a check must produce exactly this many entries to match.
	/// </summary>
	public WaterFountainWBCodeNumberInfo[]	numberCode;
	public string							prerequisiteSceneFlag;
	public Cutscene							solvedCutscene;
	public AudioClipVolPit					sfxComboTurn;
	public MusicEmitter						musicEmitterWater;

	//Private
	private Vector3[]						_slabPositions;
	private Vector3[]						_slabScales;
	/// <summary>
	/// -1 while the left switch drives the spin, 1 for the right, 0 when none; a second switch
	/// pressed meanwhile is ignored.
	/// </summary>
	private int								_spinValue;
	private int								_lastSpinValue;
	private bool							_halfSpun;
	/// <summary>
	/// Half cycles since the direction last reversed; reaching the sprite count marks a full pass.
	/// </summary>
	private int								_slabPassCount;
	private List<WaterFountainWBCodeNumberInfo>	_currentNumberCode = new List<WaterFountainWBCodeNumberInfo>();
	private Sequence						_comboSequence;
	private AudioLink						_sfxComboTurnLink;

	//
	//MonoBehavior Functions
	//
	protected override void OnStart()
	{	
		//Store the original local positions
		_slabPositions = new Vector3[comboSlabs.Length];
		for(int i = 0; i < comboSlabs.Length; i++)
		{
			_slabPositions[i] = comboSlabs[i].transform.localPosition;
		}

		//Store the original local scales
		_slabScales = new Vector3[comboSlabs.Length];
		for(int i = 0; i < comboSlabs.Length; i++)
		{
			_slabScales[i] = comboSlabs[i].transform.localScale;
		}

		//Set default secondary state
		if(worldObject.playerData.state == 0)
		{
			// State 0 is only seen before this first setup; afterwards the saved secondaryState is
			// kept.
			worldObject.playerData.UpdateState(1, transform.position);
			worldObject.playerData.secondaryState = DEFAULT_SECONDARY_STATE;
		}

		//Set sprite textures
		for(int i = 0; i < comboSlabs.Length; i++)
		{
			comboSlabs[i].spriteRenderer.sprite = slabSprites[MathUtils.Wrap(worldObject.playerData.secondaryState + (i - SLAB_SPRITE_OFFSET), 0, slabSprites.Length - 1)];
		}

		//Turn on particles
		if(Game.Session.Player.IsSceneFlagSet(null, SCENE_FLAG_WATER_SOLVED))
		{
			for(int i = 0; i < waterEmitters.Length; i++)
			{
				waterEmitters[i].Init(false);
			}

			//Switch to water music
			musicEmitterWater.active = true;
		}

		//Add switch delegates
		floorSwitchLeft.FloorSwitchDownEvent	+= OnFloorSwitchDown;
		floorSwitchRight.FloorSwitchDownEvent	+= OnFloorSwitchDown;
		floorSwitchLeft.FloorSwitchUpEvent		+= OnFloorSwitchUp;
		floorSwitchRight.FloorSwitchUpEvent		+= OnFloorSwitchUp;
	}

	//
	//Floor Switch Logic
	//
	private void OnFloorSwitchDown(FloorSwitchWB floorSwitch)
	{
		//Only if spin value is not set
		if(_spinValue != 0) return;

		//Set spin value
		_spinValue = (floorSwitch == floorSwitchLeft) ? -1 : 1;

		//Store number found earlier in code
		if(_lastSpinValue != 0 && _lastSpinValue != _spinValue)
		{
			//Get number
			int codeNumber = MathUtils.Wrap(worldObject.playerData.secondaryState + 1, 1, slabSprites.Length);

			//Only push seq if it doesn't repeat one already found
			if(_currentNumberCode.Count == 0 || _currentNumberCode[_currentNumberCode.Count - 1].number != codeNumber)
			{
				//Store current code change
				WaterFountainWBCodeNumberInfo numberInfo;
				// Reached only on a direction reversal: stores the number reached (1-based, state
				// 0 gives 1) with the direction that produced it.
				numberInfo = new WaterFountainWBCodeNumberInfo();
				numberInfo.number = codeNumber;
				numberInfo.spinValue = _lastSpinValue;
				numberInfo.fullPass = (_slabPassCount >= slabSprites.Length);
				_currentNumberCode.Add(numberInfo);

				//Make sure it is always limited to X number of combinations
				while(_currentNumberCode.Count > numberCode.Length - 1)
				{
					// Keeps at most numberCode.Length - 1 entries, dropping the oldest, because
					// CheckCodeSolution appends the final entry itself.
					_currentNumberCode.RemoveAt(0);
				}
			}

			// Pass count restarts only on reversal; pressing the same switch again keeps counting.
			_slabPassCount = 0;
		}

		//Cache last spin value
		_lastSpinValue = _spinValue;
		_halfSpun = false;

		//Start seq
		PlaySpinAnimation();

		//Play the sound loop if it is not already playing
		if(_sfxComboTurnLink == null) _sfxComboTurnLink = Game.Session.Audio.Play(AudioCategory.SOUND, sfxComboTurn, true);		
	}

	private void OnFloorSwitchUp(FloorSwitchWB floorSwitch)
	{
		//Only if spin value is set
		if(_spinValue == 0) return;

		//Kill seq
		TweenUtils.KillSequence(_comboSequence);
		
		//Reset positions and scales
		_comboSequence = DOTween.Sequence();
		for(int i = 0; i < comboSlabs.Length; i++)
		{
			//If half way through seq, animate to next half seq
			if(_halfSpun)
			{
				//Skip spinning an empty slot
				if((_spinValue < 0 && i == 0) || (_spinValue > 0 && i == comboSlabs.Length - 1)) continue;

				// The state already advanced, so slabs finish the move to their neighbour's rest
				// spot; the edge slab is skipped since it has no neighbour.
				_comboSequence.Insert(0, comboSlabs[i].transform.DOLocalMoveX( _slabPositions[i + _spinValue].x, 0.5f, false).SetEase(Ease.OutBack));
				_comboSequence.Insert(0, comboSlabs[i].transform.DOScaleX( _slabScales[i + _spinValue].x, 0.5f).SetEase(Ease.OutBack));
			}
			else
			{
				_comboSequence.Insert(0, comboSlabs[i].transform.DOLocalMoveX( _slabPositions[i].x, 0.5f, false).SetEase(Ease.OutBack));
				_comboSequence.Insert(0, comboSlabs[i].transform.DOScaleX( _slabScales[i].x, 0.5f).SetEase(Ease.OutBack));
			}
		}
		_comboSequence.Play(); 

		//Check the code when releasing, if at least one pass was made
		if(_slabPassCount > 0) CheckCodeSolution();

		//Clear spin value
		_spinValue = 0;
		_halfSpun = false;

		//Fade out sfx
		if(_sfxComboTurnLink != null)
		{
			_sfxComboTurnLink.FadeOut(0.5f);
			_sfxComboTurnLink = null;
		}
	}

	//
	//Spin Logic
	//
	private void PlaySpinAnimation()
	{
		//Kill seq
		TweenUtils.KillSequence(_comboSequence);

		//Reset positions and scales
		for(int i = 0; i < comboSlabs.Length; i++)
		{
			// Snapping back with sprites for the new state makes each cycle read as a continuous
			// shift by one slot.
			comboSlabs[i].spriteRenderer.sprite = slabSprites[MathUtils.Wrap(worldObject.playerData.secondaryState + (i - SLAB_SPRITE_OFFSET), 0, slabSprites.Length - 1)];
			comboSlabs[i].transform.localPosition = _slabPositions[i];
			comboSlabs[i].transform.localScale = _slabScales[i];
		}

		//Restart seq and animate
		_comboSequence = DOTween.Sequence().OnComplete(OnSpinAnimationCycle);
		for(int i = 0; i < comboSlabs.Length; i++)
		{
			//Skip spinning an empty slot
			if((_spinValue < 0 && i == 0) || (_spinValue > 0 && i == comboSlabs.Length - 1)) continue;

			_comboSequence.Insert(0, comboSlabs[i].transform.DOLocalMoveX( _slabPositions[i + _spinValue].x, 1f, false).SetEase(Ease.Linear));
			_comboSequence.Insert(0, comboSlabs[i].transform.DOScaleX( _slabScales[i + _spinValue].x, 1f).SetEase(Ease.Linear));
		}
		// The state changes halfway through the 1s move; if the switch was released before then,
		// nothing changes.
		_comboSequence.InsertCallback(0.5f, OnSpinAnimationHalfCycle);
		_comboSequence.Play();
	}

	/// <summary>
	/// The right switch (+1) lowers the state by one and the left raises it, wrapped into 0 to
	/// sprite count - 1.
	/// </summary>
	private void OnSpinAnimationHalfCycle()
	{
		//Only update state if floor switch is still down
		if(_spinValue == 0) return;

		//Set flag
		_halfSpun = true;

		//Increment pass count
		_slabPassCount++;

		//Update the world state halfway through the swap
		worldObject.playerData.secondaryState = MathUtils.Wrap(worldObject.playerData.secondaryState - _spinValue, 0, slabSprites.Length - 1);
	}

	private void OnSpinAnimationCycle()
	{
		//Stop if released
		if(_spinValue == 0) return;

		//Reset flag
		_halfSpun = false;
		// Loops while held; each cycle rebuilds the sequence from the rest positions.
		PlaySpinAnimation();
	}

	//
	//Code Logic
	//
	private void CheckCodeSolution()
	{
		//Fail if fountain is already solved
		if(Game.Session.Player.IsSceneFlagSet(null, SCENE_FLAG_FOUNTAIN_SOLVED)) return;

		//Fail if puzzle is not available to be solved in the level
		if(!Game.Session.Player.IsSceneFlagSet(null, prerequisiteSceneFlag)) return;

		//Take a snapshot of the code
		List<WaterFountainWBCodeNumberInfo> currentNumberCode = ListUtils.CopyList(_currentNumberCode);

		//Add last pass
		WaterFountainWBCodeNumberInfo lastInfo;
		lastInfo = new WaterFountainWBCodeNumberInfo();
		lastInfo.number = MathUtils.Wrap(worldObject.playerData.secondaryState + 1, 1, slabSprites.Length);
		// Reads the current direction, so this must run before OnFloorSwitchUp clears _spinValue.
		lastInfo.spinValue = _spinValue;
		lastInfo.fullPass = (_slabPassCount >= slabSprites.Length);
		currentNumberCode.Add(lastInfo);
		
		//Check if the code matches
		bool allInfoMatch = true;

		//Make sure # of codes match to even continue
		if(currentNumberCode.Count != numberCode.Length)
		{
			allInfoMatch = false;
		}
		else
		{
			//Match the numbers
			for(int c = 0; c < currentNumberCode.Count; c++)
			{
				 // Numbers and directions must match at every position.
				 if(currentNumberCode[c].number != numberCode[c].number || currentNumberCode[c].spinValue != numberCode[c].spinValue)
				 {
					 allInfoMatch = false;
					 break;
				 }

				//Only match full pass after the first seq (since you might have started at different side)
				if(c > 0 && currentNumberCode[c].fullPass != numberCode[c].fullPass)
				{
					allInfoMatch = false;
					break;
				}
			}
		}

		//Solve level
		 if(allInfoMatch || Game.Session.World.current.worldDebug.instantPuzzles)
		 {
			//Store current level puzzle as solved
			Game.Session.Player.SetSceneFlag(null, SCENE_FLAG_FOUNTAIN_SOLVED);

			//Play solve cutscene
			Game.Session.Cutscenes.StartCutscene(solvedCutscene);
		 }
	}
		
	//
	//Destructor
	//
	protected override void Destructor()
	{		
		//Kill tween
		TweenUtils.KillSequence(_comboSequence);

		//Remove switch delegates
		floorSwitchLeft.FloorSwitchDownEvent	-= OnFloorSwitchDown;
		floorSwitchRight.FloorSwitchDownEvent	-= OnFloorSwitchDown;
		floorSwitchLeft.FloorSwitchUpEvent		-= OnFloorSwitchUp;
		floorSwitchRight.FloorSwitchUpEvent		-= OnFloorSwitchUp;
	}
}
