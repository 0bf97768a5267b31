/*
 * When the button is selected, it becomes the menu's active button. The move sound plays only
 * while the menu is active, so the selection is recorded without a sound at other times.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiTitleMenuButton : MonoBehaviour, ISelectHandler
{
    public UiTitleMenu menu;
    public Button button;

    public void OnSelect(BaseEventData eventData)
    {
        menu.activeMenuButton = this;

        if (menu.isActive)
        {
            Game.Session.Audio.Play(AudioCategory.SOUND, menu.sfxMenuMove.clip, menu.sfxMenuMove.volume, 1f, false, false, 0f);
        }
    }
}
