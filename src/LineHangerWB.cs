/*
 * Swings a hanging object when a character walks into it, then lets it sway back and forth with
 * shrinking amplitude until it comes to rest. Swing picks a target tilt from the character's
 * horizontal direction. Each finished tween calls SwingStep, which reduces and reverses the angle
 * and chains the next tween. _isSwinging blocks new swings until the sway has shrunk below half of
 * swingDegrees.
 */
using UnityEngine.Assertions;
using DG.Tweening;

public class LineHangerWB : WorldBehavior
{
    public int swingDegrees;
    public bool playerOnly;

    private bool _mirrored;
    private bool _isSwinging;
    private int _swingAngleX;
    private int _swingAngleZ;
    private Tweener _swingTweener;

    protected override void OnStart ()
    {
        // enforce even fullSwing amount
        if (swingDegrees != 0 && swingDegrees % 2 != 0)
        {
            // Odd values move one step away from zero (5 becomes 6, -3 becomes -4), so SwingStep's
            // decrements of 2 on Z, and of 4 on X (which starts at twice swingDegrees), land
            // exactly on 0.
            swingDegrees += swingDegrees > 0 ? 1 : -1;
        }

        if (worldObject.rootParent != worldObject)
        {
            // A root parent flipped on x reverses how east and west look on screen, so Swing
            // inverts the Z tilt for those directions.
            if (worldObject.rootParent.transform.localScale.x < 0)
            {
                _mirrored = true;
            }
        }
    }

    protected override void OnCharacterEnter(Character character)
    {
        if (playerOnly && character != Game.Session.playerAvatar.character)
        {
            return;
        }

        Swing(character.horizontalDirection);
    }

    /// <summary>
    /// Starts the swinging animation.
    /// </summary>
    /// <param name="direction"> Direction to swing towards </param>
    public void Swing(WorldDirection direction)
    {
        if (_isSwinging || swingDegrees == 0)
        {
            return;
        }

        _isSwinging = true;
        _swingAngleX = 0;
        _swingAngleZ = 0;
        switch (direction)
        {
            case WorldDirection.NORTH:
                // North and south tilt around X at twice the amplitude; east and west tilt around
                // Z.
                _swingAngleX = -swingDegrees * 2;
                break;
            case WorldDirection.EAST:
                if (!_mirrored)
                {
                    _swingAngleZ = swingDegrees;
                }
                else
                {
                    _swingAngleZ = -swingDegrees;
                }
                break;
            case WorldDirection.SOUTH:
                _swingAngleX = swingDegrees * 2;
                break;
            case WorldDirection.WEST:
                if (!_mirrored)
                {
                    _swingAngleZ = -swingDegrees;
                }
                else
                {
                    _swingAngleZ = swingDegrees;
                }
                break;
        }

        TweenUtils.KillTweener(_swingTweener, false);
        _swingTweener = DOTween.To(
            () => transform.localRotation,
            x => transform.localRotation = x,
            new UnityEngine.Vector3(_swingAngleX, 0, _swingAngleZ),
            0.25f
        )
        .SetEase(Ease.OutSine)
        .OnComplete(SwingStep);

        Game.Session.Audio.Play(AudioCategory.SOUND, Game.Session.soundLibrary.sfxLanturnSwing);
    }

    private void SwingStep()
    {
        TweenUtils.KillTweener(_swingTweener, false);
        // Example with swingDegrees 10 to the east: Z goes 10, -8, 6, -4, 2, 0, each leg after the
        // first taking 0.5 s; once both angles are 0 the chain stops.
        if (_swingAngleX != 0 || _swingAngleZ != 0)
        {
            if (_swingAngleX != 0)
            {
                _swingAngleX += _swingAngleX > 0 ? -4 : 4;
                _swingAngleX *= -1;
            }
            if (_swingAngleZ != 0)
            {
                _swingAngleZ += _swingAngleZ > 0 ? -2 : 2;
                _swingAngleZ *= -1;
            }
            _swingTweener = DOTween.To(
                () => transform.localRotation,
                x => transform.localRotation = x,
                new UnityEngine.Vector3(_swingAngleX, 0, _swingAngleZ),
                0.5f
            )
            .SetEase(Ease.InOutSine)
            .OnComplete(SwingStep);

            // Swinging is cleared once |Z| drops under half of swingDegrees, so a new swing can
            // interrupt the tail of the sway; for a pure X swing Z is 0, so this clears on the
            // first step.
            if (_isSwinging && UnityEngine.Mathf.Abs(_swingAngleZ) < swingDegrees * 0.5f)
            {
                _isSwinging = false;
            }
        }
        else
        {
            _isSwinging = false;
        }
    }

    protected override void Destructor ()
    {
        TweenUtils.KillTweener(_swingTweener, false);
    }
}
