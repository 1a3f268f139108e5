/*
 * Converts a family member's usage limits between the domain model and the settings DTO, in both
 * directions. ToDto sends per-day game and screen-time quotas as whole minutes and turns the
 * forceShutdown flag into an Enforcement string. FromDto rebuilds the model: it derives warnings
 * from that string, sets a fixed break timer, and defaults missing toggles to enabled. In both
 * directions a missing quota or time range becomes a zero limit with a 00:00–23:59 window, so a
 * round trip fills gaps with defaults rather than nulls. The methods keep no state and can be
 * called in any order.
 */
using AlriTra.Core.Contracts.Mappers;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Models.Usage;
using AlriTra.Core.Services.DTO.V2.Settings;
using System;
using System.Linq;

namespace AlriTra.Core.Services.Mappers
{
    public class UsageLimitsDtoMapper : IUsageLimitsDtoMapper
    {
        /// <summary>
        /// A null model throws, but userId is copied through without any check.
        /// </summary>
        public UsageLimitsDTO ToDto(FamilyMemberUsageLimits model, string userId, bool forceShutdown)
        {
            if (model == null) throw new ArgumentNullException(nameof(model));

            return new UsageLimitsDTO
            {
                UserId = userId,
                // Limits are always sent as enabled; the enforcement mode follows forceShutdown.
                IsEnabled = true,
                Enforcement = forceShutdown ? "ForceShutdown" : "Warning",
                UsageLimitByDay = ToUsageLimitByDayDto(model.UsageLimitByDay)
            };
        }

        /// <summary>
        /// familyUserId is parsed into both Id and FamilyUserId, so it must be GUID text; otherwise
        /// Guid.Parse throws before any mapping result is returned.
        /// </summary>
        public FamilyMemberUsageLimits FromDto(UsageLimitsDTO dto, string familyUserId)
        {
            if (dto == null) throw new ArgumentNullException(nameof(dto));

            // Toggle fields default to enabled when the DTO leaves them unset.
            return new FamilyMemberUsageLimits
            {
                Id = Guid.Parse(familyUserId),
                UsageLimitByDay = FromUsageLimitByDayDto(dto.UsageLimitByDay),
                Warnings = MapWarnings(dto),
                BreakTimer = new UsageBreakTimer(false, 1, 5, 15),
                AllowedHoursEnabled = dto.AllowedHours?.IsEnabled ?? true,
                DailyLimitEnabled = dto.DailyLimitIsEnabled ?? true,
                FamilyUserId = Guid.Parse(familyUserId)
            };
        }

        /// <summary>
        /// The cast to int truncates fractional minutes, so a 90.7-minute TimeSpan is sent as 90. A
        /// null Game or Screentime is sent as 0 minutes with a 00:00–23:59 range, and null or empty
        /// input gives an empty array rather than null.
        /// </summary>
        public UsageLimitByDayDTO[] ToUsageLimitByDayDto(UsageLimitByDay[] limits)
        {
            if (limits is null || limits.Length == 0)
                return Array.Empty<UsageLimitByDayDTO>();

            return limits.Select(day => new UsageLimitByDayDTO
            {
                Day = day.Day,
                Game = new TimeQuotaDTO
                {
                    TimeLimitMinutes = (int)(day.Game?.TimeLimit.TotalMinutes ?? 0),
                    TimeRange = new TimeRangeDTO
                    {
                        Start = day.Game?.TimeRange?.Start ?? "00:00",
                        End = day.Game?.TimeRange?.End ?? "23:59"
                    },
                },
                ScreenTime = new TimeQuotaDTO
                {
                    TimeLimitMinutes = (int)(day.Screentime?.TimeLimit.TotalMinutes ?? 0),
                    TimeRange = new TimeRangeDTO
                    {
                        Start = day.Screentime?.TimeRange?.Start ?? "00:00",
                        End = day.Screentime?.TimeRange?.End ?? "23:59"
                    }
                }
            }).ToArray();
        }

        /// <summary>
        /// Enforcement is matched case-insensitively: "warning" enables warnings without force
        /// shutdown, "ForceShutdown" turns both on, and null or any other value turns both off.
        /// </summary>
        private static UsageWarnings MapWarnings(UsageLimitsDTO dto)
        {
            var isForceShutdown = string.Equals(dto.Enforcement, "ForceShutdown", StringComparison.OrdinalIgnoreCase);

            return new UsageWarnings(
                isEnabled: string.Equals(dto.Enforcement, "Warning", StringComparison.OrdinalIgnoreCase) || isForceShutdown,
                leadTime: 5,
                forceShutdown: isForceShutdown);
        }

        /// <summary>
        /// The reverse of ToUsageLimitByDayDto, except that the inner quota is checked for null
        /// before its TimeRange, so a null quota becomes a zero-minute, full-day limit.
        /// </summary>
        public UsageLimitByDay[] FromUsageLimitByDayDto(UsageLimitByDayDTO[] dtoLimits)
        {
            if (dtoLimits is null || dtoLimits.Length == 0)
                return Array.Empty<UsageLimitByDay>();

            return dtoLimits.Select(v2Day => new UsageLimitByDay
            {
                Day = v2Day.Day,
                Game = v2Day.Game is null
                    ? new GameLimit { TimeLimit = TimeSpan.Zero, TimeRange = new TimeRange { Start = "00:00", End = "23:59" } }
                    : new GameLimit
                {
                    TimeLimit = TimeSpan.FromMinutes(v2Day.Game.TimeLimitMinutes),
                    TimeRange = new TimeRange { Start = v2Day.Game.TimeRange?.Start ?? "00:00", End = v2Day.Game.TimeRange?.End ?? "23:59" }
                },
                Screentime = v2Day.ScreenTime is null
                    ? new ScreenLimit { TimeLimit = TimeSpan.Zero, TimeRange = new TimeRange { Start = "00:00", End = "23:59" } }
                    : new ScreenLimit
                {
                    TimeLimit = TimeSpan.FromMinutes(v2Day.ScreenTime.TimeLimitMinutes),
                    TimeRange = new TimeRange { Start = v2Day.ScreenTime.TimeRange?.Start ?? "00:00", End = v2Day.ScreenTime.TimeRange?.End ?? "23:59" }
                }
            }).ToArray();
        }
    }
}
