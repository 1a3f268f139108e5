/*
 * Holds one session's start, optional end, duration and tracked flag. Values are set only through
 * Create and the two setters, and the JsonProperty attributes let Newtonsoft.Json fill the private
 * setters when deserializing.
 */
using System;

using Newtonsoft.Json;

namespace AlriTra.Core.Contracts.Session;

public class Session
{
    [JsonProperty]
    public TimeSpan Duration { get; private set; }
    [JsonProperty]
    public DateTime StartTime { get; private set; }
    [JsonProperty]
    public DateTime? EndTime { get; private set; }
    [JsonProperty]
    public bool IsTracked { get; private set; }

    public void SetEndDate(DateTime? end)
    {
        EndTime = end;
    }

    public void SetDuration(TimeSpan duration)
    {
        Duration = duration;
    }

    /// <summary>
    /// The IsGame argument is stored as IsTracked.
    /// </summary>
    public static Session Create(bool IsGame, TimeSpan duration, DateTime start, DateTime? end = null)
    {
        return new Session
        {
            IsTracked = IsGame,
            Duration = duration,
            StartTime = start,
            EndTime = end
        };
    }
}
