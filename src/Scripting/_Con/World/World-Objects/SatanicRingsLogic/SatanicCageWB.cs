using UnityEngine;
using DG.Tweening;

// A cage pushed into the satanic rings; burns away once the rings are complete
public class SatanicCageWB : WorldBehavior
{
    private const float BURN_DURATION = 1.0f;

    private bool _isBurning;
    private Sequence _burnSequence;

    public bool isBurning
    {
        get { return _isBurning; }
    }

    protected override void OnStart()
    {
        // Already burnt
        if (worldObject.playerData.state == 1)
        {
            canInteract = false;
            gameObject.SetActive(false);
        }
    }

    public void BurnCage()
    {
        if (_isBurning || worldObject.playerData.state == 1)
        {
            return;
        }

        _isBurning = true;
        canInteract = false;
        worldObject.playerData.UpdateState(1, transform.position);

        TweenUtils.KillSequence(_burnSequence);
        _burnSequence = DOTween.Sequence().OnComplete(OnBurnComplete);
        _burnSequence.Insert(0.0f, worldObject.spriteRenderer.DOFade(0.0f, BURN_DURATION).SetEase(Ease.Linear));
        _burnSequence.Play();

        Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxTorchLit);
    }

    private void OnBurnComplete()
    {
        _isBurning = false;
        gameObject.SetActive(false);
    }

    protected override void Destructor()
    {
        TweenUtils.KillSequence(_burnSequence);
    }
}
