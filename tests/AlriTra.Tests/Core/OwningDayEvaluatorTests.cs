using AlriTra.Core.Models.Usage.OwningDay;
using AlriTra.Core.Services;
using AlriTra.Core.Services.DTO.V2.Settings;
using Xunit;

namespace AlriTra.Tests.Core;

public class OwningDayEvaluatorTests
{
    /// <summary>
    /// 2025-01-06 is a Monday.
    /// </summary>
    private static readonly DateOnly Monday = new(2025, 1, 6);
    private static readonly DateOnly Tuesday = Monday.AddDays(1);

    // Monday 22:00-02:00 belongs to Monday; 90 min quota + 30 min extension = 120 (Tuesday: 60).
    private static UsageLimitsDTO Limits(string tuesdayStart, string enforcement) => new()
    {
        IsEnabled = true,
        Enforcement = enforcement,
        UsageLimitByDay =
        [
            new() { Day = "Monday", ScreenTime = new() { TimeLimitMinutes = 90 } },
            new() { Day = "Tuesday", ScreenTime = new() { TimeLimitMinutes = 60 } },
        ],
        AllowedHours = new()
        {
            IsEnabled = true,
            Enforcement = enforcement,
            Days =
            [
                new() { Day = "Monday", ScreenTime = [new() { Start = "22:00", End = "02:00" }] },
                new() { Day = "Tuesday", ScreenTime = [new() { Start = tuesdayStart, End = "23:00" }] },
            ]
        }
    };

    /// <summary>
    /// Every time given is a UTC time on Tuesday.
    /// </summary>
    private static DateTime At(string tuesdayTime) => Tuesday.ToDateTime(TimeOnly.Parse(tuesdayTime), DateTimeKind.Utc);

    /// <summary>
    /// Only Monday has baseline usage and a 30-minute extension. Tuesday starts from zero used.
    /// </summary>
    private static OwningDayEvaluationResult Evaluate(string now, UsageLimitsDTO limits, int mondayUsedMinutes, params OwningDayUsageInterval[] local)
        => new OwningDayEvaluator().Evaluate(new OwningDayEvaluationRequest
        {
            NowUtc = At(now),
            UsageLimits = limits,
            BaselineUsageByDay = new Dictionary<DateOnly, TimeSpan> { [Monday] = TimeSpan.FromMinutes(mondayUsedMinutes) },
            DailyExtensionMinutesByDay = new Dictionary<DateOnly, int> { [Monday] = 30 },
            LocalUsageIntervals = local
        });

    [Fact]
    public void OvernightTimeIsChargedToYesterdaysExtendedQuotaBeforeToday()
    {
        var limits = Limits("01:00", "Warning");

        // 100 of 120 used: Monday pays 01:00-01:20, then Tuesday's 60 run out at 02:20.
        var spill = Evaluate("01:00", limits, 100);
        Assert.Equal((true, true, OwningDayBindingConstraint.Daily, true), (spill.IsOvernightSpill, spill.IsAllowed, spill.BindingConstraint, spill.IsRunwayBounded));
        // Runway 80 = Monday's remaining 20 + Tuesday's 60. The charging day flips to Tuesday
        // after those 20 minutes.
        Assert.Equal((TimeSpan.FromMinutes(80), Monday, TimeSpan.FromMinutes(20)), (spill.RemainingRunway, spill.ChargingDay, spill.ChargingDayFlipsIn));
        Assert.False(spill.HasViolation);

        // A 50 minute slice in both ranges: 20 go to Monday, 30 to Tuesday, so 30 remain for Tuesday.
        var played = Evaluate("01:50", limits, 100, new OwningDayUsageInterval { StartUtc = At("01:00"), EndUtc = At("01:50"), SessionStartDay = Tuesday });
        // Monday's allowance is used up, so Tuesday already owns the time and no flip is pending.
        Assert.Equal((TimeSpan.FromMinutes(30), Tuesday, (TimeSpan?)null), (played.RemainingRunway, played.ChargingDay, played.ChargingDayFlipsIn));

        // 02:30 is outside Monday's range, so it is no longer a spill.
        Assert.False(Evaluate("02:30", limits, 100).IsOvernightSpill);
    }

    /// <summary>
    /// With Monday's 120 used up and Tuesday not open until 03:00, the runway is zero: a Daily
    /// violation. With nothing used, only the 30 minutes to Monday's 02:00 end bind, and that is no
    /// violation.
    /// </summary>
    [Theory]
    [InlineData(120, "ForceShutdown", OwningDayBindingConstraint.Daily, 0, true, true)]
    [InlineData(120, "info", OwningDayBindingConstraint.Daily, 0, true, false)]
    [InlineData(0, "ForceShutdown", OwningDayBindingConstraint.AllowedHours, 30, false, false)]
    public void BlockIsAViolationOnlyWhenNoRunwayIsLeft(int mondayUsed, string enforcement, OwningDayBindingConstraint binding, int runwayMinutes, bool violation, bool shutdown)
    {
        // Tuesday opens at 03:00, leaving a gap after Monday's range ends at 02:00.
        var result = Evaluate("01:30", Limits("03:00", enforcement), mondayUsed);

        Assert.Equal((binding, TimeSpan.FromMinutes(runwayMinutes)), (result.BindingConstraint, result.RemainingRunway));
        Assert.Equal((violation, shutdown, !shutdown), (result.HasViolation, result.ShouldForceShutdown, result.IsAllowed));
    }
}
