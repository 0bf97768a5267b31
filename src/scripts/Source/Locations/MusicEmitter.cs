/*
 * Starts a clip at zero volume and then, each frame, sets its volume from the camera's distance,
 * an optional daily time window driven by the clock's minute ticks, and an active switch.
 * Activate, Deactivate and the active setter only flip that switch; the clip keeps running until
 * the emitter is destroyed and fades it out.
 */
using UnityEngine;
using UnityEngine.Audio;

public class MusicEmitter : MonoBehaviour
{
    public AudioClip musicClip;
    public float maxVolume;
    public float maxDistance;
    public int onTimeMins;
    public int offTimeMins;
    public float pitch = 1;
    public bool ignoreClock;
    public bool inactiveByDefault;
    public bool playAsSound;

    /// <summary>
    /// Added to the camera position before the distance is measured.
    /// </summary>
    private Vector3 _offsetVector = new Vector3(0f, 6f, 6f);

    private AudioLink _audioLink;

    private bool _withinTime;
    private bool _active;
    public bool active
    {
        set { _active = value; }
    }

    public AudioLink audioLink
    {
        get { return _audioLink; }
    }

    void Awake()
    {
        _active = !inactiveByDefault;
    }

    void Start()
    {
        if (!playAsSound)
        {
            _audioLink = Game.Session.Audio.Play(AudioCategory.MUSIC, musicClip, 0f, pitch, false);
        }
        else
        {
            _audioLink = Game.Session.Audio.Play(AudioCategory.SOUND, musicClip, 0f, pitch, false, true, 0f);
        }

        // Without the clock the window is always open; with it, the first CheckTime sets the state
        // at once instead of waiting for a tick.
        _withinTime = false;
        if (!ignoreClock)
        {
            Game.Session.Clock.MinuteTickEvent += OnClockMinuteTick;
            CheckTime();
        }
        else
        {
            _withinTime = true;
        }
    }

    public void Activate(bool restart = false)
    {
        _active = true;
        if (restart && _audioLink != null)
        {
            // Rewinds playback to the start; without restart the clip continues from where it is.
            _audioLink.audioSource.time = 0;
        }
    }

    public void Deactivate()
    {
        _active = false;
    }

    void OnClockMinuteTick()
    {
        CheckTime();
    }

    void CheckTime()
    {
        int dayMins = Game.Session.Clock.DayMinutesElapsed();
        // An on time at or after the off time is a window over midnight
        bool inWindow = onTimeMins >= offTimeMins ? (dayMins < offTimeMins || dayMins >= onTimeMins) : (dayMins >= onTimeMins && dayMins < offTimeMins);
        if (!_withinTime)
        {
            if (inWindow) // Turning on
            {
                _withinTime = true;
            }
        }
        else if (_withinTime)
        {
            if (!inWindow) // Turning off
            {
                _withinTime = false;
            }
        }
    }

    void Update()
    {
        float distance = Vector3.Distance(transform.position, Game.Session.gameCamera.transform.position + _offsetVector);
        if (distance > maxDistance || !_withinTime || !_active)
        {
            _audioLink.VolumeTo(0f, 0f);
        }
        else
        {
            // Linear falloff: maxVolume 0.8, maxDistance 10 and distance 4 give InverseLerp 0.4,
            // so the volume target is 0.8 × 0.6 = 0.48.
            _audioLink.VolumeTo(Mathf.Lerp(0f, maxVolume, 1f - Mathf.InverseLerp(0f, maxDistance, distance)));
        }
    }

    void OnDestroy()
    {
        Game.Session.Clock.MinuteTickEvent -= OnClockMinuteTick;
        if (_audioLink != null)
        {
            _audioLink.FadeOut();
        }
        _audioLink = null;
    }

    void OnDrawGizmos()
    {
        Gizmos.color = Color.grey;
        Gizmos.DrawWireSphere(transform.position, maxDistance);
    }
}
