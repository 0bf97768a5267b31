/*
 * Runs one cutscene's list of steps in order as a branch, and several branches can run side by
 * side under the cutscene manager. NextStep starts each step, for example moving characters,
 * showing dialog, tweening or playing music. Update, polled by the manager each frame, decides
 * when the current step is done according to its proceed type. Some steps finish through callbacks
 * instead: dialog animation, dialog input, path arrival and option selection each unsubscribe
 * themselves and call NextStep. Fields such as _isMoving, _worldObj, _worldBeh, _tweener and
 * _waitTimestamp carry state from a step's start in NextStep to its completion check in Update.
 */
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class CutsceneBranch
{
	/// <summary>
	/// Moves shorter than this distance are not pathed; the character is snapped to the destination
	/// instead and the step counts as already finished.
	/// </summary>
	private const float MOVE_SKIP_DISTANCE = 0.1f;

	private Cutscene _cutscene;
	/// <summary>
	/// Index of the step currently running; starts at -1 so the constructor's first NextStep lands
	/// on step 0, and reaching steps.Count means the branch is finished.
	/// </summary>
	private int _stepIndex;
	/// <summary>
	/// Set while dialog options are on screen so Update does nothing until OnDialogOptionSelected
	/// clears it.
	/// </summary>
	private bool _updateFrozen;

	/// <summary>
	/// True only when the current CHARACTER_MOVE step issued a path request; an automatic move step
	/// advances in Update once this is false.
	/// </summary>
	private bool _isMoving;
	private WorldObject _worldObj;
	private WorldBehavior _worldBeh;
	/// <summary>
	/// Session lifetime taken when a timed step started, compared against step.duration for WAIT
	/// steps and step.floatValue2 for music steps.
	/// </summary>
	private float _waitTimestamp;
	/// <summary>
	/// Tween from the last WORLD_OBJECT_FADE or SCREEN_OVERLAY step; Update waits until it stops
	/// playing, and it is killed when the branch ends.
	/// </summary>
	private Tweener _tweener;

	public CutsceneBranch(Cutscene cutscene)
	{
		_cutscene = cutscene;
		_stepIndex = -1;

		// Only cutscenes with a uniqueId are recorded on the player, and this happens as soon as
		// the branch is created, before any step has run.
		if (cutscene.uniqueId != null)
		{
			Game.Session.Player.CompleteCutscene(cutscene);
		}

		// Step 0 starts inside the constructor, so its effects happen before the manager has
		// stored this branch in its active dictionary.
		NextStep();
	}

	/// <summary>
	/// Called each frame by the manager; it advances at most one step per call, so even INSTANT
	/// steps take one frame each.
	/// </summary>
	public void Update()
	{
		if (_updateFrozen)
		{
			return;
		}

		CutsceneStep step = _cutscene.steps[_stepIndex];
		Character character = null;

		switch (step.proceedType)
		{
			// AUTOMATIC steps finish once whatever they started has settled; what counts as
			// settled depends on the step type.
			case CutsceneProceedType.AUTOMATIC:
			{
				switch (step.type)
				{
					// These step types do all their work inside NextStep, so they finish on the
					// next Update.
					case CutsceneStepType.NOTHING:
					case CutsceneStepType.BRANCH_START:
					case CutsceneStepType.GAME_ACTION:
					case CutsceneStepType.CHARACTER_SPAWN:
					case CutsceneStepType.CHARACTER_DESPAWN:
					case CutsceneStepType.CHARACTER_FLIP:
					case CutsceneStepType.CHARACTER_DROP_ITEM:
					case CutsceneStepType.PARTICLE_EMITTER_START:
					case CutsceneStepType.PARTICLE_EMITTER_STOP:
					case CutsceneStepType.CHARACTER_ANIMATION_BOOL:
					{
						NextStep();
						break;
					}

					case CutsceneStepType.CHARACTER_MOVE:
					{
						if (!_isMoving)
						{
							NextStep();
						}
						break;
					}

					case CutsceneStepType.CHARACTER_ANIMATION:
					{
						// With boolValue false the trigger was fired with its second argument
						// true, and the step waits for the character's movementFrozen flag to
						// clear; with boolValue true it continues at once.
						if (!step.boolValue)
						{
							character = step.mainNpc != null
								? step.mainNpc.character
								: Game.Session.Characters.GetCharacter(step.mainCharacterDefinition);

							if (!character.movementFrozen)
							{
								NextStep();
							}
						}
						else
						{
							NextStep();
						}
						break;
					}

					case CutsceneStepType.CAMERA_TARGET:
					case CutsceneStepType.SHAKE_SCREEN:
					{
						if (!Game.Session.gameCamera.isAnimating)
						{
							NextStep();
						}
						break;
					}

					case CutsceneStepType.WORLD_BEHAVIOR_ACTION:
					{
						// _worldBeh was resolved when the step started, either from the step or by
						// GameObject name.
						if (!_worldBeh.isExecutingAction)
						{
							NextStep();
						}
						break;
					}

					case CutsceneStepType.CHARACTER_FADE:
					{
						character = step.mainNpc != null
							? step.mainNpc.character
							: Game.Session.Characters.GetCharacter(step.mainCharacterDefinition);

						if (!character.isFading)
						{
							NextStep();
						}
						break;
					}

					case CutsceneStepType.CHARACTER_INTERACT:
					{
						character = step.mainNpc != null
							? step.mainNpc.character
							: Game.Session.Characters.GetCharacter(step.mainCharacterDefinition);

						// Finishes when the character can move again, or when the interacted
						// object is missing or can accept interaction again.
						if (!character.movementFrozen || _worldObj == null || _worldObj.canInteract)
						{
							NextStep();
						}
						break;
					}

					case CutsceneStepType.DIALOG_OPTIONS:
					{
						// Update reaches this step only after an option with a branch was picked;
						// it ends as soon as any one option's branch has completed, not
						// necessarily the chosen one.
						for (int i = 0; i < step.dialogOptions.Count; i++)
						{
							if (Game.Session.Cutscenes.IsBranchComplete(step.dialogOptions[i].branch))
							{
								NextStep();
								break;
							}
						}
						break;
					}

					case CutsceneStepType.BACKGROUND_MUSIC:
					case CutsceneStepType.CUTSCENE_MUSIC:
					{
                        // Waits out the volume change duration, floatValue2, measured from the
                        // timestamp taken when the step started.
                        if (Game.Session.Lifetime(true) - _waitTimestamp >= step.floatValue2)
                        {
							NextStep();
						}
						break;
					}

					case CutsceneStepType.WORLD_OBJECT_FADE:
					case CutsceneStepType.SCREEN_OVERLAY:
					{
						// Both step types assign _tweener in NextStep; completion is read from the
						// tween's playing state.
						if (_tweener != null && !_tweener.IsPlaying())
						{
							NextStep();
						}
						break;
					}

					case CutsceneStepType.EXIT_BUILDING:
					{
						character = step.mainNpc != null
							? step.mainNpc.character
							: Game.Session.Characters.GetCharacter(step.mainCharacterDefinition);

						// Waits for the character to be free to move and for the building, if
						// there is one, to accept interaction again.
						if (!character.movementFrozen)
						{
							BuildingWB building = step.building;

							if (building == null || building.canInteract)
							{
								NextStep();
							}
						}
						break;
					}

					case CutsceneStepType.SHOW_UI:
					{
						// SHOW_UI swaps the dialog UI for another UI through the callbacks below;
						// the step ends once the dialog UI is back and the canvas is unlocked.
						if (Game.Session.gameCanvas.uiMode == UiMode.DIALOG && !Game.Session.gameCanvas.locked)
						{
							NextStep();
						}
						break;
					}

					// DIALOG_CHARACTERS and DIALOG_LINE land here and never advance from Update;
					// under AUTOMATIC they advance only through the dialog callbacks subscribed at
					// the end of NextStep.
					default: break;
				}
				break;
			}

			// INSTANT steps advance on the next Update whatever their type, with no completion
			// check.
			case CutsceneProceedType.INSTANT:
			{
				NextStep();
				break;
			}

			case CutsceneProceedType.WAIT:
			{
				// Example: a timestamp of 12.0 and a duration of 1.5 advance on the first Update
				// where lifetime reaches 13.5.
				if (Game.Session.Lifetime(true) - _waitTimestamp >= step.duration)
				{
					NextStep();
				}
				break;
			}

			case CutsceneProceedType.BRANCHES:
			{
				// Example: with three branches and two complete, the step advances only when
				// orCheck is true (any one is enough); with orCheck false all three must be
				// complete.
				int completedBranches = 0;

				for (int i = 0; i < step.branches.Count; i++)
				{
					if (Game.Session.Cutscenes.IsBranchComplete(step.branches[i]))
					{
						completedBranches += 1;
					}
				}

				if ((!step.orCheck && completedBranches == step.branches.Count) ||
				     (step.orCheck && completedBranches > 0))
				{
					NextStep();
				}
				break;
			}

			default: break;
		}
	}

	/// <summary>
	/// Moves to the next step, claims its characters for the cutscene, starts it, and arms whatever
	/// Update or a callback needs to detect its end.
	/// </summary>
	private void NextStep()
	{
		_stepIndex += 1;

		// Past the last step, so the branch ends; OnDialogOptionSelected can jump here early by
		// first setting the index to the last step.
		if (_stepIndex >= _cutscene.steps.Count)
		{
			//Cleanup.
			TweenUtils.KillTweener(_tweener);

			Game.Session.Cutscenes.EndBranch(_cutscene);
			return;
		}

		CutsceneStep step = _cutscene.steps[_stepIndex];
		
		//Make sure this cutscene is handling all relevant characters/npcs.
		Game.Session.Cutscenes.UseCharacter(step.mainCharacterDefinition);
		Game.Session.Cutscenes.UseCharacter(step.altCharacterDefinition);
		Game.Session.Cutscenes.UseNpc(step.mainNpc);
		Game.Session.Cutscenes.UseNpc(step.altNpc);

		Character mainCharacter = null;
		Character altCharacter = null;

		// Dialog steps work from character definitions handed to the dialog container, so no scene
		// characters are looked up and mainCharacter and altCharacter stay null for them.
		if (step.type != CutsceneStepType.DIALOG_CHARACTERS &&
		    step.type != CutsceneStepType.DIALOG_LINE &&
		    step.type != CutsceneStepType.DIALOG_OPTIONS)
		{
			// A step's NPC takes priority over its character definition, for both the main and the
			// alt character.
			if (step.mainNpc != null)
			{
				mainCharacter = step.mainNpc.character;
			}
			else
			{
				mainCharacter = Game.Session.Characters.GetCharacter(step.mainCharacterDefinition);
			}

			if (step.altNpc != null)
			{
				altCharacter = step.altNpc.character;
			}
			else
			{
				altCharacter = Game.Session.Characters.GetCharacter(step.altCharacterDefinition);
			}
		}

		//Start current step.
		switch (step.type)
		{
			case CutsceneStepType.NOTHING: break;

			case CutsceneStepType.BRANCH_START:
			{
				// The new branch runs alongside this one; this step does not wait for it, but a
				// later BRANCHES step can.
				Game.Session.Cutscenes.StartBranch(step.branch);
				break;
			}

			case CutsceneStepType.GAME_ACTION:
			{
				Game.Session.Logic.PerformAction(step.gameAction);
				break;
			}

			case CutsceneStepType.DIALOG_CHARACTERS:
			{
				Game.Session.gameCanvas.dialogContainer.DialogWith(step.mainCharacterDefinition, step.mainExpressionIndex,
					step.altCharacterDefinition, step.altExpressionIndex, step.boolValue);
				break;
			}

			case CutsceneStepType.DIALOG_LINE:
			{
				Game.Session.gameCanvas.dialogContainer.DialogLine(step.speaker, step.textContent, step.expressionIndex, step.styleType);
				break;
			}

			case CutsceneStepType.CHARACTER_SPAWN:
			{
				// Example: floatValue 0.25 gives a final alpha of 0.75; with boolValue set the
				// character starts invisible and fades to that alpha over 0.25.
				mainCharacter.transform.position = step.destinationPos;
				mainCharacter.SetHorizontalDirection(step.horizontalDirection, true);
				mainCharacter.SetVerticalDirection(step.verticalDirection);

				if (step.boolValue)
				{
					mainCharacter.alpha = 0.0f;
					mainCharacter.FadeAlpha(1.0f - step.floatValue, 0.25f);
				}
				else
				{
					mainCharacter.alpha = 1.0f - step.floatValue;
				}
				break;
			}

			case CutsceneStepType.CHARACTER_DESPAWN:
			{
				// NPCs are not removed but parked far outside the scene at (-9999, -9999) and
				// reset with Defaultify; characters from definitions are removed instead.
				if (step.mainNpc != null)
				{
					mainCharacter.transform.position = new Vector3(-9999.0f, -9999.0f, 0.0f);
					mainCharacter.Defaultify();
				}
				else
				{
					Game.Session.Characters.RemoveCharacter(step.mainCharacterDefinition);
				}
				break;
			}

			case CutsceneStepType.CHARACTER_FLIP:
			{
				// boolValue false applies the step's stored directions; true turns the character
				// toward a target picked by targetType.
				if (!step.boolValue)
				{
					mainCharacter.SetHorizontalDirection(step.horizontalDirection, step.boolValue2);
					mainCharacter.SetVerticalDirection(step.verticalDirection);
				}
				else
				{
					switch (step.targetType)
					{
						case CutsceneTargetType.PLAYER:
						{
							mainCharacter.FaceTowards(Game.Session.playerAvatar.character.transform.position,
								true, true, -1.0f, -1.0f, step.boolValue2);
							break;
						}

						case CutsceneTargetType.CHARACTER:
						{
							mainCharacter.FaceTowards(altCharacter.transform.position,
								true, true, -1.0f, -1.0f, step.boolValue2);
							break;
						}

						case CutsceneTargetType.TRANSFORM:
						{
							mainCharacter.FaceTowards(step.transform.position,
								true, true, -1.0f, -1.0f, step.boolValue2);
							break;
						}

						case CutsceneTargetType.POSITION:
						{
							mainCharacter.FaceTowards(step.destinationPos,
								true, true, -1.0f, -1.0f, step.boolValue2);
							break;
						}

						default: break;
					}
				}
				break;
			}

			case CutsceneStepType.CHARACTER_MOVE:
			{
				Vector2 destinationPos = step.destinationPos;

				// With a transform set, destinationPos acts as an offset from the transform; for
				// example, a transform at (4, 2) and an offset of (1, 0) give (5, 2).
				if (step.transform != null)
				{
					destinationPos = new Vector2(step.transform.position.x, step.transform.position.y) +
						step.destinationPos;
				}

				// The Vector2 destination is widened to z = 0 for this distance check.
				if (Vector3.Distance(mainCharacter.transform.position, destinationPos) > MOVE_SKIP_DISTANCE)
				{
					mainCharacter.SetDestination(destinationPos, step.movementSpeed);
					_isMoving = true;
				}
				else
				{
					// Close enough to count as arrived: face and snap instead of pathing, and
					// leave _isMoving false so Update advances next frame.
					mainCharacter.FaceTowards(destinationPos,
						true, true, -1.0f, -1.0f, false);
					mainCharacter.transform.position = destinationPos;
					_isMoving = false;
				}
				break;
			}

			case CutsceneStepType.CHARACTER_ANIMATION:
			{
				mainCharacter.AnimationTrigger(step.animationTrigger, !step.boolValue, false);
				break;
			}

			case CutsceneStepType.CAMERA_TARGET:
			{
				switch (step.targetType)
				{
					case CutsceneTargetType.PLAYER:
					{
						// A null target returns the camera to the player.
						Game.Session.gameCamera.SetCameraTarget(null, step.animDuration, step.easeType);
						break;
					}

					case CutsceneTargetType.CHARACTER:
					{
						Game.Session.gameCamera.SetCameraTarget(altCharacter.transform, step.animDuration, step.easeType);
						break;
					}

					case CutsceneTargetType.TRANSFORM:
					{
						Game.Session.gameCamera.SetCameraTarget(step.transform, step.animDuration, step.easeType);
						break;
					}

					case CutsceneTargetType.POSITION:
					{
						Game.Session.gameCamera.SetCameraTarget(step.destinationPos, step.animDuration, step.easeType);
						break;
					}

					default: break;
				}
				break;
			}

			case CutsceneStepType.WORLD_BEHAVIOR_ACTION:
			{
				_worldBeh = step.worldBehavior;

				// Falls back to finding the object by name; the result stays in _worldBeh for
				// Update's completion check.
				if (_worldBeh == null)
				{
					_worldBeh = GameObject.Find(step.worldObjectName).GetComponent<WorldBehavior>();
				}

				_worldBeh.ExecuteAction(step.stringValue);
				break;
			}

			case CutsceneStepType.CHARACTER_FADE:
			{
				// An Unset ease from the step is replaced with Linear.
				mainCharacter.FadeAlpha(step.floatValue, step.animDuration, step.easeType == Ease.Unset ? Ease.Linear : step.easeType);
				break;
			}

			case CutsceneStepType.CHARACTER_INTERACT:
			{
				_worldObj = step.worldObject;

				// Falls back to finding the object by name; the result stays in _worldObj for
				// Update's completion check.
				if (_worldObj == null)
				{
					_worldObj = GameObject.Find(step.worldObjectName).GetComponent<WorldObject>();
				}

				_worldObj.CharacterInteract(mainCharacter, false, true);
				break;
			}

			case CutsceneStepType.CHARACTER_DROP_ITEM:
			{
				DroppableWB droppable = Game.Session.Inventory.DropItem(step.itemDefinition, mainCharacter.transform.position);
				// The drop direction is straight up rotated by floatValue degrees about
				// Vector3.back; for example, 90 gives (1, 0, 0), so angles turn clockwise from up.
				droppable.AttemptPreferred((Quaternion.AngleAxis(step.floatValue, Vector3.back) * Vector3.up), step.floatValue2, false);
				droppable.dropHeightOffset = 0.5f;
				break;
			}

			case CutsceneStepType.DIALOG_OPTIONS:
			{
				List<string> options = new List<string>();

				for (int i = 0; i < step.dialogOptions.Count; i++)
				{
					options.Add(step.dialogOptions[i].textContent);
				}

				Game.Session.gameCanvas.dialogContainer.ShowDialogOptions(step.speaker, options, step.boolValue);
				// The branch freezes here; OnDialogOptionSelected unsubscribes, unfreezes and
				// decides whether to advance or start the chosen option's branch.
				Game.Session.gameCanvas.dialogContainer.UiDialogOptionSelectedEvent += OnDialogOptionSelected;

				_updateFrozen = true;
				break;
			}

			case CutsceneStepType.BACKGROUND_MUSIC:
			{
				// Each track is scaled from the volume recorded when the cutscene started, not its
				// current volume; for example, a track recorded at 0.8 with floatValue 0.5 goes to
				// 0.4 over floatValue2.
				foreach (AudioLink audLink in Game.Session.Cutscenes.backgroundMusic.Keys)
				{
					audLink.VolumeTo(step.floatValue * Game.Session.Cutscenes.backgroundMusic[audLink], step.floatValue2);
				}
				break;
			}

			case CutsceneStepType.CUTSCENE_MUSIC:
			{
				// A clip already in the dictionary is adjusted: boolValue sets its pitch from
				// animDuration, and a floatValue of zero or less fades it out over floatValue2 and
				// drops it from the dictionary.
				if (Game.Session.Cutscenes.cutsceneMusic.ContainsKey(step.audioClip))
				{
					if (step.boolValue)
					{
						Game.Session.Cutscenes.cutsceneMusic[step.audioClip].audioSource.pitch = step.animDuration;
					}

					if (step.floatValue <= 0.0f)
					{
						Game.Session.Cutscenes.cutsceneMusic[step.audioClip].FadeOut(step.floatValue2);
						Game.Session.Cutscenes.cutsceneMusic.Remove(step.audioClip);
					}
					else
					{
						Game.Session.Cutscenes.cutsceneMusic[step.audioClip].VolumeTo(step.floatValue, step.floatValue2);
					}
				}
				else
				{
					// A new clip starts at volume 0 and then ramps to floatValue; boolValue false
					// plays it as MUSIC, true as SOUND with animDuration passed through.
					if (!step.boolValue)
					{
						Game.Session.Cutscenes.cutsceneMusic.Add(step.audioClip, Game.Session.Audio.Play(AudioCategory.MUSIC, step.audioClip, 0.0f, 1.0f, false));
					}
					else
					{
						Game.Session.Cutscenes.cutsceneMusic.Add(step.audioClip, Game.Session.Audio.Play(AudioCategory.SOUND, step.audioClip, 0.0f, step.animDuration, false, true));
					}
					Game.Session.Cutscenes.cutsceneMusic[step.audioClip].VolumeTo(step.floatValue, step.floatValue2);
				}
				break;
			}

			case CutsceneStepType.SHAKE_SCREEN:
			{
				Game.Session.gameCamera.ShakeCamera(step.animDuration, step.floatValue, step.boolValue);
				break;
			}

			case CutsceneStepType.PARTICLE_EMITTER_START:
			{
				step.particleEmitter.Init();
				break;
			}

			case CutsceneStepType.PARTICLE_EMITTER_STOP:
			{
				step.particleEmitter.Stop();
				break;
			}

			case CutsceneStepType.WORLD_OBJECT_FADE:
			{
				_tweener = step.worldObject.spriteRenderer.DOFade(step.floatValue, step.animDuration).SetEase(step.easeType);
				break;
			}

			case CutsceneStepType.EXIT_BUILDING:
			{
				step.building.CharacterExit(mainCharacter);
				break;
			}

			case CutsceneStepType.CHARACTER_ANIMATION_BOOL:
			{
				mainCharacter.AnimationBool(step.animationTrigger, step.boolValue);
				break;
			}

			case CutsceneStepType.SHOW_UI:
			{
				// Deactivating the dialog UI starts a chain: OnDialogUiDeactivated opens the
				// step's UI, and once that UI closes again OnUiDeactivated brings the dialog back.
				Game.Session.gameCanvas.UiDeactivatedEvent += OnDialogUiDeactivated;
				Game.Session.gameCanvas.DeactivateUi();
				break;
			}

			case CutsceneStepType.SCREEN_OVERLAY:
			{
                // boolValue chooses between the cutsceneOverlay and lowCutsceneOverlay images.
                if (step.boolValue == false)
                {
                    // The overlay takes the camera's background color but keeps its current alpha,
                    // so the fade starts from wherever the overlay already is.
                    Game.Session.gameCanvas.cutsceneOverlay.color = Game.Session.gameCamera.camera.backgroundColor
                        .ColorAlpha(Game.Session.gameCanvas.cutsceneOverlay.color.a);
                    _tweener = Game.Session.gameCanvas.cutsceneOverlay.DOFade(step.floatValue, step.animDuration).SetEase(step.easeType);
                }
                else
                {
                    Game.Session.gameCanvas.lowCutsceneOverlay.color = Game.Session.gameCamera.camera.backgroundColor
                        .ColorAlpha(Game.Session.gameCanvas.lowCutsceneOverlay.color.a);
                    _tweener = Game.Session.gameCanvas.lowCutsceneOverlay.DOFade(step.floatValue, step.animDuration).SetEase(step.easeType);
                }
				break;
			}

			default: break;
		}
		
		//Perform steps upon starting or finishing.
		switch (step.proceedType)
		{
			// Only AUTOMATIC steps get these hooks; under WAIT the same step types advance purely
			// by time.
			case CutsceneProceedType.AUTOMATIC:
			{
				switch (step.type)
				{
					case CutsceneStepType.DIALOG_CHARACTERS:
					{
						Game.Session.gameCanvas.dialogContainer.UiAnimationCompleteEvent += OnDialogAnimationComplete;
						break;
					}

					case CutsceneStepType.DIALOG_LINE:
					{
						Game.Session.gameCanvas.dialogContainer.UiInputProceedEvent += OnDialogInputProceedComplete;
						break;
					}

					case CutsceneStepType.CHARACTER_MOVE:
					{
						if (_isMoving)
						{
							// Subscribed only when a path was requested; a snapped move has
							// nothing to wait for.
							mainCharacter.polyNavAgent.OnDestinationReached += OnCharacterDestinationReached;
						}
						break;
					}

					case CutsceneStepType.BACKGROUND_MUSIC:
					case CutsceneStepType.CUTSCENE_MUSIC:
					{
                        // Music steps under AUTOMATIC still time their wait, so Update can compare
                        // against floatValue2.
                        _waitTimestamp = Game.Session.Lifetime(true);
                        break;
					}

					default: break;
				}

				break;
			}

			case CutsceneProceedType.WAIT:
			{
				_waitTimestamp = Game.Session.Lifetime(true);
				break;
			}
		}
	}

	private void OnDialogAnimationComplete()
	{
		// Each dialog callback removes itself before advancing, so it runs once per step that
		// subscribed it.
		Game.Session.gameCanvas.dialogContainer.UiAnimationCompleteEvent -= OnDialogAnimationComplete;
		NextStep();
	}

	private void OnDialogInputProceedComplete()
	{
		Game.Session.gameCanvas.dialogContainer.UiInputProceedEvent -= OnDialogInputProceedComplete;
		NextStep();
	}

	private void OnCharacterDestinationReached()
	{
		// Called by the character's nav agent on arrival; the character is resolved the same way
		// NextStep did, so the handler is removed from the same agent.
		CutsceneStep step = _cutscene.steps[_stepIndex];

		Character character = step.mainNpc != null
			? step.mainNpc.character
			: Game.Session.Characters.GetCharacter(step.mainCharacterDefinition);

		character.polyNavAgent.OnDestinationReached -= OnCharacterDestinationReached;

		// The character is snapped to the exact destination only when the next step is not another
		// move of the same character; chained moves of one character continue from wherever the
		// agent stopped.
		if (_stepIndex + 1 >= _cutscene.steps.Count ||
			_cutscene.steps[_stepIndex + 1].type != CutsceneStepType.CHARACTER_MOVE ||
			(step.mainNpc != null && _cutscene.steps[_stepIndex + 1].mainNpc != step.mainNpc) ||
			step.mainCharacterDefinition != null &&
			_cutscene.steps[_stepIndex + 1].mainCharacterDefinition != step.mainCharacterDefinition)
		{
			Vector2 destinationPos = step.destinationPos;

			if (step.transform != null)
			{
				destinationPos = new Vector2(step.transform.position.x, step.transform.position.y) + step.destinationPos;
			}

			character.transform.position = destinationPos;
		}

		NextStep();
	}

	private void OnDialogOptionSelected()
	{
		Game.Session.gameCanvas.dialogContainer.UiDialogOptionSelectedEvent -= OnDialogOptionSelected;
		CutsceneStep step = _cutscene.steps[_stepIndex];

		// An index of -1 means no option was chosen; the step advances, or jumps to the branch end
		// when boolValue2 is set.
		if (Game.Session.gameCanvas.dialogContainer.dialogOptions.activeOptionIndex == -1)
		{
			if (step.boolValue2)
			{
				//Skip straight to the end of the cutscene.
				_stepIndex = _cutscene.steps.Count - 1;
			}

			_updateFrozen = false;
			NextStep();
			return;
		}

		// The chosen index is clamped into range, so 5 with three options becomes 2, and the same
		// clamped value is recorded in optionSelections.
		Cutscene branch = step.dialogOptions[Mathf.Clamp(Game.Session.gameCanvas.dialogContainer.dialogOptions.activeOptionIndex,
			0, step.dialogOptions.Count - 1)].branch;
		Game.Session.Cutscenes.optionSelections.Add(Mathf.Clamp(Game.Session.gameCanvas.dialogContainer.dialogOptions.activeOptionIndex,
			0, step.dialogOptions.Count - 1));

		// With a branch, this step stays current and Update ends it once any option's branch
		// completes; a WAIT step restarts its timer from the selection.
		if (branch != null)
		{
			Game.Session.Cutscenes.StartBranch(branch);

			if (step.proceedType == CutsceneProceedType.WAIT)
			{
				_waitTimestamp = Game.Session.Lifetime(true);
			}

			_updateFrozen = false;
		}
		else
		{
			// An option without a branch simply continues with the next step.
			_updateFrozen = false;
			NextStep();
		}
	}
	
	private void OnDialogUiDeactivated()
	{
		// Switches from the released dialog UI to the UI named by the step, passing specialUi only
		// for the SPECIAL mode, and arms OnUiActivated.
		Game.Session.gameCanvas.UiDeactivatedEvent -= OnDialogUiDeactivated;
		Game.Session.gameCanvas.UiActivatedEvent += OnUiActivated;
		CutsceneStep step = _cutscene.steps[_stepIndex];

		if (step.uiMode != UiMode.SPECIAL)
		{
			Game.Session.gameCanvas.ActivateUi(step.uiMode);
		}
		else
		{
			Game.Session.gameCanvas.ActivateUi(step.uiMode, step.specialUi);
		}
	}

	private void OnUiActivated()
	{
		// Once the step's UI is up, waits for it to be closed.
		Game.Session.gameCanvas.UiActivatedEvent -= OnUiActivated;
		Game.Session.gameCanvas.UiDeactivatedEvent += OnUiDeactivated;
	}

	private void OnUiDeactivated()
	{
		// Reopens the dialog UI after the step's UI closes, which lets the SHOW_UI step pass its
		// check in Update.
		Game.Session.gameCanvas.UiDeactivatedEvent -= OnUiDeactivated;
		Game.Session.gameCanvas.ActivateUi(UiMode.DIALOG);
	}
}
