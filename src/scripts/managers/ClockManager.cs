using UnityEngine;

public class ClockManager
{
    /// <summary>
    /// One game minute per 0.25 seconds of session lifetime, which is 4 game minutes per second.
    /// </summary>
    public const float GAME_MINUTE_DELAY = .25f;
    public const string CLOCK_TICK_PREREQ_SCENE = "SSHQLobby"; // Does not start clock minute/hour ticks until the player has visited this location
    private float _gameMinuteTimestamp;

    public event ClockDelegate MinuteTickEvent;
    public delegate void ClockDelegate();
    public event ClockDelegate HourTickEvent;

    public void Update()
    {
        // Returns before the timestamp moves. After travel, the next Update ticks once at most,
        // with no catch-up.
        if (Game.Session.World.traveling) { return; }

        if (Game.Session.Lifetime() - _gameMinuteTimestamp >= GAME_MINUTE_DELAY)
        {
            // Resetting to now instead of adding the delay drops any overshoot, so at most one
            // minute ticks per Update. The reset also runs while frozen, so unfreezing causes no
            // burst.
            _gameMinuteTimestamp = Game.Session.Lifetime();
            if (!IsClockFrozen()) { MinuteTick(); } //only tick the clock if we're allowed to
        }
    }

    public bool IsClockFrozen()
    {
        return (
            Game.Session.World.current.worldInfoDefinition.freezeGameClock ||  // checks if the clock is set to frozen on the segment definition
            Game.Session.World.current.worldDebug.freezeGameClock ||           // checks if an event has locked the time frozen
            !Game.Session.Player.HasVisitedScene(CLOCK_TICK_PREREQ_SCENE)      // player has not hit the point in the world where time starts moving
           );
    }

    private void MinuteTick()
    {
        Game.Session.Player.clockMinutesElapsed += 1;

        if (MinuteTickEvent != null)
        {
            MinuteTickEvent();
        }

        // The hour event fires after the minute event, on every multiple of MINUTES_PER_HOUR.
        if (Game.Session.Player.clockMinutesElapsed % ClockUtils.MINUTES_PER_HOUR == 0)
        {
            if (HourTickEvent != null)
            {
                HourTickEvent();
            }
        }
    }

    /// <summary>
    /// Fires the events without advancing clockMinutesElapsed, and the caller decides whether an
    /// hour passed.
    /// </summary>
    public void DispatchTickEvents(bool hourEvent)
    {
        if (MinuteTickEvent != null)
        {
            MinuteTickEvent();
        }

        if (hourEvent)
        {
            if (HourTickEvent != null)
            {
                HourTickEvent();
            }
        }
    }

    public float TimeSinceLastMinute()
    {
        return Game.Session.Lifetime() - _gameMinuteTimestamp;
    }


    /*
     *  Time Translation
     */

    public int TotalMinutesElapsed(int offset = 0)
    {
        return Game.Session.Player.clockMinutesElapsed + offset;
    }

    public int Minute(int offset = 0)
    {
        return ClockUtils.Minute(TotalMinutesElapsed(offset));
    }

    public int MilitaryHour(int offset = 0)
    {
        return ClockUtils.MilitaryHour(TotalMinutesElapsed(offset));
    }

    public int Hour(int offset = 0)
    {
        return ClockUtils.Hour(TotalMinutesElapsed(offset));
    }

    public string Meridiem(int offset = 0)
    {
        return ClockUtils.Meridiem(TotalMinutesElapsed(offset));
    }

    public int CalendarDay(int offset = 0, bool normalize = true)
    {
        return ClockUtils.CalendarDay(TotalMinutesElapsed(offset), normalize);
    }

    public int DayMinutesElapsed(int offset = 0)
    {
        return ClockUtils.DayMinutesElapsed(TotalMinutesElapsed(offset));
    }

    public float DayPercentElapsed(int offset = 0)
    {
        return ClockUtils.DayPercentElapsed(TotalMinutesElapsed(offset));
    }

    public bool IsWithinDayMinuteTimeframe(int fromMins, int toMins, int offset = 0)
    {
        int inMins = DayMinutesElapsed(offset);

        // Both bounds are inclusive. For from 1380 and to 420, minute 30 matches and 600 does not.
        if (fromMins < toMins && inMins >= fromMins && inMins <= toMins) // Timeframe doesn't skip over midnight (7pm-11pm)
        {
            return true;
        }
        else if (fromMins > toMins) //Timeframe does skip over midnight (11pm-7am)
        {
            if (inMins >= fromMins || inMins <= toMins)
            {
                return true;
            }
        }
        // Covers fromMins == toMins, which matches only that exact minute.
        if (inMins == fromMins)
        {
            return true;
        }

        return false;
    }

    public int GetSkipMins(int targetMins)
    {
        int newTime = Game.Session.Clock.DayMinutesElapsed();
        int totalMinutesSkipped = 0;

        // Sets us to the next day
        if (targetMins < newTime)
        {
            totalMinutesSkipped += ClockUtils.MINUTES_PER_DAY - newTime;
            newTime = 0;
        }

        totalMinutesSkipped += targetMins - newTime;

        return totalMinutesSkipped;
    }
}
