/*
 * Acts as a pressure plate: a character entering swaps in the pressed sprite, raises the down
 * event and plays a sound, and leaving restores the original sprite and raises the up event. Lock
 * freezes it in either state.
 */
using UnityEngine;

public class FloorSwitchWB : WorldBehavior
{
	public delegate void FloorSwitchWBDelegate(FloorSwitchWB floorSwitch);


	public event FloorSwitchWBDelegate FloorSwitchDownEvent;
	public event FloorSwitchWBDelegate FloorSwitchUpEvent;


	public Sprite pressedSprite;
	public bool playerOnly;

	public AudioClipVolPit sfxWalkOn;
	public AudioClipVolPit sfxWalkOff;


	private Sprite _origSprite;
	private bool _isPressed;
	private bool _locked;

	public bool isPressed { get { return _isPressed; } }


	protected override void OnStart()
	{
		_origSprite = worldObject.spriteRenderer.sprite;
	}

	protected override void OnCharacterEnter(Character character)
	{
		// Conditions gate only pressing; the player-only filter applies both ways, and a switch
		// already pressed ignores further entries.
		if (_locked || _isPressed || (playerOnly && character != Game.Session.playerAvatar.character) || !Game.Session.Logic.IsConditionListMet(conditions, orCheck)) return;

		worldObject.spriteRenderer.sprite = pressedSprite;
		_isPressed = true;

		if (FloorSwitchDownEvent != null) FloorSwitchDownEvent(this);

		Game.Session.Audio.Play(AudioCategory.SOUND, sfxWalkOn);
	}

	protected override void OnCharacterExit(Character character)
	{
		if (_locked || !_isPressed || (playerOnly && character != Game.Session.playerAvatar.character)) return;

		worldObject.spriteRenderer.sprite = _origSprite;
		_isPressed = false;

		if (FloorSwitchUpEvent != null) FloorSwitchUpEvent(this);

		Game.Session.Audio.Play(AudioCategory.SOUND, sfxWalkOff);
	}

	public void Lock(bool asPressed = false)
	{
		// Only the first Lock counts, and after it enter and exit do nothing; no event fires for
		// the state it forces.
		if (_locked) return;

		_locked = true;

		if (asPressed)
		{
			worldObject.spriteRenderer.sprite = pressedSprite;
			_isPressed = true;
		}
		else
		{
			worldObject.spriteRenderer.sprite = _origSprite;
			_isPressed = false;
		}
	}

	protected override void Destructor()
	{
	}
}
