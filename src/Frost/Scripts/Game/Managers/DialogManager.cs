/*
 * Plays queued dialog lines through the game canvas as a chain of event callbacks. Every public
 * entry point funnels into PlayLines, which copies the lines into a private queue and opens the
 * dialog UI. OnDialogStarted then shows the two characters. Each time an animation completes or
 * the player proceeds, the next line is dequeued. After the last line the characters are hidden,
 * and the UI is closed when that hide animation finishes. A non-empty queue makes PlayLines refuse
 * new requests.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;
using Frost;

public class DialogManager
{
	//--Properties-----------------------------------

	//-----------------------------------------------
	// Creation
	//-----------------------------------------------

	public DialogManager()
	{
	}

	//-----------------------------------------------
	// General
	//-----------------------------------------------

	public void PlaySimpleLine(string textContent, UiDialogBoxStyleType styleType)
	{
		// No characters are given, so expression indices are passed as -1, and the line's speaker
		// and expressionIndex keep their default of 0.
		GameActionDialogLine actionDialogLine = new GameActionDialogLine();
		actionDialogLine.textContent = textContent;
		actionDialogLine.styleType = styleType;
		PlayLine(null, -1, null, -1, actionDialogLine);
	}

	/// <summary>
	/// Every line gets the same style and default speaker; a null list throws on Count.
	/// </summary>
	public void PlaySimpleLines(List<string> textContent, UiDialogBoxStyleType styleType)
	{
		List<GameActionDialogLine> actionDialogLines = new List<GameActionDialogLine>();
		for (int i = 0; i < textContent.Count; i++)
		{
			GameActionDialogLine actionDialogLine = new GameActionDialogLine();
			actionDialogLine.textContent = textContent[i];
			actionDialogLine.styleType = styleType;
			actionDialogLines.Add(actionDialogLine);
		}
		PlayLines(null, -1, null, -1, actionDialogLines);
	}

	/// <summary>
	/// Wraps the single line in a list so the one queueing path in PlayLines handles it.
	/// </summary>
	public void PlayLine(CharacterDefinition leftCharacter, int leftExpressionIndex, CharacterDefinition rightCharacter, int rightExpressionIndex, GameActionDialogLine dialogLine, bool attemptCharacterPause = true)
	{
		List<GameActionDialogLine> dialogLines = new List<GameActionDialogLine>();
		dialogLines.Add(dialogLine);
		PlayLines(leftCharacter, leftExpressionIndex, rightCharacter, rightExpressionIndex, dialogLines, attemptCharacterPause);
	}
	/// <summary>
	/// Snapshot of the conversation in progress, read later by the callbacks after PlayLines has
	/// returned.
	/// </summary>
	private CharacterDefinition _leftCharacter;
	private CharacterDefinition _rightCharacter;
	private int _leftExpressionIndex;
	private int _rightExpressionIndex;
	private List<GameActionDialogLine> _dialogLines = new List<GameActionDialogLine>();
	public void PlayLines(CharacterDefinition leftCharacter, int leftExpressionIndex, CharacterDefinition rightCharacter, int rightExpressionIndex, List<GameActionDialogLine> dialogLines, bool attemptCharacterPause = true)
	{
		// A request is dropped while the game is paused, during a cutscene, while lines are still
		// queued, or when it has no lines.
		if (Game.Session.paused || Game.Session.Cutscenes.IsCutsceneActive() || _dialogLines.Count != 0 || dialogLines.Count == 0)
		{
			return;
		}
		_leftCharacter = leftCharacter;
		_rightCharacter = rightCharacter;
		_leftExpressionIndex = leftExpressionIndex;
		_rightExpressionIndex = rightExpressionIndex;
		// Lines are copied, so later changes to the caller's list do not reach the queue.
		for (int i = 0; i < dialogLines.Count; i++)
		{
			_dialogLines.Add(dialogLines[i]);
		}
		// Subscribing before ActivateUi means an activation event raised during that call is still
		// caught.
		Game.Session.gameCanvas.UiActivatedEvent += OnDialogStarted;
		Game.Session.gameCanvas.ActivateUi(UiMode.DIALOG);
		// A character in the scene turns toward the other only if both are present and its
		// directionFocused is false. Every non-player character present is asked to pause.
		if (attemptCharacterPause)
		{
			if (Game.Session.Characters.IsCharacterInScene(_leftCharacter))
			{
				if (Game.Session.Characters.IsCharacterInScene(_rightCharacter) && Game.Session.Characters.GetCharacter(_leftCharacter).directionFocused == false)
				{
					Game.Session.Characters.GetCharacter(_leftCharacter).FaceTowards(Game.Session.Characters.GetCharacter(_rightCharacter).transform.position);
				}
				if (_leftCharacter != Game.Session.playerAvatar.character.definition)
				{
					Game.Session.Characters.GetCharacter(_leftCharacter).AttemptCharacterPause();
				}
			}
			if (Game.Session.Characters.IsCharacterInScene(_rightCharacter))
			{
				if (Game.Session.Characters.IsCharacterInScene(_leftCharacter) && Game.Session.Characters.GetCharacter(_rightCharacter).directionFocused == false)
				{
					Game.Session.Characters.GetCharacter(_rightCharacter).FaceTowards(Game.Session.Characters.GetCharacter(_leftCharacter).transform.position);
				}
				if (_rightCharacter != Game.Session.playerAvatar.character.definition)
				{
					Game.Session.Characters.GetCharacter(_rightCharacter).AttemptCharacterPause();
				}
			}
		}
	}
	/// <summary>
	/// Unsubscribes first so this runs once per conversation, then shows both characters and waits
	/// for that intro animation.
	/// </summary>
	private void OnDialogStarted()
	{
		Game.Session.gameCanvas.UiActivatedEvent -= OnDialogStarted;
		Game.Session.gameCanvas.dialogContainer.DialogWith(_leftCharacter, _leftExpressionIndex, _rightCharacter, _rightExpressionIndex, false);
		Game.Session.gameCanvas.dialogContainer.UiAnimationCompleteEvent += OnDialogAnimationComplete;
	}
	/// <summary>
	/// Dequeues from the front (first in, first out), shows the line, then waits for the player to
	/// proceed; an empty queue does nothing.
	/// </summary>
	private void NextLine()
	{
		if (_dialogLines.Count == 0)
		{
			return;
		}
		GameActionDialogLine nextDialogLine = _dialogLines[0];
		_dialogLines.RemoveAt(0);
		Game.Session.gameCanvas.dialogContainer.DialogLine(nextDialogLine.speaker, nextDialogLine.textContent, nextDialogLine.expressionIndex, nextDialogLine.styleType);
		Game.Session.gameCanvas.dialogContainer.UiInputProceedEvent += OnDialogInputProceedComplete;
	}
	/// <summary>
	/// Runs twice per conversation: after the intro animation, when lines remain and the first is
	/// shown; and after the hide animation, when the queue is empty, state is reset and the UI
	/// closed. The expression indices reset to 0, not -1.
	/// </summary>
	private void OnDialogAnimationComplete()
	{
		Game.Session.gameCanvas.dialogContainer.UiAnimationCompleteEvent -= OnDialogAnimationComplete;
		if (_dialogLines.Count > 0)
		{
			NextLine();
		}
		else
		{
			_leftCharacter = null;
			_rightCharacter = null;
			_leftExpressionIndex = 0;
			_rightExpressionIndex = 0;
			Game.Session.gameCanvas.DeactivateUi();
		}
	}
	/// <summary>
	/// With two lines the flow is: intro, line one, proceed, line two (queue now empty), proceed,
	/// then this branch hides the characters and waits for the animation that closes the UI.
	/// </summary>
	private void OnDialogInputProceedComplete()
	{
		Game.Session.gameCanvas.dialogContainer.UiInputProceedEvent -= OnDialogInputProceedComplete;
		if (_dialogLines.Count > 0)
		{
			NextLine();
		}
		else
		{
			Game.Session.gameCanvas.dialogContainer.DialogWith(null, -1, null, -1, false);
			Game.Session.gameCanvas.dialogContainer.UiAnimationCompleteEvent += OnDialogAnimationComplete;
		}
	}
}
