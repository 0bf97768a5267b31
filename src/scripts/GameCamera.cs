/*
 * Camera rig that tracks a focus point and places itself at that point minus offsetVector, plus a
 * random shake. LateUpdate moves the focus from _fromPoint toward the current target by
 * _targetBlend. Each SetCameraTarget call restarts that blend, and a tween raises it from 0 to 1.
 * The target is a transform, else a fixed point, else the player avatar. ShakeCamera tweens the
 * shake strength. Refresh applies the saved window settings, and GetScreenResolutionOptions lists
 * Screen.resolutions in the same order that Refresh indexes.
 */
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class GameCamera : MonoBehaviour
{
    public Camera camera;
    /// <summary>
    /// Example: with the default (0, 6, 6) and a focus at (2, 3, 0), the camera sits at (2, -3,
    /// -6).
    /// </summary>
    public Vector3 offsetVector = new Vector3(0f, 6f, 6f); // From the camera to the point it looks at

    #region Properties

    /// <summary>
    /// True only when neither a transform nor a point target is set, so GetTargetPoint falls back
    /// to the player avatar.
    /// </summary>
    public bool isPlayerTarget { get { return _target == null && !_pointTarget; } }
    public bool isAnimating { get { return (_targetTweener != null && _targetTweener.IsPlaying()) || (_shakeTweener != null && _shakeTweener.IsPlaying()); } }

    #endregion

    #region Fields

    Transform _target;
    bool _pointTarget;
    Vector3 _targetPoint;

    Vector3 _focusPoint;
    Vector3 _fromPoint;
    /// <summary>
    /// At 1 the focus sits fully on the target. BlendToTarget resets it to 0, and then it is
    /// tweened back up or set to 1 at once.
    /// </summary>
    float _targetBlend = 1f;
    float _shakeStrength;

    Tweener _targetTweener;
    Tweener _shakeTweener;

    #endregion

    #region Unity callbacks

    void Awake()
    {
        if (camera == null)
            camera = GetComponent<Camera>();

        // Starts the focus at the spot the camera already frames, so a blend started before the
        // first LateUpdate begins there.
        _focusPoint = transform.position + offsetVector;
    }

    void Start()
    {
        // Display settings are applied only once persistence holds save data.
        if (Game.Persistence.saveData != null)
            Refresh();
    }

    void LateUpdate()
    {
        // Example: from (0, 0, 0) toward a target at (4, 0, 0) with a blend of 0.25, the focus is
        // (1, 0, 0). The target is read again each frame, so a target that moves is followed
        // during the blend.
        _focusPoint = Vector3.Lerp(_fromPoint, GetTargetPoint(), _targetBlend);

        // A new random x and y offset is chosen each frame, up to _shakeStrength in each axis; a
        // strength of 0 gives no offset.
        Vector3 shake = new Vector3(Random.Range(-1f, 1f), Random.Range(-1f, 1f), 0f) * _shakeStrength;

        transform.position = _focusPoint - offsetVector + shake;
    }

    void OnDestroy()
    {
        // Stops the tweens so they no longer write this component's fields after it is destroyed.
        TweenUtils.KillTweener(_targetTweener);
        TweenUtils.KillTweener(_shakeTweener);
    }

    #endregion

    #region Methods

    // null targets the player again
    public void SetCameraTarget(Transform target, float duration, Ease ease)
    {
        _target = target;
        _pointTarget = false;

        BlendToTarget(duration, ease);
    }

    public void SetCameraTarget(Vector2 position, float duration, Ease ease)
    {
        _target = null;
        _pointTarget = true;
        _targetPoint = position;

        BlendToTarget(duration, ease);
    }

    void BlendToTarget(float duration, Ease ease)
    {
        // Kills the running blend first, so two tweens never write _targetBlend at once.
        TweenUtils.KillTweener(_targetTweener);

        // The blend starts from the current focus, even in the middle of another blend, so
        // retargeting does not jump.
        _fromPoint = _focusPoint;
        _targetBlend = 0f;

        // A duration of zero or less snaps straight to the target.
        if (duration > 0f)
            _targetTweener = DOTween.To(() => _targetBlend, x => _targetBlend = x, 1f, duration).SetEase(ease);
        else
            _targetBlend = 1f;
    }

    Vector3 GetTargetPoint()
    {
        if (_target != null)
            return _target.position;

        if (_pointTarget)
            return _targetPoint;

        if (Game.Session.playerAvatar != null)
            return Game.Session.playerAvatar.transform.position;

        // With no target and no avatar, the current focus itself serves as the target.
        return _focusPoint;
    }

    public void ShakeCamera(float duration, float strength, bool fadeOut = false)
    {
        TweenUtils.KillTweener(_shakeTweener);

        // Strength goes to full at once. With fadeOut it tweens linearly to 0 over the duration;
        // otherwise it holds at full until OnShakeComplete sets it to 0.
        _shakeStrength = strength;
        _shakeTweener = DOTween.To(() => _shakeStrength, x => _shakeStrength = x, fadeOut ? 0f : strength, duration).SetEase(Ease.Linear).OnComplete(OnShakeComplete);
    }

    void OnShakeComplete()
    {
        // Setting 0 here also ends a shake without fadeOut, whose tween finishes at full strength.
        _shakeStrength = 0f;
    }

    // Applies the saved resolution and window mode
    public void Refresh()
    {
        Resolution[] resolutions = Screen.resolutions;

        if (resolutions.Length == 0)
            return;

        // windowMode 0 means windowed at the saved resolution index; any other value means full
        // screen at the last listed resolution.
        if (Game.Persistence.saveData.windowMode == 0)
        {
            // Clamping keeps an index past the end of the current list usable: index 9 with 5
            // resolutions uses index 4.
            Resolution resolution = resolutions[Mathf.Clamp(Game.Persistence.saveData.resolutionIndex, 0, resolutions.Length - 1)];
            Screen.SetResolution(resolution.width, resolution.height, false);
        }
        else
        {
            Resolution resolution = resolutions[resolutions.Length - 1];
            Screen.SetResolution(resolution.width, resolution.height, true);
        }
    }

    public List<string> GetScreenResolutionOptions()
    {
        List<string> options = new List<string>();
        Resolution[] resolutions = Screen.resolutions;

        for (int i = 0; i < resolutions.Length; i++)
            options.Add(resolutions[i].width + " x " + resolutions[i].height);

        return options;
    }

    #endregion
}
