using DG.Tweening;
using UnityEngine;

public class UiSpecial : MonoBehaviour
{
    public bool isShowing;
    public AudioClipVolPit sfxOpen;
    public AudioClipVolPit sfxClose;

    protected void PlayOpenSound()
    {
        Game.Session.Audio.Play(AudioCategory.SOUND, sfxOpen, false);
    }

    protected void PlayCloseSound()
    {
        Game.Session.Audio.Play(AudioCategory.SOUND, sfxClose, false);
    }

    public virtual void OpenAnimation(Sequence sequence) { }
    public virtual void CloseAnimation(Sequence sequence) { }
}
