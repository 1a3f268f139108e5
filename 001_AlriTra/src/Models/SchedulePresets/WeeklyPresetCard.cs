using AlriTra.Core.Services.DTO.V2.SchedulePresets;

namespace AlriTra.Models.SchedulePresets;

/// <summary>
/// The Weekly Plans page's card view item — the seven-day read ("Monday: Weekday, Thursday:
/// Exam week…") plus the weekly-settings badges, preformatted for the card.
/// </summary>
public sealed class WeeklyPresetCard
{
    private static readonly string[] DayOrder = [
        "Monday", "Tuesday", "Wednesday", "Thursday", "Friday", "Saturday", "Sunday"
    ];

    public WeeklyPresetCard(
        WeeklySchedulePresetDTO dto,
        IReadOnlyDictionary<string, DailySchedulePresetDTO> dailyById)
    {
        Dto = dto;
        Name = dto.Name;
        Description = dto.Description ?? string.Empty;

        // The slots are sorted into Monday-first order; an unknown or null day sorts last.
        Days = [.. (dto.Slots ?? [])
            .OrderBy(slot => IndexOfDay(slot.Day))
            .Select(slot => WeeklyDayLane.FromSlot(slot, dailyById))];

        var weekly = dto.WeeklyAllowance;
        // The three badges always appear in this fixed order, matching the domain cards on the
        // child page.
        Controls =
        [
            new("Daily limits", "\uE916", dto.DailyLimit?.IsEnabled, dto.DailyLimit?.Enforcement),
            new("Allowed hours", "\uE121", dto.AllowedHours?.IsEnabled, dto.AllowedHours?.Enforcement),
            new("Weekly allowance", "\uE8FD", WeeklyAllowanceState(weekly), weekly?.Enforcement, FormatWeeklyValue(weekly)),
        ];
    }

    public WeeklySchedulePresetDTO Dto { get; }

    public string Name { get; }
    public string Description { get; }
    public bool HasDescription => !string.IsNullOrWhiteSpace(Description);

    public IReadOnlyList<WeeklyDayLane> Days { get; }

    /// <summary>The plan's settings, one status badge per domain — daily limits, allowed
    /// hours, weekly allowance — alongside the seven-day summary.</summary>
    public IReadOnlyList<PresetControlBadge> Controls { get; }

    // A null return means the settings block wasn't carried at all — the server omits the
    // domain from the payload entirely when disabled — which the badge exposes as a third
    // "not set" state, kept distinct from "carried, and switched off".
    private static bool? WeeklyAllowanceState(AlriTra.Core.Services.DTO.V2.Settings.WeeklyAllowanceDTO? weekly)
        => weekly is null ? null : weekly.IsEnabled != false;

    private static string FormatWeeklyValue(AlriTra.Core.Services.DTO.V2.Settings.WeeklyAllowanceDTO? weekly)
    {
        // An omitted or disabled allowance shows no value, just its state.
        if (weekly is null || weekly.IsEnabled == false)
        {
            return string.Empty;
        }

        // When neither figure is set the value is left empty rather than shown as "— / —".
        if (weekly.ScreenTimeMinutes is null && weekly.GameTimeMinutes is null)
        {
            return string.Empty;
        }

        // A missing screen figure shows "—" so the screen / gaming order still reads correctly,
        // e.g. "— / 45 m".
        var screenText = weekly.ScreenTimeMinutes is int screen
            ? Helpers.SchedulePresetFormatHelper.FormatLimit(screen)
            : "—";

        // When there is no gaming figure only the screen part is shown.
        return weekly.GameTimeMinutes is int game
            ? $"{screenText} / {Helpers.SchedulePresetFormatHelper.FormatLimit(game)}"
            : screenText;
    }

    private static int IndexOfDay(string? day)
    {
        int index = Array.FindIndex(DayOrder, name => string.Equals(name, day, StringComparison.OrdinalIgnoreCase));
        // An unmatched day maps to int.MaxValue, which puts it after Sunday in the sort.
        return index < 0 ? int.MaxValue : index;
    }
}
