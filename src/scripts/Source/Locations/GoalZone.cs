/*
 * Tracks which qualifying balls are inside a trigger zone, runs the enter or exit action list
 * through the session logic on each qualifying crossing, and raises the matching event with the
 * ball. Sounds play only when the zone changes between empty and occupied, and only after a short
 * settling delay that Update ends.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Audio;

public class GoalZone : MonoBehaviour
{
    public delegate void GoalZoneDelegate(GoalZone goalZone, GoalZoneBall goalZoneBall);
    public event GoalZoneDelegate GoalZoneEnterEvent;
    public event GoalZoneDelegate GoalZoneExitEvent;

    /// <summary>
    /// When empty, any object carrying GoalZoneBall qualifies; otherwise only the listed balls do.
    /// </summary>
    public List<GoalZoneBall> targetBalls = new List<GoalZoneBall>();
    public List<GameConditionsActions> enterList = new List<GameConditionsActions>();
    public List<GameConditionsActions> exitList = new List<GameConditionsActions>();

    public AudioClipVolPit sfxEnter;
    public AudioClipVolPit sfxExit;
    /// <summary>
    /// Session lifetime taken at Start; sounds stay off until 0.2 seconds have passed since it,
    /// though lists and events still run.
    /// </summary>
    private float _soundTimeStamp;
    private bool _soundEnabled;

    /// <summary>
    /// Holds each qualifying ball at most once, so its count is the number of distinct balls
    /// inside.
    /// </summary>
    private List<GoalZoneBall> _inBalls = new List<GoalZoneBall>();
    public List<GoalZoneBall> inBalls
    {
        get { return _inBalls; }
    }

    void Awake()
    {
        gameObject.layer = World.CONTROL_PHYS_LAYER;
    }

    void Start()
    {
        _soundTimeStamp = Game.Session.Lifetime(false);
    }

    void Update()
    {
        if (!_soundEnabled && Game.Session.Lifetime(false) - _soundTimeStamp >= 0.2f)
        {
            _soundEnabled = true;
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        GoalZoneBall goalZoneBall = other.GetComponent<GoalZoneBall>();
        if (goalZoneBall == null || (targetBalls.Count > 0 && !targetBalls.Contains(goalZoneBall)))
        {
            return;
        }

        if (!_inBalls.Contains(goalZoneBall))
        {
            _inBalls.Add(goalZoneBall);
        }
        // The enter list runs on every qualifying enter, even for a ball that is already counted.
        Game.Session.Logic.ExecuteConditionsActionsList(enterList);

        // A count of 1 means the zone just went from empty to occupied, so a second ball entering
        // stays silent.
        if (_soundEnabled && _inBalls.Count == 1)
        {
            Game.Session.Audio.Play(AudioCategory.SOUND, sfxEnter);
        }

        if (GoalZoneEnterEvent != null)
        {
            GoalZoneEnterEvent(this, goalZoneBall);
        }
    }

    void OnTriggerExit2D(Collider2D other)
    {
        GoalZoneBall goalZoneBall = other.GetComponent<GoalZoneBall>();
        if (goalZoneBall == null || (targetBalls.Count > 0 && !targetBalls.Contains(goalZoneBall)))
        {
            return;
        }

        if (_inBalls.Contains(goalZoneBall))
        {
            _inBalls.Remove(goalZoneBall);
        }
        Game.Session.Logic.ExecuteConditionsActionsList(exitList);

        // The exit sound plays only when the last ball leaves.
        if (_soundEnabled && _inBalls.Count == 0)
        {
            Game.Session.Audio.Play(AudioCategory.SOUND, sfxExit);
        }

        if (GoalZoneExitEvent != null)
        {
            GoalZoneExitEvent(this, goalZoneBall);
        }
    }
}
