/*
 * Every frame, writes the hour, the minute padded to two digits, and the meridiem into one label,
 * and "DAY" with the calendar day into the other.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiClock : MonoBehaviour
{
    public Text timeLabel;
    public Text dayLabel;

    private void Update()
    {
        timeLabel.text = Game.Session.Clock.Hour() + ":" + Game.Session.Clock.Minute().ToString("00") + " " + Game.Session.Clock.Meridiem();
        dayLabel.text = "DAY " + Game.Session.Clock.CalendarDay();
    }
}
