/*
 * A bed that skips the clock ahead to a chosen hour by reloading the current scene. It can't be
 * used until the tutorial-complete flag is set. A chain of one-shot event handlers drives the
 * dialog: open the UI, ask the question, show three options, close the dialog, deactivate the UI
 * and then travel. Each handler unsubscribes itself before the next step subscribes.
 */
using UnityEngine;

public class SleepBedWB : WorldBehavior
{	
	//--------------------------------------------------------------------------
	// PROPERTIES
	//--------------------------------------------------------------------------
	
	public string msgQuestion;
	
	public AudioClipVolPit sfxNapTime;
	
	private int _selectedDialogOption;
	/// <summary>
	/// Target times in minutes since midnight (5:00, 12:00, 21:00), in the same order as the option
	/// labels.
	/// </summary>
	private int[] _minsOptions = new int[3] { 300, 720, 1260 };

	private const string GLOBAL_FLAG_TUTORIAL_COMPLETE = "tutorial_complete";

	//--------------------------------------------------------------------------
	// PRIVATE METHODS
	//--------------------------------------------------------------------------

	protected override void OnStart()
	{
		if(Game.Session.Player.GetGlobalFlag(GLOBAL_FLAG_TUTORIAL_COMPLETE) == GameFlag.VALUE_NOT_SET)
			canInteract = false;
	}

	protected override void OnCharacterInteract(Character character)
	{
		character.FaceTowards(transform.position, true, true);

		_selectedDialogOption = 0;
		
		Game.Session.gameCanvas.UiActivatedEvent += OnUiActivated;
		Game.Session.gameCanvas.ActivateUi(UiMode.DIALOG);
	}
	
	private void OnUiActivated()
	{
		Game.Session.gameCanvas.UiActivatedEvent -= OnUiActivated;
		
		Game.Session.gameCanvas.dialogContainer.DialogLine(0, msgQuestion, 0, UiDialogBoxStyleType.NARRATOR);
		
		Game.Session.gameCanvas.dialogContainer.UiInputProceedEvent += OnInputProceed;
	}
	
	private void OnInputProceed()
	{
		Game.Session.gameCanvas.dialogContainer.UiInputProceedEvent -= OnInputProceed;

		Game.Session.gameCanvas.dialogContainer.ShowDialogOptions(0, new System.Collections.Generic.List<string>() { "Morning (5:00 am)", "Noon (12:00 pm)", "Night (9:00 pm)" }, true);
		Game.Session.gameCanvas.dialogContainer.UiDialogOptionSelectedEvent += OnDialogOptionSelected;
	}
	
	private void OnDialogOptionSelected()
	{
		Game.Session.gameCanvas.dialogContainer.UiDialogOptionSelectedEvent -= OnDialogOptionSelected;
		
		// A negative index means no option was chosen, and OnUiDeactivated then does nothing.
		_selectedDialogOption = Mathf.Clamp(Game.Session.gameCanvas.dialogContainer.dialogOptions.activeOptionIndex, -1, _minsOptions.Length - 1);
		
		Game.Session.gameCanvas.dialogContainer.DialogWith(null, -1, null, -1);
		Game.Session.gameCanvas.dialogContainer.UiAnimationCompleteEvent += OnDialogAnimationComplete;
	}
	
	private void OnDialogAnimationComplete()
	{
		Game.Session.gameCanvas.dialogContainer.UiAnimationCompleteEvent -= OnDialogAnimationComplete;

		Game.Session.gameCanvas.UiDeactivatedEvent += OnUiDeactivated;
		Game.Session.gameCanvas.DeactivateUi();
	}
	
	private void OnUiDeactivated()
	{
		Game.Session.gameCanvas.UiDeactivatedEvent -= OnUiDeactivated;
		
		if(_selectedDialogOption >= 0)
		{
			int startMins = Game.Session.Clock.DayMinutesElapsed();
			int destMins = _minsOptions[_selectedDialogOption];
			
			int durationMins = 0;
			// Crosses midnight when the target is earlier in the day. For example, from 1320 to
			// 300 the sleep is (MINUTES_PER_DAY - 1320) + 300, or 420 minutes in a 1440-minute
			// day. From 600 to 720 it is 120, and an equal start and target gives 0.
			if(destMins < startMins)
			{
				durationMins += ClockUtils.MINUTES_PER_DAY - startMins;
				startMins = 0;
			}
			durationMins += destMins - startMins;
			
			Game.Session.Player.ClearFollowCharacters(true);
			
			// Reloads the same scene with the computed duration in minutes and the nap sound.
			Game.Session.World.TravelToScene(Game.Session.World.GetCurrentSceneName(), "*", true, true, 2, 7, durationMins, sfxNapTime);
		}
	}
}
