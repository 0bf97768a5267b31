/*
 * Runs a bookcase puzzle: each hole plot must hold a liftable whose definition equals the
 * liftableDefs entry at the same index. The check reruns on every LiftablePlottedEvent. On success
 * it locks the pieces, sets state 1 and a scene flag, and starts the solved cutscene. The
 * "open_bookcases" action slides both shelves outward with dust and sound. When the flag is
 * already set at start, the shelves are placed at their end positions and no plot events are
 * subscribed.
 */
using DG.Tweening;
using UnityEngine;

public class ArchiveCircleWB : WorldBehavior {
	
	/// <summary>
	/// Persists the solved state across loads; OnStart checks it to skip the puzzle.
	/// </summary>
	private const string SCENE_FLAG_CIRCLE_SOLVED = "circle_solved";
	/// <summary>
	/// Key under which OpenBookcasesAnimation is registered in actionList, so a cutscene can run it
	/// by name.
	/// </summary>
	private const string ACTION_NAME_OPEN_BOOKCASES = "open_bookcases";
	
	
	//----------------------------------------------
	// Attributes
	//----------------------------------------------
	
	public LiftablePlotWB[] holePlots;
	/// <summary>
	/// Matched to holePlots by index, so it must be at least as long; a null entry means that hole
	/// must stay empty.
	/// </summary>
	public LiftableDefinition[] liftableDefs;
	public WorldObject bookshelfLeft;
	public WorldObject bookshelfRight;
	public ParticleEmitter2D dustEmitterLeft;
	public ParticleEmitter2D dustEmitterRight;
	public Cutscene solvedCutscene;
	public AudioClipVolPit sfxSlideOpen;
	private Sequence _openSequence;
	
	
	//----------------------------------------------
	// Core
	//----------------------------------------------
	
	protected override void OnStart () {
		// Add bookcase open action to be triggered from cutscenes
		actionList.Add(ACTION_NAME_OPEN_BOOKCASES, OpenBookcasesAnimation);
		
		// The x values equal the end targets of OpenBookcasesAnimation, so a reload shows the same
		// opened layout.
		if (Game.Session.Player.IsSceneFlagSet(null, SCENE_FLAG_CIRCLE_SOLVED)) {
			// Set book cases in final position
			bookshelfLeft.transform.position = new Vector3(-1.25f, bookshelfLeft.transform.position.y, 0.0f);
			bookshelfRight.transform.position = new Vector3(1.25f, bookshelfRight.transform.position.y, 0.0f);
		} else {
			// Monitor for the completion of the puzzle
			for (int i = 0; i < holePlots.Length; i++) {
				holePlots[i].LiftablePlottedEvent += OnLiftablePlotted;
			}
		}
	}
	
	/// <summary>
	/// Scans every hole and stops at the first mismatch.
	/// </summary>
	public void OnLiftablePlotted() {
		// Detect if the puzzle is complete
		bool puzzleComplete = true;
		for (int i = 0; i < holePlots.Length; i++) {
			// A hole fails if it is empty but expects a piece, or holds a piece of a different
			// definition; e.g. expected A with A placed passes, while expected null with any piece
			// placed fails.
			if ((holePlots[i].liftable == null && liftableDefs[i] != null) || (holePlots[i].liftable != null && holePlots[i].liftable.definition != liftableDefs[i])) {
				puzzleComplete = false;
				break;
			}
		}
		
		// Complete the puzzle
		if (puzzleComplete || Game.Session.World.current.worldDebug.instantPuzzles) {
			// Stop monitoring
			for (int i = 0; i < holePlots.Length; i++) {
				// Unsubscribing first stops later plot events from re-solving the puzzle or
				// restarting the cutscene.
				holePlots[i].LiftablePlottedEvent -= OnLiftablePlotted;
				if (holePlots[i].liftable != null) {
					holePlots[i].liftable.LockLifting();
				}
			}
			
			// Records state 1 together with the current position in playerData.
			worldObject.playerData.UpdateState(1, transform.position);
			Game.Session.Player.SetSceneFlag(null, SCENE_FLAG_CIRCLE_SOLVED);
			Game.Session.Cutscenes.StartCutscene(solvedCutscene);
		}
	}
	
	
	//----------------------------------------------
	// Animations
	//----------------------------------------------
	
	public void OpenBookcasesAnimation() {
		// Kill old sequence if necessary
		TweenUtils.KillSequence(_openSequence, false, true);
		
		// Emit Dust
		dustEmitterLeft.Init(false);
		dustEmitterRight.Init(false);
		
		// Start animation
		_openSequence = DOTween.Sequence();
		_openSequence.OnComplete(OpenBookcasesAnimationComplete);
		_openSequence.Insert(0.0f, bookshelfLeft.transform.DOMoveX(-1.25f, 4.0f).SetEase(Ease.InOutSine));
		_openSequence.Insert(0.0f, bookshelfRight.transform.DOMoveX(1.25f, 4.0f).SetEase(Ease.InOutSine));
		// Dust stops 0.75 s before the 4 s slide ends.
		_openSequence.InsertCallback(3.25f, StopDustEmitters);
		_openSequence.Play();
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxSlideOpen, false);
	}

	public void StopDustEmitters() {
		dustEmitterLeft.Stop();
		dustEmitterRight.Stop();
	}
	
	/// <summary>
	/// Stops the emitters again at the end and clears executingAction so the running action counts
	/// as finished.
	/// </summary>
	private void OpenBookcasesAnimationComplete() {
		dustEmitterLeft.Stop();
		dustEmitterRight.Stop();
		executingAction = false;
	}
	
	
	//----------------------------------------------
	// Destructor
	//----------------------------------------------
	
	protected override void Destructor () {
		TweenUtils.KillSequence(_openSequence, false, true);
		for (int i = 0; i < holePlots.Length; i++) {
			// Removing a handler that was never added, as in the solved case, does nothing.
			holePlots[i].LiftablePlottedEvent -= OnLiftablePlotted;
		}
	}
}
