using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models.Usage.OwningDay;
using AlriTra.Core.Services;
using AlriTra.Core.Services.DTO.V2.Settings;
using AlriTra.Core.Services.DTO.V2.Usage;
using Xunit;

namespace AlriTra.Tests.Core;

public class OvernightEnforcementTests
{
    /// <summary>
    /// Local time equals UTC here, so allowed-hour ranges are read directly against UtcNow.
    /// </summary>
    private sealed class Clock : ITrustedTimeProvider
    {
        public DateTime UtcNow { get; set; }
        public DateTime LocalNow => UtcNow;
        public DateOnly LocalToday => DateOnly.FromDateTime(UtcNow);
        public event EventHandler<TrustedClockTamperEventArgs> ClockTamperDetected { add { } remove { } }
        public void RecordServerTime(DateTime serverUtc) { }
        public void PersistAnchor() { }
        public void FlushPendingTamperEventIfSubscribed() { }
    }

    /// <summary>
    /// Each call dequeues the next answer. An unplanned call empties the queue and throws, which
    /// fails the test.
    /// </summary>
    private sealed class Server : IUsageLimitStatusService
    {
        public Queue<Func<UsageLimitCheckResultDTO>> Answers { get; } = new();
        public int Calls { get; private set; }

        public Task<UsageLimitCheckResultDTO?> GetFreshAsync(string userId, string familyId, OwningDayLimitType limitType, CancellationToken cancellationToken = default)
        {
            Calls++;
            return Task.FromResult<UsageLimitCheckResultDTO?>(Answers.Dequeue()());
        }
    }

    [Fact]
    public async Task OvernightSpillServesCachedServerDecisionThenFallsBackOffline()
    {
        var dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
        try
        {
            var store = new OfflineOwningDayStore(dir);
            store.Save(new OfflineOwningDayState
            {
                UserId = "u",
                FamilyId = "f",
                UsageLimits = new UsageLimitsDTO
                {
                    IsEnabled = true,
                    AllowedHours = new()
                    {
                        IsEnabled = true,
                        Days =
                        [
                            new() { Day = "Monday", ScreenTime = [new() { Start = "22:00", End = "02:00" }] },
                            new() { Day = "Tuesday", ScreenTime = [new() { Start = "03:00", End = "23:00" }] },
                        ]
                    }
                }
            });
            // 2025-01-07 is a Tuesday. 01:00 falls in Monday's 22:00-02:00 range, so this is an
            // overnight spill.
            var clock = new Clock { UtcNow = new DateTime(2025, 1, 7, 1, 0, 0, DateTimeKind.Utc) };
            var server = new Server();
            var service = new OvernightEnforcementService(store, new OwningDayEvaluator(), server, clock, new OwningDayDecisionEngine());
            Task<OvernightEnforcementResult> Evaluate() => service.EvaluateAsync("u", "f", OwningDayLimitType.ScreenTime);

            server.Answers.Enqueue(() => new UsageLimitCheckResultDTO
            {
                IsWithinLimit = true,
                IsWithinAllowedTimeRange = true,
                RemainingTime = TimeSpan.FromMinutes(20),
                BindingConstraint = UsageLimitBindingConstraintDTO.Daily,
                ChargingDay = "2025-01-06",
                ChargingDayFlipsIn = null
            });
            var fromServer = await Evaluate();
            // 40 seconds on, the cached server answer is served with its runway reduced by the
            // elapsed time: 1200 - 40 = 1160 s.
            clock.UtcNow += TimeSpan.FromSeconds(40);
            var cached = await Evaluate();
            // At 61 seconds the cached decision is no longer used, so the server is asked again.
            clock.UtcNow += TimeSpan.FromSeconds(21);
            // A failing request makes the service fall back to the offline evaluation instead of
            // propagating the exception.
            server.Answers.Enqueue(() => throw new HttpRequestException("offline"));
            var fallback = await Evaluate();

            Assert.Equal((OvernightDecisionSource.Server, TimeSpan.FromMinutes(20), new DateOnly(2025, 1, 6)), (fromServer.Source, fromServer.RemainingRunway, fromServer.ChargingDay));
            Assert.Equal(TimeSpan.FromSeconds(20 * 60 - 40), cached.RemainingRunway);
            // Offline: Monday's range ends at 02:00, 58:59 after now.
            Assert.Equal((OvernightDecisionSource.Offline, OwningDayBindingConstraint.AllowedHours, TimeSpan.FromSeconds(3600 - 61)), (fallback.Source, fallback.BindingConstraint, fallback.RemainingRunway));
            Assert.Equal(2, server.Calls);
            // The earlier server answer carried owning-day fields, and this is recorded in the
            // offline state.
            Assert.True(store.Load("u", "f").BackendSupportsOwningDay);

            // A backend without owning-day fields does not apply; outside the spill the server is not asked.
            service.InvalidateServerDecisions();
            server.Answers.Enqueue(() => new UsageLimitCheckResultDTO { IsWithinLimit = false });
            Assert.False((await Evaluate()).Applies);
            // 02:30 is past Monday's range, so there is no spill and the server is not called;
            // Calls stays at 3.
            clock.UtcNow = new DateTime(2025, 1, 7, 2, 30, 0, DateTimeKind.Utc);
            Assert.False((await Evaluate()).Applies);
            Assert.Equal(3, server.Calls);
        }
        finally
        {
            if (Directory.Exists(dir)) Directory.Delete(dir, true);
        }
    }

    /// <summary>
    /// Shutdown follows the level of the binding constraint: Window uses the allowed-hours level,
    /// and Daily or no binding uses the general level, compared case-insensitively. A row with no
    /// violation never shuts down.
    /// </summary>
    [Theory]
    [InlineData(UsageLimitBindingConstraintDTO.Window, true, false, "Warning", "ForceShutdown", OwningDayBindingConstraint.AllowedHours, true)]
    [InlineData(UsageLimitBindingConstraintDTO.Window, true, false, "ForceShutdown", "Warning", OwningDayBindingConstraint.AllowedHours, false)]
    [InlineData(UsageLimitBindingConstraintDTO.Daily, false, true, "forceshutdown", "Warning", OwningDayBindingConstraint.Daily, true)]
    [InlineData(UsageLimitBindingConstraintDTO.Weekly, false, true, "ForceShutdown", "ForceShutdown", OwningDayBindingConstraint.Weekly, false)]
    [InlineData(UsageLimitBindingConstraintDTO.Daily, true, true, "ForceShutdown", "ForceShutdown", OwningDayBindingConstraint.Daily, false)]
    [InlineData(null, false, true, "ForceShutdown", "Warning", OwningDayBindingConstraint.None, true)]
    public void ServerViolationShutsDownOnlyUnderTheBindingConstraintsOwnLevel(
        UsageLimitBindingConstraintDTO? binding, bool withinLimit, bool withinHours, string general, string allowedHours, OwningDayBindingConstraint expectedBinding, bool shutdown)
    {
        // WeeklyAllowance is missing, so a weekly violation falls back to Warning, not the general level.
        var limits = new UsageLimitsDTO { Enforcement = general, AllowedHours = new() { Enforcement = allowedHours } };
        // A negative remaining time and an unparsable charging day come back as zero and null.
        var server = new UsageLimitCheckResultDTO { IsWithinLimit = withinLimit, IsWithinAllowedTimeRange = withinHours, BindingConstraint = binding, RemainingTime = TimeSpan.FromMinutes(-5), ChargingDay = "not a date" };

        var result = new OwningDayDecisionEngine().FromServer(server, limits);

        // The runway counts as bounded only when some constraint binds.
        Assert.Equal((expectedBinding, expectedBinding != OwningDayBindingConstraint.None), (result.BindingConstraint, result.IsRunwayBounded));
        Assert.Equal((!(withinLimit && withinHours), shutdown, !shutdown), (result.HasViolation, result.ShouldForceShutdown, result.IsAllowed));
        Assert.Equal((TimeSpan.Zero, (DateOnly?)null), (result.RemainingRunway, result.ChargingDay));
    }

    [Fact]
    public void MergeLetsAllowedHoursViolationDominateButOrsShutdownAndPause()
    {
        var engine = new OwningDayDecisionEngine();
        var offline = new OvernightEnforcementResult
        {
            Applies = true, Source = OvernightDecisionSource.Offline, HasViolation = true, ShouldForceShutdown = true, IsAllowed = false,
            BindingConstraint = OwningDayBindingConstraint.Daily, IsRunwayBounded = true, ChargingDay = new DateOnly(2025, 1, 6), CanStartTimeBank = true
        };
        var server = new OvernightEnforcementResult
        {
            Applies = true, Source = OvernightDecisionSource.Server, HasViolation = true, BindingConstraint = OwningDayBindingConstraint.AllowedHours,
            RemainingRunway = TimeSpan.FromMinutes(10), ChargingDay = new DateOnly(2025, 1, 7), TimeBankPaused = true, TimeBankPausedThroughDate = new DateOnly(2025, 1, 10)
        };

        // The server's allowed-hours violation supplies the binding, the charging day and the
        // source. Shutdown is taken from either side, and a paused time bank stops the offline
        // side's permission to start one.
        var merged = engine.Merge(offline, server);

        Assert.Equal((OwningDayBindingConstraint.AllowedHours, new DateOnly(2025, 1, 7), OvernightDecisionSource.Server), (merged.BindingConstraint, merged.ChargingDay, merged.Source));
        Assert.Equal((true, false, TimeSpan.Zero), (merged.ShouldForceShutdown, merged.IsAllowed, merged.RemainingRunway));
        Assert.Equal((false, true, new DateOnly(2025, 1, 10)), (merged.CanStartTimeBank, merged.TimeBankPaused, merged.TimeBankPausedThroughDate));

        // Without an allowed-hours violation the shorter runway picks the charging day.
        var calm = engine.Merge(server with { HasViolation = false }, offline with { HasViolation = false, RemainingRunway = TimeSpan.FromMinutes(5) });
        Assert.Equal(new DateOnly(2025, 1, 6), calm.ChargingDay);
        // A result that does not apply leaves the other result as the same instance.
        Assert.Same(server, engine.Merge(new OvernightEnforcementResult(), server));
    }
}
