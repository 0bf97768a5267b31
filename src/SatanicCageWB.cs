using UnityEngine;
using DG.Tweening;

// A cage pushed into the satanic rings; burns away once the rings are complete
public class SatanicCageWB : WorldBehavior
{
    private const int STATE_BURNT = 2; // the cage's push (PushPullWB) keeps state 1 for "moved"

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
        if (worldObject.playerData.state == STATE_BURNT)
        {
            // Interaction is switched off too, so a burnt cage can't be used.
            canInteract = false;
            gameObject.SetActive(false);
        }
    }

    public void BurnCage()
    {
        // A second call during the fade or after the burn is ignored.
        if (_isBurning || worldObject.playerData.state == STATE_BURNT)
        {
            return;
        }

        _isBurning = true;
        // Interaction is disabled at the start of the fade, not only at the end.
        canInteract = false;

        // A cage still being pushed is let go (its push releases as it is removed)
        PushPullWB pushPull = GetComponent<PushPullWB>();
        if (pushPull != null)
        {
            Destroy(pushPull);
        }

        TweenUtils.KillSequence(_burnSequence);
        _burnSequence = DOTween.Sequence().OnComplete(OnBurnComplete);
        _burnSequence.Insert(0.0f, worldObject.spriteRenderer.DOFade(0.0f, BURN_DURATION).SetEase(Ease.Linear));
        _burnSequence.Play();

        Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxTorchLit);
    }

    private void OnBurnComplete()
    {
        _isBurning = false;
        // The state is saved only when the fade finishes, so OnStart hides only cages that
        // finished burning.
        worldObject.playerData.UpdateState(STATE_BURNT, transform.position);
        gameObject.SetActive(false);
    }

    protected override void Destructor()
    {
        TweenUtils.KillSequence(_burnSequence);
    }
}
