/*
 * Holds screen-time and game-time usage, each as a total plus an optional session list, and a
 * record carrying day labels with screen-time and game-time values.
 */
using System;
using System.Collections.Generic;

namespace AlriTra.Core.Models.AppUsage;

public class ScreenTimeUsage
{
    public TimeSpan TotalUsage { get; set; }
    public List<ScreenTimeSession>? Sessions { get; set; }
}

public class GameTimeUsage
{
    public TimeSpan TotalUsage { get; set; }
    public List<GameUsageSession>? Sessions { get; set; }
}

public record SortedUsageData(List<string> Days, List<double> ScreenTime, List<double> GameTime);
