/*
 * Holds the fixed text for the usage charts: two series titles, the vertical axis name, and
 * weekday labels running Monday through Sunday, built from the DayOfWeek names.
 */
using System;
using System.Collections.Generic;

namespace AlriTra.Helpers.LiveChart.Keys;
public record LiveChartLabels
{
    public const string ScreenTimeTitle = "Screen Time";
    public const string GameTimeTitle = "Game Time";
    public const string YAxisName = "Hours";

    public static readonly List<string> XAxisLabels = new()
    {
        DayOfWeek.Monday.ToString(),
        DayOfWeek.Tuesday.ToString(),
        DayOfWeek.Wednesday.ToString(),
        DayOfWeek.Thursday.ToString(),
        DayOfWeek.Friday.ToString(),
        DayOfWeek.Saturday.ToString(),
        DayOfWeek.Sunday.ToString()
    };
}
