using AlriTra.Core.Services.DTO.V2.SchedulePresets;
using AlriTra.Helpers;

namespace AlriTra.Models.SchedulePresets;

/// <summary>
/// The Daily Limit Presets page's card view item — a DTO plus the scannable preview the card
/// renders (limits, allowed-hours chips, the weekly plans that use it). Kept off the DTO so the
/// shared contract type doesn't grow view-only members.
/// </summary>
public sealed class DailyPresetCard
{
    public DailyPresetCard(
        DailySchedulePresetDTO dto,
        IReadOnlyCollection<WeeklySchedulePresetDTO> weeklyPresets)
    {
        Dto = dto;
        Name = dto.Name;
        Description = dto.Description ?? string.Empty;

        // A missing definition is replaced by an empty day, so the limit and window reads below
        // still produce card text.
        var definition = dto.Definition ?? new SchedulePresetDayDTO();
        ScreenLimitText = SchedulePresetFormatHelper.FormatLimit(definition.ScreenTime.TimeLimitMinutes);
        GameLimitText = SchedulePresetFormatHelper.FormatLimit(definition.Game.TimeLimitMinutes);

        ScreenWindows = ToWindows(definition.ResolveScreenTimeWindows());
        GameWindows = ToWindows(definition.ResolveGameWindows());

        // A preset the caller hasn't saved yet (new preset) can't be referenced by any weekly
        // plan, so the "used by" line is moot rather than "not used".
        UsedBy = string.IsNullOrEmpty(dto.Id)
            ? []
            : [.. weeklyPresets
                .Where(weekly => (weekly.Slots ?? []).Any(slot =>
                    string.Equals(slot.DailyPresetId, dto.Id, StringComparison.OrdinalIgnoreCase)))
                .Select(weekly => weekly.Name)];
    }

    public DailySchedulePresetDTO Dto { get; }

    public string Name { get; }
    public string Description { get; }
    public bool HasDescription => !string.IsNullOrWhiteSpace(Description);

    public string ScreenLimitText { get; }
    public string GameLimitText { get; }

    public IReadOnlyList<AllowedHourWindow> ScreenWindows { get; }
    public IReadOnlyList<AllowedHourWindow> GameWindows { get; }

    /// <summary>Weekly plans whose slots reference this preset. Empty means nothing uses it yet.</summary>
    public IReadOnlyList<string> UsedBy { get; }
    public bool IsUsed => UsedBy.Count > 0;
    public bool IsNotUsed => UsedBy.Count == 0;

    internal static IReadOnlyList<AllowedHourWindow> ToWindows(TimeRangeV2DTO[] ranges)
        => [.. ranges
            .Where(range => range is not null)
            .Select(range => (Start: AllowedHourWindow.TryParse(range.Start), End: AllowedHourWindow.TryParse(range.End)))
            .Where(parsed => parsed.Start is >= 0 and <= 1439 && parsed.End is >= 0 and <= 1439)
            // A window spanning the whole day restricts nothing, so it gets no chip.
            .Where(parsed => !(parsed.Start == 0 && parsed.End >= 1439))
            .Select(parsed => new AllowedHourWindow(parsed.Start!.Value, parsed.End!.Value))
            .OrderBy(window => window.StartMinutes)];
}
