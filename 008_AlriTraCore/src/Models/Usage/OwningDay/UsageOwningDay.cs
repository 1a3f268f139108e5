/*
 * Enums for owning-day usage limit type, overnight decision source, binding constraint and
 * enforcement level, each with explicit numbers.
 */
using System.Text.Json.Serialization;
using AlriTra.Core.Helpers.Time;
using AlriTra.Core.Services.DTO.V2.Usage;

namespace AlriTra.Core.Models.Usage.OwningDay;

public enum OwningDayLimitType
{
    ScreenTime = 0,
    GameTime = 1
}

public enum OvernightDecisionSource
{
    ExistingBehavior = 0,
    Server = 1,
    Offline = 2,
    Fallback = 3
}

public enum OwningDayBindingConstraint
{
    None = 0,
    Daily = 1,
    Weekly = 2,
    AllowedHours = 3,
    /// <summary>
    /// Aliases None: both are 0, so they compare equal and ToString may print either name.
    /// </summary>
    Unrestricted = None
}

public enum OwningDayEnforcementLevel
{
    Info = 0,
    Warning = 1,
    ForceShutdown = 2
}
