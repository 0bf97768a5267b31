/*
 * Shows one badge slot on a sash and chooses its look and interactivity from the player's saved
 * badge data. Refresh picks one of three looks: locked (empty sprite and not clickable), hinted
 * (gray hint sprite), or earned (the badge's own sprite). When the badge is selected, it reports
 * itself to its container as the current badge.
 */
using DG.Tweening;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiBadge : MonoBehaviour, ISelectHandler
{
	public UiBadgeContainer container;
	public UiBadgeSash sash;
	public Button button;
	public Image shadow;
	public Image background;
	public Image badge;

	public BadgeDefinition badgeDefinition;

	private BadgePlayerData _badgePlayerData;
	public BadgePlayerData badgePlayerData
	{
		get { return _badgePlayerData; }
	}

	private void Start()
	{
	}
	
	public void Refresh()
	{
		_badgePlayerData = Game.Session.Player.GetBadgePlayerData(badgeDefinition, true);
		// && binds tighter than ||, so a badge is locked if it has no data, or if it is not fully
		// earned and its status is negative; for example, status -1 is locked but status 0 is
		// hinted.
		if (_badgePlayerData == null || !_badgePlayerData.fullyEarned && _badgePlayerData.badgeStatus < 0)
		{
			button.interactable = false;
			shadow.sprite = sash.emptySprite;
			badge.sprite = sash.emptySprite;
			badge.color = Color.white;
		}
		else
		{
			button.interactable = true;
			if (!_badgePlayerData.fullyEarned)
			{
				shadow.sprite = sash.badgeShadowSprite;
				badge.sprite = sash.hintBadgeSprite;
				badge.color = Color.gray;
			}
			else
			{
				shadow.sprite = sash.badgeShadowSprite;
				badge.sprite = badgeDefinition.badgeSprite;
				badge.color = Color.white;
			}
		}
		// Resized after every swap because the empty, hint and earned sprites can differ in size.
		shadow.SetNativeSize();
		badge.SetNativeSize();
	}

	public void OnSelect(BaseEventData eventData)
	{
		container.activeBadge = this;

		// Activate selects a button before it sets isActive, so opening the screen makes no move
		// sound; only later moves do.
		if (container.isActive)
		{
			Game.Session.Audio.Play(AudioCategory.SOUND, container.sfxMoveBadge.clip, container.sfxMoveBadge.volume, 1f, false, false, 0f);
		}
	}
}
