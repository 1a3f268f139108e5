/*
 * Immutable picker entry whose id, display text and region must all be set at construction.
 */
namespace AlriTra.Core.Helpers.Time;

public sealed class TimeZonePresetOption
{
    public required string Id { get; init; }

    public required string DisplayName { get; init; }

    public required string Region { get; init; }
}
