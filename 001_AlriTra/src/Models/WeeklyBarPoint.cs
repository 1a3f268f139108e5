using System;

namespace AlriTra.Models;

public record WeeklyBarPoint(
	string DayLabel,
	double ScreenTimeHours,
	double GameTimeHours
)
{
	/// <summary>System/foreground ladder. Always shows hours and minutes.</summary>
	public string ScreenTimeLabel => ScreenTimeHours > 0 ? FormatTotalHoursMinutes(ScreenTimeHours) : string.Empty;

	/// <summary>Game-time ladder. Always shows hours and minutes.</summary>
	public string GameTimeLabel => GameTimeHours > 0 ? FormatTotalHoursMinutes(GameTimeHours) : string.Empty;

	private static string FormatTotalHoursMinutes(double hours)
	{
		// Example: 2.5 hours gives "2:30" and 25.25 hours gives "25:15", because TotalHours is not
		// capped at 24 the way Hours would be.
		var ts = TimeSpan.FromHours(hours);
		var wholeHours = (int)ts.TotalHours;
		var minutesPart = ts.Minutes;
		// Minutes are truncated, not rounded, so 1.999 hours shows "1:59".
		return $"{wholeHours}:{minutesPart:D2}";
	}
}
