/*
 * Drives the badge screen. Start refreshes every badge, and Activate and Deactivate switch input
 * and selection on and off. While the screen is active, Update shows the highlighted badge's text
 * and closes the UI on any of three buttons. The open and close animations add the sashes to a
 * caller's DOTween sequence, 0.125s apart, each with a scroll sound.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

public class UiBadgeContainer : MonoBehaviour
{
	public const bool DEBUG_FORCE_SHOW_ALL_BADGES = false;

	public CanvasGroup canvasGroup;

	public UiBadgeSash[] badgeSashes;
	public UiBadge[] badges;
	
	public AudioClipVol sfxScrollDown;
	public AudioClipVol sfxScrollUp;
	public AudioClipVol sfxMoveBadge;

	private bool _isActive;
	public bool isActive
	{
		get { return _isActive; }
	}

	private UiBadge _activeBadge;
	public UiBadge activeBadge
	{
		set { _activeBadge = value; }
	}
	
	private void Start()
	{
		Refresh();
	}

	private void Update()
	{
		// While inactive, this shows no badge text or prompts and ignores the close buttons.
		if (!_isActive)
			 return;

		if (_activeBadge != null && _activeBadge.badgePlayerData != null)
		{
			// Earned badges show their name and description; other badges show the quest name and
			// hint. Locked badges also land here because their data is non-null.
			Game.Session.gameCanvas.inventoryContainer.ShowInputTargetName (
					_activeBadge.badgePlayerData.fullyEarned ? _activeBadge.badgeDefinition.badgeName : _activeBadge.badgeDefinition.questName,
					_activeBadge.badgePlayerData.fullyEarned ? _activeBadge.badgeDefinition.badgeDescription : _activeBadge.badgeDefinition.badgeHint);
		}

		Game.Session.gameCanvas.statusContainer.ShowInputPrompts(null, null, null, "CLOSE");

		// Any of the three buttons closes the screen through the game canvas, which is expected to
		// call Deactivate.
		if (Game.Input.GetButtonDown("UiCancel") || Game.Input.GetButtonDown("UiSelect") || Game.Input.GetButtonDown("UiStart"))
		{
			Game.Session.gameCanvas.DeactivateUi();
		}
	}

	public void Refresh()
	{
		for (int a = 0; a < badges.Length; a++)
		{
			badges[a].Refresh();
		}
	}

	public void Activate()
	{
		if (_isActive)
			 return;

		canvasGroup.interactable = true;
		
		// Falls back to the first badge. Deactivate never clears the choice, so reopening returns
		// to the last selected badge.
		if (_activeBadge == null)
			_activeBadge = badges[0];
		_activeBadge.button.Select();

		// This is set after Select, so the OnSelect fired by Select skips the move sound.
		_isActive = true;
	}

	public void Deactivate()
	{
		if (!_isActive)
			 return;

		// Clears the selection so the hidden buttons keep no focus.
		Game.Session.eventSystem.SetSelectedGameObject(null);

		canvasGroup.interactable = false;

		_isActive = false;
	}

	public void OpenAnimation(Sequence sequence)
	{
		for (int a = 0; a < badgeSashes.Length; a++)
		{
			// Sash a starts at a*0.125s; with four sashes, the starts are 0, 0.125, 0.25 and
			// 0.375s.
			badgeSashes[a].OpenAnim(sequence, a * 0.125f);
			sequence.InsertCallback(a * 0.125f, PlayScollDownSound);
		}
	}

	private void PlayScollDownSound()
	{
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxScrollDown.clip, sfxScrollDown.volume, 1f, false, false, 0f);
	}

	public void CloseAnimation(Sequence sequence)
	{
		for (int a = badgeSashes.Length - 1; a >= 0; a--)
		{
			// Closes in reverse order: the last sash starts at 0 and the first at
			// (Length-1)*0.125s.
			badgeSashes[a].CloseAnim(sequence, (badgeSashes.Length - 1 - a) * 0.125f);
			sequence.InsertCallback((badgeSashes.Length - 1 - a) * 0.125f, PlayScollUpSound);
		}
	}

	private void PlayScollUpSound()
	{
		Game.Session.Audio.Play(AudioCategory.SOUND, sfxScrollUp.clip, sfxScrollUp.volume, 1f, false, false, 0f);
	}
}
