/*
 * Animates a release valve linked to an AlchemyPumpWB. Its tube and pipe repeatedly ease back to
 * normal scale and then squash again, while both tilt to one side and then to the other. OnStart
 * builds two endlessly looping DOTween sequences timed from the linked pump's loopDuration: the
 * pump sequence spans one loop and the rotate sequence spans two. Update plays them once the
 * pump's releaseDelay has elapsed since OnStart, and Destructor kills both.
 */
using DG.Tweening;
using UnityEngine;

public class AlchemyPumpReleaseWB : WorldBehavior {
    public AlchemyPumpWB alchemyPump;
    public WorldObject tube;
    public WorldObject pipe;
    public int angle;

    private float _startTimestamp;
    private int _angle;
    
    private Sequence _pumpSequence;
    private Sequence _rotateSequence;

    protected override void OnStart() {
        _startTimestamp = Game.Session.Lifetime(true);
        
        // Only the sign of angle matters: it is clamped to -1, 0 or 1 and multiplies the tilt. So
        // angle 5 swings the same as 1, and angle 0 gives no tilt at all.
        _angle = Mathf.Clamp(angle, -1, 1);
        
        // The tube starts squashed to (1, 0.5, 1) and the pipe stretched to (1, 1.5, 1), the same
        // poses every pump loop returns to.
        tube.transform.localScale = Vector3.one + Vector3.down * 0.5f;
        pipe.transform.localScale = Vector3.one + Vector3.up * 0.5f;

        // With L = alchemyPump.loopDuration, each loop eases both parts to unit scale from 0.25L
        // to 0.5L, then back to the starting poses from 0.55L to 0.8L.
        _pumpSequence = DOTween.Sequence().SetLoops(-1);
        _pumpSequence.Insert(alchemyPump.loopDuration * 0.25f, DOTween.To(() => tube.transform.localScale, x => tube.transform.localScale = x, Vector3.one, alchemyPump.loopDuration * 0.25f).SetEase(Ease.OutCubic));
        _pumpSequence.Insert(alchemyPump.loopDuration * 0.55f, DOTween.To(() => tube.transform.localScale, x => tube.transform.localScale = x, Vector3.one + Vector3.down * 0.5f, alchemyPump.loopDuration * 0.25f).SetEase(Ease.InCubic));
        _pumpSequence.Insert(alchemyPump.loopDuration * 0.25f, DOTween.To(() => pipe.transform.localScale, x => pipe.transform.localScale = x, Vector3.one, alchemyPump.loopDuration * 0.25f).SetEase(Ease.OutCubic));
        _pumpSequence.Insert(alchemyPump.loopDuration * 0.55f, DOTween.To(() => pipe.transform.localScale, x => pipe.transform.localScale = x, Vector3.one  + Vector3.up * 0.5f, alchemyPump.loopDuration * 0.25f).SetEase(Ease.InCubic));
        // Tweens _startTimestamp to the value it already holds, so nothing changes; it only
        // stretches the sequence to end at exactly 1.0L, matching the pump's period.
        _pumpSequence.Insert(alchemyPump.loopDuration * 0.8f, DOTween.To(() => _startTimestamp, x => _startTimestamp = x, _startTimestamp, alchemyPump.loopDuration * 0.2f).SetEase(Ease.Linear));
        
        _rotateSequence = DOTween.Sequence().SetLoops(-1);
        // The Vector3 end value is Euler angles, and Vector3.back puts the tilt on z. With _angle
        // 1 the tube reaches -10 degrees in the first loop and +10 in the second, while the pipe
        // tilts half as far.
        _rotateSequence.Insert(alchemyPump.loopDuration * 0.25f, DOTween.To(() => tube.transform.localRotation, x => tube.transform.localRotation = x, Vector3.zero + Vector3.back * 10.0f * _angle, alchemyPump.loopDuration * 0.25f).SetEase(Ease.OutCubic));
        _rotateSequence.Insert(alchemyPump.loopDuration * 0.55f, DOTween.To(() => tube.transform.localRotation, x => tube.transform.localRotation = x, Vector3.zero, alchemyPump.loopDuration * 0.25f).SetEase(Ease.InCubic));
        _rotateSequence.Insert(alchemyPump.loopDuration * 1.25f, DOTween.To(() => tube.transform.localRotation, x => tube.transform.localRotation = x, Vector3.zero + Vector3.back * 10.0f * -_angle, alchemyPump.loopDuration * 0.25f).SetEase(Ease.OutCubic));
        _rotateSequence.Insert(alchemyPump.loopDuration * 1.55f, DOTween.To(() => tube.transform.localRotation, x => tube.transform.localRotation = x, Vector3.zero, alchemyPump.loopDuration * 0.25f).SetEase(Ease.InCubic));
        _rotateSequence.Insert(alchemyPump.loopDuration * 0.25f, DOTween.To(() => pipe.transform.localRotation, x => pipe.transform.localRotation = x, Vector3.zero + Vector3.back * 5.0f * _angle, alchemyPump.loopDuration * 0.25f).SetEase(Ease.OutCubic));
        _rotateSequence.Insert(alchemyPump.loopDuration * 0.55f, DOTween.To(() => pipe.transform.localRotation, x => pipe.transform.localRotation = x, Vector3.zero, alchemyPump.loopDuration * 0.25f).SetEase(Ease.InCubic));        
        _rotateSequence.Insert(alchemyPump.loopDuration * 1.25f, DOTween.To(() => pipe.transform.localRotation, x => pipe.transform.localRotation = x, Vector3.zero + Vector3.back * 5.0f * -_angle, alchemyPump.loopDuration * 0.25f).SetEase(Ease.OutCubic));
        _rotateSequence.Insert(alchemyPump.loopDuration * 1.55f, DOTween.To(() => pipe.transform.localRotation, x => pipe.transform.localRotation = x, Vector3.zero, alchemyPump.loopDuration * 0.25f).SetEase(Ease.InCubic));        
        // The same padding tween, ending at 2.0L so the two-sided tilt spans two pump loops.
        _rotateSequence.Insert(alchemyPump.loopDuration * 1.8f, DOTween.To(() => _startTimestamp, x => _startTimestamp = x, _startTimestamp, alchemyPump.loopDuration * 0.2f).SetEase(Ease.Linear));
    }

    private void Update() {
        // Nothing is played until releaseDelay has passed on the session clock since OnStart.
        // After that, either sequence is played again whenever it is not playing.
        if (Game.Session.Lifetime(true) - _startTimestamp < alchemyPump.releaseDelay) return;
        
        if (!_pumpSequence.IsPlaying()) _pumpSequence.Play();
        if (!_rotateSequence.IsPlaying()) _rotateSequence.Play();
    }

    protected override void Destructor() {
        TweenUtils.KillSequence(_pumpSequence, false, true);
        TweenUtils.KillSequence(_rotateSequence, false, true);
    }
}
