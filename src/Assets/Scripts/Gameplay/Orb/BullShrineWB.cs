/*
 * Opens a shrine door once every linked orb pedestal holds its goal orb. Each OrbChangedEvent
 * rechecks all pedestals. On success it sets state 1, enables the collectable, moves every
 * pedestal to state 2 and starts the open cutscene. The "open_door" action opens the door in two
 * calls: the first half-opens it and the second opens it fully. The fully open pose matches the
 * one OnStart restores when the shrine is already solved.
 */
using DG.Tweening;
using UnityEngine;

public class BullShrineWB : WorldBehavior {

	/// <summary>
	/// Key under which OpenDoorAnimation is registered in actionList, so a cutscene can call it by
	/// name.
	/// </summary>
	private const string ACTION_NAME_OPEN_DOOR = "open_door";
	
	//----------------------------------------------
	// Attributes
	//----------------------------------------------
	
	public WorldObject door;
	public WorldObject doorInner;
	public CollectableWB collectable;
	public OrbPedestalWB[] orbPedestals;
	public Cutscene openCutscene;
	private Vector3 _doorOrigPos;
	private Vector3 _doorOrigScale;
	/// <summary>
	/// Selects which stage the next OpenDoorAnimation call plays; it is not saved.
	/// </summary>
	private bool _halfOpen;
	private Sequence _openSequence;
	
	/// <summary>
	/// State 1 means solved; OnOrbChanged sets it.
	/// </summary>
	public bool isSolved {
		get { return (worldObject.playerData.state == 1); }
	}
	
	
	//----------------------------------------------
	// Core
	//----------------------------------------------

	protected override void OnStart() {
		// Captured before the solved pose is applied, because both animation stages are offsets
		// from these values.
		_doorOrigPos = door.transform.localPosition;
		_doorOrigScale = door.transform.localScale;
		
		// Add door open action to be triggered from cutscenes
		actionList.Add(ACTION_NAME_OPEN_DOOR, OpenDoorAnimation);
		
		if (!isSolved) {
			// Unsolved
			// Disable door interaction while solving the puzzle
			if (collectable != null) {
				collectable.canInteract = false;
			}
		} else {
			// Solved
			door.transform.localPosition = _doorOrigPos + (Vector3.down * 0.405f);
			door.transform.localScale = new Vector3(_doorOrigScale.x, 0.6f, _doorOrigScale.z);
			canInteract = false;
		}
		
		// Monitor for the completion of the puzzle
		for (int i = 0; i < orbPedestals.Length; i++) {
			// Subscribed even when solved; OnOrbChanged returns at once in that case.
			orbPedestals[i].OrbChangedEvent += OnOrbChanged;
		}
	}
	
	private void OnOrbChanged(OrbPedestalWB orbPedestal) {
		if (isSolved) return;
		
		// Detect if the puzzle is complete
		bool puzzleComplete = true;
		for (int i = 0; i < orbPedestals.Length; i++) {
			// A pedestal fails if its state is 0 or its secondaryState differs from goalOrbIndex;
			// e.g. goal 2 with orb 1 fails.
			if (orbPedestals[i].worldObject.playerData.state == 0 || orbPedestals[i].worldObject.playerData.secondaryState != orbPedestals[i].goalOrbIndex) {
				puzzleComplete = false;
				break;
			}
		}
		
		// Complete the puzzle
		if (puzzleComplete || Game.Session.World.current.worldDebug.instantPuzzles) {
			// Solved, make collectable interactable
			worldObject.playerData.UpdateState(1);
			// The shrine itself stops being interactable, and the collectable behind the door
			// becomes available.
			canInteract = false;
			if (collectable != null) {
				collectable.canInteract = true;
			}
			
			// Fade "teleport" orb in
			for (int i = 0; i < orbPedestals.Length; i++) {
				// Each pedestal gets state 2 and is refreshed to show it.
				orbPedestals[i].worldObject.playerData.UpdateState(2);
				orbPedestals[i].Refresh();
			}
			
			// Open door
			Game.Session.Cutscenes.StartCutscene(openCutscene);
		}
	}
	
	
	//----------------------------------------------
	// Animations / Callbacks
	//----------------------------------------------
	
	public void OpenDoorAnimation() {
		// Kill old sequence if necessary
		TweenUtils.KillSequence(_openSequence, false, true);
		
		// Start animation
		_openSequence = DOTween.Sequence();
		_openSequence.OnComplete(OpenDoorAnimationComplete);
		// First call: 3 s to y − 0.1 and scale 0.9. Second call: 5 s to y − 0.405 and scale 0.6.
		// The y scale is absolute and not relative to _doorOrigScale.
		if (!_halfOpen) {
			_halfOpen = true;
			_openSequence.Insert(0.0f, door.transform.DOLocalMoveY(_doorOrigPos.y - 0.1f, 3.0f).SetEase(Ease.InOutSine));
			_openSequence.Insert(0.0f, door.transform.DOScaleY(0.9f, 3.0f).SetEase(Ease.InOutSine));
			_openSequence.Insert(0.0f, doorInner.transform.DOShakePosition(3.0f, 0.025f, 25, 100.0f).SetEase(Ease.Linear));
		} else {
			_halfOpen = false;
			_openSequence.Insert(0.0f, door.transform.DOLocalMoveY(_doorOrigPos.y - 0.405f, 5.0f).SetEase(Ease.InOutSine));
			_openSequence.Insert(0.0f, door.transform.DOScaleY(0.6f, 5.0f).SetEase(Ease.InOutSine));
			_openSequence.Insert(0.0f, doorInner.transform.DOShakePosition(5.0f, 0.025f, 25, 100.0f).SetEase(Ease.Linear));
		}
		_openSequence.Play();
	}
	
	private void OpenDoorAnimationComplete() {
		// Marks the cutscene action as finished.
		executingAction = false;
	}
	
	
	//----------------------------------------------
	// Destructor
	//----------------------------------------------
	
	protected override void Destructor() {
		// Kills the door tween and removes the orb handlers added in OnStart.
		TweenUtils.KillSequence(_openSequence, false, true);
		for (int i = 0; i < orbPedestals.Length; i++) {
			orbPedestals[i].OrbChangedEvent -= OnOrbChanged;
		}
	}
}
