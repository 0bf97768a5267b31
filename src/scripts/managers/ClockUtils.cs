/// <summary>
/// Splits a running minute count into clock parts, leaving the modulo for minutes and day minutes
/// to MathUtils.NormalizeInt. Hours come from the day's minutes divided by 60, so 90 day minutes
/// give military hour 1, Hour 1 and AM, with hour 0 shown as 12. CalendarDay removes the day's
/// minutes before dividing by 1440 and adds 1.
/// </summary>
public static class ClockUtils
{
	public const int MINUTES_PER_HOUR = 60;
	public const int MINUTES_PER_DAY = 1440;

	public static int Minute(int totalMinutes)
	{
		return MathUtils.NormalizeInt(totalMinutes, MINUTES_PER_HOUR);
	}

	public static int MilitaryHour(int totalMinutes)
	{
		return DayMinutesElapsed(totalMinutes) / MINUTES_PER_HOUR;
	}

	// 1..12
	public static int Hour(int totalMinutes)
	{
		int hour = MilitaryHour(totalMinutes) % 12;
		return (hour == 0) ? 12 : hour;
	}

	public static string Meridiem(int totalMinutes)
	{
		return (MilitaryHour(totalMinutes) < 12) ? "AM" : "PM";
	}

	// the first day is day 1; normalize keeps times before the first day on day 1
	public static int CalendarDay(int totalMinutes, bool normalize)
	{
		int day = (totalMinutes - DayMinutesElapsed(totalMinutes)) / MINUTES_PER_DAY + 1;
		return (normalize && day < 1) ? 1 : day;
	}

	public static int DayMinutesElapsed(int totalMinutes)
	{
		return MathUtils.NormalizeInt(totalMinutes, MINUTES_PER_DAY);
	}

	public static float DayPercentElapsed(int totalMinutes)
	{
		return (float)DayMinutesElapsed(totalMinutes) / MINUTES_PER_DAY;
	}
}
