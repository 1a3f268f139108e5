/*
 * Describes a timed usage span with a start, an end and a separately stored duration; game
 * sessions also carry an app name.
 */
using System;

namespace AlriTra.Core.Models.AppUsage;

public abstract class UsageSession
{
    public DateTime StartTime { get; set; }
    public DateTime EndTime { get; set; }
    public TimeSpan Duration { get; set; }
}

public class GameUsageSession : UsageSession
{
    public string? AppName { get; set; }
}

public class ScreenTimeSession : UsageSession
{
}
