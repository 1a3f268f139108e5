/*
 * Carries schedule preset requests, results and per-day definitions. SchedulePresetDayDTO also
 * resolves which time windows apply to a day's game and screen-time rules: explicit window arrays
 * win, and otherwise the single TimeRange on the matching quota is used, with a missing or
 * whole-day range meaning no windows. Weekly create requests hold per-day slots, each with a
 * Source value and either a daily preset id or an inline day definition. Update requests inherit
 * their create counterparts unchanged, so both share one shape.
 */
using System.Linq;
using AlriTra.Core.Services.DTO.V2.Settings;

namespace AlriTra.Core.Services.DTO.V2.SchedulePresets
{
    public class TimeQuotaV2DTO
    {
        public int TimeLimitMinutes { get; set; }

        public TimeRangeV2DTO TimeRange { get; set; } = new TimeRangeV2DTO();
    }

    public class SchedulePresetDayDTO
    {
        public TimeQuotaV2DTO Game { get; set; } = new TimeQuotaV2DTO();

        public TimeQuotaV2DTO ScreenTime { get; set; } = new TimeQuotaV2DTO();

        public TimeRangeV2DTO[]? GameWindows { get; set; }

        public TimeRangeV2DTO[]? ScreenTimeWindows { get; set; }

        public TimeRangeV2DTO[] ResolveScreenTimeWindows()
        {
            return Resolve(ScreenTimeWindows, ScreenTime);
        }

        public TimeRangeV2DTO[] ResolveGameWindows()
        {
            return Resolve(GameWindows, Game);
        }

        /// <summary>
        /// Null entries are removed first, so an array that holds only nulls counts as empty and
        /// falls back to the quota's range. For example, windows [null] with a range of 08:00 to
        /// 20:00 returns that one range, while a range of 00:00 to 23:59 returns an empty array.
        /// Callers pass Game or ScreenTime, which start non-null.
        /// </summary>
        private static TimeRangeV2DTO[] Resolve(TimeRangeV2DTO[]? windows, TimeQuotaV2DTO quota)
        {
            var explicitWindows = (windows ?? System.Array.Empty<TimeRangeV2DTO>())
                .Where(window => window != null)
                .ToArray();
            if (explicitWindows.Length > 0)
            {
                // ToArray builds a new array, so the caller gets a filtered copy whose elements
                // are the same range objects as the input.
                return explicitWindows;
            }

            var legacyRange = quota.TimeRange;
            if (legacyRange == null || IsFullDay(legacyRange))
            {
                return System.Array.Empty<TimeRangeV2DTO>();
            }

            // The single-element array wraps the quota's own TimeRange instance, so edits through
            // the result change the quota too.
            return new[] { legacyRange };
        }

        /// <summary>
        /// A blank start or end counts as a full day. Matching is exact string comparison, so
        /// "0:00" with "24:00", or "00:00" with "23:59:59", is not treated as a full day and is
        /// returned as a real window.
        /// </summary>
        private static bool IsFullDay(TimeRangeV2DTO range)
        {
            return string.IsNullOrWhiteSpace(range.Start) ||
                   string.IsNullOrWhiteSpace(range.End) ||
                   (range.Start == "00:00" && (range.End == "23:59" || range.End == "24:00"));
        }
    }

    public class SchedulePresetControlV2DTO
    {
        public bool? IsEnabled { get; set; }

        public string? Enforcement { get; set; }
    }

    public class WeeklySchedulePresetSlotDTO
    {
        public string Day { get; set; } = string.Empty;

        public WeeklySchedulePresetSlotSource Source { get; set; }

        public string? DailyPresetId { get; set; }

        public SchedulePresetDayDTO? InlineDefinition { get; set; }
    }

    public class SchedulePresetListDTO
    {
        public DailySchedulePresetDTO[] DailyPresets { get; set; } = System.Array.Empty<DailySchedulePresetDTO>();

        public WeeklySchedulePresetDTO[] WeeklyPresets { get; set; } = System.Array.Empty<WeeklySchedulePresetDTO>();
    }

    /// <summary>
    /// Adds no members, so an update body has exactly the create body's shape.
    /// </summary>
    public class UpdateDailySchedulePresetRequestDTO : CreateDailySchedulePresetRequestDTO
    {
    }

    public class CreateWeeklySchedulePresetRequestDTO
    {
        public string Name { get; set; } = string.Empty;

        public string Description { get; set; } = string.Empty;

        public WeeklySchedulePresetSlotDTO[] Slots { get; set; } = System.Array.Empty<WeeklySchedulePresetSlotDTO>();

        public SchedulePresetControlV2DTO DailyLimit { get; set; } = new SchedulePresetControlV2DTO();

        public SchedulePresetControlV2DTO AllowedHours { get; set; } = new SchedulePresetControlV2DTO();

        public WeeklyAllowanceDTO? WeeklyAllowance { get; set; }
    }

    public class UpdateWeeklySchedulePresetRequestDTO : CreateWeeklySchedulePresetRequestDTO
    {
    }

    /// <summary>
    /// ChildUserId is nullable, so whether it is required depends on the Target value and on the
    /// code that handles the request.
    /// </summary>
    public class ApplyWeeklySchedulePresetRequestDTO
    {
        public SchedulePresetApplyTarget Target { get; set; }

        public string? ChildUserId { get; set; }
    }

    public class SchedulePresetApplyResultDTO
    {
        public string PresetId { get; set; } = string.Empty;

        public SchedulePresetKind PresetKind { get; set; }

        public SchedulePresetApplyTarget Target { get; set; }

        public string? Weekday { get; set; }

        public int AffectedChildrenCount { get; set; }
    }
}
