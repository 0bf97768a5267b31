/*
 * Opens a pair of gate halves through a named world action and keeps them open on reload. When the
 * action runs, the saved state and the wall collider change at once, then a 2.5 s sequence plays
 * and clears executingAction when it finishes.
 */
using UnityEngine;
using DG.Tweening;

public class MainGateWB : WorldBehavior
{
    // constants
    const string ACTION_NAME_OPEN_GATE = "open_gate";

    // editor
    public WorldObject leftGate;
    public WorldObject rightGate;
    public BoxCollider2D wallCollider;
    public AudioClipVolPit sfxOpenGate;

    // runtime
    private Sequence _openSequence;

    protected override void OnStart()
    {
        actionList.Add(ACTION_NAME_OPEN_GATE, OpenGateAnimation);

        // istantly open if state is post-complete
        if (worldObject.playerData.state > 0)
        {
            // The sequence's end pose (negative x scale) is applied directly; making the wall a
            // trigger lets characters pass.
            leftGate.transform.localScale = new Vector3(-0.85f, 1f, 1f);
            rightGate.transform.localScale = new Vector3(-0.85f, 1f, 1f);
            wallCollider.isTrigger = true;
        }
    }

    private void OpenGateAnimation()
    {
        TweenUtils.KillSequence(_openSequence, false);

        // update state
        worldObject.playerData.UpdateState(1, transform.position);
        wallCollider.isTrigger = true;

        _openSequence = DOTween.Sequence().OnComplete(OpenGateAnimationComplete);
        // Both halves flip their x scale over the full 2.5 s while each turns 100 degrees on Y, in
        // opposite directions, during the first 1.25 s and back to 0 during the second, so the
        // flip reads as a swing.
        _openSequence.Insert(0f, leftGate.transform.DOScaleX(-0.85f, 2.5f).SetEase(Ease.InOutSine));
        _openSequence.Insert(0f, rightGate.transform.DOScaleX(-0.85f, 2.5f).SetEase(Ease.InOutSine));
        
        // left gate
        _openSequence.Insert(0f, leftGate.transform.DOLocalRotate(new Vector3(0f, 100f, 0f), 1.25f).SetEase(Ease.InSine));
        _openSequence.Insert(1.25f, leftGate.transform.DOLocalRotate(new Vector3(0f, 0f, 0f), 1.25f).SetEase(Ease.OutSine));
        
        // right gate
        _openSequence.Insert(0f, rightGate.transform.DOLocalRotate(new Vector3(0f, -100f, 0f), 1.25f).SetEase(Ease.InSine));
        _openSequence.Insert(1.25f, rightGate.transform.DOLocalRotate(new Vector3(0f, 0f, 0f), 1.25f).SetEase(Ease.OutSine));

        _openSequence.Play();

        Game.Session.Audio.Play(AudioCategory.SOUND, sfxOpenGate);
    }

    private void OpenGateAnimationComplete()
    {
        executingAction = false;
    }
    
    protected override void Destructor ()
    {
        TweenUtils.KillSequence(_openSequence, false);
    }
}
