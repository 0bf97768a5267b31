/*
 * Runs the main pump's endless press cycle: over one loopDuration the tube squashes and the press
 * moves down together, then both ease back, with a sound emitted at the bottom of each stroke.
 * Update plays the sequence whenever it is not playing, and Destructor kills it.
 */
using DG.Tweening;
using UnityEngine;

public class AlchemyPumpWB : WorldBehavior {
    public WorldObject tube;
    public WorldObject press;
    public WorldObject pipes;

    public float loopDuration;
    public float releaseDelay;

    public SoundEmitter soundEmitter;

    private Vector3 _pressOrigPos;

    private Sequence _pumpSequence;

    protected override void OnStart() {
        // Captured before the tweens are built, so the return stroke targets the resting position
        // rather than a mid-stroke one.
        _pressOrigPos = press.transform.localPosition;

        _pumpSequence = DOTween.Sequence().SetLoops(-1);
        // From 0.1L to 0.5L the tube scales to 0.46 height and the press drops 0.39. From 0.6L to
        // 1.0L both return, so one loop spans exactly L, with the sound at 0.4L.
        _pumpSequence.Insert(loopDuration * 0.1f, DOTween.To(() => tube.transform.localScale, x => tube.transform.localScale = x, Vector3.one + Vector3.down * 0.54f, loopDuration * 0.4f).SetEase(Ease.InOutCubic));
        _pumpSequence.Insert(loopDuration * 0.6f , DOTween.To(() => tube.transform.localScale, x => tube.transform.localScale = x, Vector3.one, loopDuration * 0.4f).SetEase(Ease.InOutCubic));
        _pumpSequence.Insert(loopDuration * 0.1f, DOTween.To(() => press.transform.localPosition, x => press.transform.localPosition = x, _pressOrigPos + Vector3.down * 0.39f, loopDuration * 0.4f).SetEase(Ease.InOutCubic));
        _pumpSequence.Insert(loopDuration * 0.6f , DOTween.To(() => press.transform.localPosition, x => press.transform.localPosition = x, _pressOrigPos, loopDuration * 0.4f).SetEase(Ease.InOutCubic));
        _pumpSequence.InsertCallback(loopDuration * 0.4f, PlaySoundEmitter);
    }
    
    private void Update() {
        if (!_pumpSequence.IsPlaying()) _pumpSequence.Play();
    }

    private void PlaySoundEmitter() {
        soundEmitter.EmitSound();
    }

    protected override void Destructor() {
        TweenUtils.KillSequence(_pumpSequence, false, true);
    }
}
