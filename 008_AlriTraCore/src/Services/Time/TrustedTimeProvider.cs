/*
 * Works out a current UTC time that resists clock changes by comparing the system wall clock with
 * a projection built from a saved anchor and the tick counter. When the two differ by more than
 * two minutes, it uses the projection. The anchor holds wall time, tick count, server offset, UTC
 * offset, time zone and boot time. It is loaded from a JSON file at construction, rebuilt after a
 * reboot, and rewritten by a timer, by RecordServerTime and on Dispose. Each read adds the
 * recorded server offset and is then raised to at least the heartbeat stored by
 * TrustedTimeHeartbeatStore. Tamper detections go out once through ClockTamperDetected, or wait
 * until FlushPendingTamperEventIfSubscribed finds a subscriber, and all state is guarded by _sync.
 */
using System.Text.Json;
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Services.Enforcement;

namespace AlriTra.Core.Services.Time;

public sealed class TrustedTimeProvider : ITrustedTimeProvider, IDisposable
{
    private const string AnchorFileName = "trusted-clock-anchor.json";
    /// <summary>
    /// Wall clock and projection may differ by up to two minutes before this counts as tampering;
    /// for example, a skew of 150 seconds trips it and exactly 120 does not. HasSystemRebooted
    /// applies the same limit to boot-time differences.
    /// </summary>
    private static readonly TimeSpan TamperThreshold = TimeSpan.FromMinutes(2);
    private static readonly TimeSpan AnchorPersistInterval = TimeSpan.FromMinutes(1);
    /// <summary>
    /// A server time more than 24 hours from the local base is logged and ignored, and any earlier
    /// offset stays in effect.
    /// </summary>
    private static readonly TimeSpan MaxServerOffset = TimeSpan.FromHours(24);

    private readonly ILoggerService _logger;
    private readonly string _stateDirectory;
    private readonly TrustedTimeHeartbeatStore _heartbeatStore;
    private readonly Func<DateTime> _utcNow;
    private readonly Func<long> _tickCount;
    private readonly Func<DateTime?> _bootTimeUtc;
    private readonly object _sync = new();
    private readonly Timer _anchorTimer;

    private TimeAnchor _anchor;
    private TimeSpan? _serverOffset;
    private DateTime _lastPersistUtc = DateTime.MinValue;
    /// <summary>
    /// Used only as the last fallback in ConvertTrustedUtcToLocal, after the anchor's own
    /// UtcOffsetMinutes; the constructor replaces it with the anchor's value when one was saved.
    /// </summary>
    private int _utcOffsetMinutes = (int)TimeZoneInfo.Local.GetUtcOffset(DateTime.UtcNow).TotalMinutes;
    /// <summary>
    /// Latch that stops the event from repeating; only ClearTamperEventIfResolved resets it, once
    /// wall and projection agree again.
    /// </summary>
    private bool _tamperEventRaised;
    private bool _anchorPersistAccessDeniedLogged;
    /// <summary>
    /// Holds the first detection while no handler is attached, which is always the case for
    /// detections raised during construction.
    /// </summary>
    private TrustedClockTamperEventArgs? _pendingTamperEvent;

    public TrustedTimeProvider(ILoggerService? logger = null, string? stateDirectory = null)
        : this(
            logger,
            stateDirectory,
            () => DateTime.UtcNow,
            () => Environment.TickCount64,
            GetSystemBootTimeUtc,
            true)
    {
    }

    /// <summary>
    /// The clock sources can be injected. The anchor must be initialized before the offsets below
    /// are read from it. With enablePeriodicPersist false, _anchorTimer stays null, which Dispose
    /// allows for.
    /// </summary>
    internal TrustedTimeProvider(
        ILoggerService? logger,
        string? stateDirectory,
        Func<DateTime> utcNow,
        Func<long> tickCount,
        Func<DateTime?> bootTimeUtc,
        bool enablePeriodicPersist)
    {
        _logger = logger;
        _stateDirectory = stateDirectory
            ?? Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "AlriTra");
        _heartbeatStore = new TrustedTimeHeartbeatStore(_stateDirectory, false);
        _utcNow = utcNow;
        _tickCount = tickCount;
        // A null boot-time source falls back to the WMI query.
        _bootTimeUtc = bootTimeUtc ?? GetSystemBootTimeUtc;
        _anchor = InitializeAnchor();

        if (_anchor.ServerOffsetSeconds is { } seconds)
        {
            _serverOffset = TimeSpan.FromSeconds(seconds);
        }

        if (_anchor.UtcOffsetMinutes is { } offset)
        {
            _utcOffsetMinutes = offset;
        }

        if (enablePeriodicPersist)
        {
            // The timer calls the non-forced persist every minute, so a write that ran recently
            // through another path makes the tick a no-op.
            _anchorTimer = new Timer(_ => PersistAnchor(), null, AnchorPersistInterval, AnchorPersistInterval);
        }
    }

    public event EventHandler<TrustedClockTamperEventArgs>? ClockTamperDetected;

    public DateTime UtcNow => GetTrustedUtc();

    public DateTime LocalNow => ConvertTrustedUtcToLocal(GetTrustedUtc());

    public DateOnly LocalToday => DateOnly.FromDateTime(LocalNow);

    public void RecordServerTime(DateTime serverUtc)
    {
        lock (_sync)
        {
            // The offset is measured against the base time before any existing offset or heartbeat
            // floor is applied, so offsets replace each other instead of adding up. For example,
            // with a base of 10:00 and a server time of 10:05, later reads add five minutes.
            var trustedBase = GetTrustedBaseUtc_NoLock();
            var diff = serverUtc - trustedBase;

            if (Math.Abs(diff.TotalHours) > MaxServerOffset.TotalHours)
            {
                _logger?.LogInformation("Ignoring implausible server offset. Hours={0:F1}", diff.TotalHours);
                return;
            }

            _serverOffset = diff;
            // Forced so the new offset reaches the file at once, without waiting for the
            // one-minute interval.
            PersistAnchorCore(force: true);
        }
    }

    public void PersistAnchor()
    {
        lock (_sync)
        {
            PersistAnchorCore(force: false);
        }
    }

    /// <summary>
    /// Meant to run after a handler is attached, so a detection made in the constructor is not
    /// lost; the publish step still skips it if the latch is already set.
    /// </summary>
    public void FlushPendingTamperEventIfSubscribed()
    {
        lock (_sync)
        {
            if (_pendingTamperEvent is null || ClockTamperDetected is null)
            {
                return;
            }

            var args = _pendingTamperEvent;
            _pendingTamperEvent = null;
            PublishTamperEvent(args);
        }
    }

    /// <summary>
    /// Stops periodic writes first, then makes a final non-forced write, which is skipped if the
    /// anchor was written within the last minute.
    /// </summary>
    public void Dispose()
    {
        _anchorTimer?.Dispose();
        PersistAnchor();
    }

    private DateTime GetTrustedUtc()
    {
        lock (_sync)
        {
            var wallUtc = _utcNow();
            // The anchor is not advanced here; only PersistAnchorCore moves it forward, so the
            // projection keeps growing from the last saved point.
            var monotonicUtc = _anchor.WallClockUtc + GetMonotonicElapsed();
            var tampered = IsTampered(wallUtc, monotonicUtc);
            var timezoneTampered = IsTimezoneTampered_NoLock();
            DateTime baseUtc;

            // Example: anchor wall time 12:00 and 600,000 ms elapsed give a projection of 12:10. A
            // wall clock reading 11:00 is 70 minutes off, so 12:10 is used and the event raised. A
            // zone change alone keeps the wall time but still raises the event, and only the last
            // branch can reset the latch.
            if (tampered)
            {
                baseUtc = monotonicUtc;
                RaiseTamperEvent(wallUtc, monotonicUtc);
            }
            else if (timezoneTampered)
            {
                baseUtc = wallUtc;
                RaiseTamperEvent(wallUtc, monotonicUtc);
            }
            else
            {
                baseUtc = wallUtc;
                ClearTamperEventIfResolved(wallUtc, monotonicUtc);
            }

            var trusted = ApplyServerOffset(baseUtc);
            trusted = ApplyHeartbeatFloor(trusted, wallUtc, monotonicUtc);

            return trusted;
        }
    }

    private DateTime GetTrustedBaseUtc_NoLock()
    {
        var wallUtc = _utcNow();
        var monotonicUtc = _anchor.WallClockUtc + GetMonotonicElapsed();
        return IsTampered(wallUtc, monotonicUtc) ? monotonicUtc : wallUtc;
    }

    /// <summary>
    /// Stops the trusted time from falling below the stored heartbeat. The second check raises the
    /// event when the anchor file is gone and the wall clock is behind the heartbeat, even if the
    /// server offset had already lifted the result above the floor.
    /// </summary>
    private DateTime ApplyHeartbeatFloor(DateTime trusted, DateTime wallUtc, DateTime monotonicUtc)
    {
        var heartbeat = _heartbeatStore.ReadHeartbeatUtc();
        if (heartbeat is null)
        {
            return trusted;
        }

        if (trusted < heartbeat.Value)
        {
            trusted = heartbeat.Value;
            RaiseTamperEvent(wallUtc, heartbeat.Value);
        }

        if (!File.Exists(AnchorFilePath) && wallUtc < heartbeat.Value)
        {
            RaiseTamperEvent(wallUtc, heartbeat.Value);
        }

        return trusted;
    }

    /// <summary>
    /// An anchor without a zone ID never counts as a zone change; IDs are compared without regard
    /// to case.
    /// </summary>
    private bool IsTimezoneTampered_NoLock()
    {
        var anchoredTimeZoneId = _anchor.TimeZoneId;
        if (string.IsNullOrEmpty(anchoredTimeZoneId))
        {
            return false;
        }

        return !string.Equals(TimeZoneInfo.Local.Id, anchoredTimeZoneId, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// When the system zone differs from the anchored one, times are converted in the anchored
    /// zone, so changing the zone does not shift LocalNow or LocalToday.
    /// </summary>
    private DateTime ConvertTrustedUtcToLocal(DateTime trustedUtc)
    {
        lock (_sync)
        {
            var anchoredTimeZoneId = _anchor.TimeZoneId ?? TimeZoneInfo.Local.Id;
            if (string.Equals(anchoredTimeZoneId, TimeZoneInfo.Local.Id, StringComparison.OrdinalIgnoreCase))
            {
                return trustedUtc.ToLocalTime();
            }

            try
            {
                var zone = TimeZoneInfo.FindSystemTimeZoneById(anchoredTimeZoneId);
                return TimeZoneInfo.ConvertTimeFromUtc(trustedUtc, zone);
            }
            catch
            {
                // If the anchored zone cannot be found, a fixed offset is used with no
                // daylight-saving rules; for example, an offset of 120 turns 10:00 UTC into 12:00.
                var offset = _anchor.UtcOffsetMinutes ?? _utcOffsetMinutes;
                return trustedUtc.Add(TimeSpan.FromMinutes(offset));
            }
        }
    }

    private static bool IsTampered(DateTime wallUtc, DateTime monotonicUtc)
    {
        var skew = wallUtc - monotonicUtc;
        return Math.Abs(skew.TotalMinutes) > TamperThreshold.TotalMinutes;
    }

    private DateTime ApplyServerOffset(DateTime baseUtc)
    {
        if (_serverOffset is null)
        {
            return baseUtc;
        }

        return baseUtc + _serverOffset.Value;
    }

    /// <summary>
    /// Does nothing while the latch is set or a detection is already pending, so only the first
    /// detection's values are reported.
    /// </summary>
    private void RaiseTamperEvent(DateTime wallUtc, DateTime expectedUtc)
    {
        if (_tamperEventRaised || _pendingTamperEvent is not null)
        {
            return;
        }

        var argsValue = new TrustedClockTamperEventArgs
        {
            WallClockUtc = wallUtc,
            ExpectedUtc = expectedUtc,
            Skew = wallUtc - expectedUtc
        };

        if (ClockTamperDetected is null)
        {
            _pendingTamperEvent = argsValue;
            return;
        }

        PublishTamperEvent(argsValue);
    }

    /// <summary>
    /// Handlers run inside the caller's lock on _sync.
    /// </summary>
    private void PublishTamperEvent(TrustedClockTamperEventArgs args)
    {
        if (_tamperEventRaised)
        {
            return;
        }

        _tamperEventRaised = true;
        _logger?.LogInformation(
            "Trusted clock tamper detected. Wall={0:o} Expected={1:o} SkewMinutes={2:F1}",
            args.WallClockUtc,
            args.ExpectedUtc,
            args.Skew.TotalMinutes);
        ClockTamperDetected?.Invoke(this, args);
    }

    /// <summary>
    /// Resets only the latch; a pending detection is left for the flush.
    /// </summary>
    private void ClearTamperEventIfResolved(DateTime wallUtc, DateTime monotonicUtc)
    {
        if (!_tamperEventRaised)
        {
            return;
        }

        if (!IsTampered(wallUtc, monotonicUtc))
        {
            _tamperEventRaised = false;
        }
    }

    private TimeSpan GetMonotonicElapsed()
    {
        var current = _tickCount();
        var elapsedMs = current - _anchor.TickCount64;
        // A counter that went backwards, such as after a reboot before the anchor is rebuilt,
        // counts as zero elapsed time.
        if (elapsedMs < 0)
        {
            elapsedMs = 0;
        }

        return TimeSpan.FromMilliseconds(elapsedMs);
    }

    /// <summary>
    /// Rebases the anchor on the current tick. When tampering is seen, the projected time is saved
    /// instead of the wall time, so a moved clock is not written into the anchor. The in-memory
    /// anchor changes even if the write fails, but _lastPersistUtc moves only on success, so a
    /// failed write is retried on the next call. Because it starts at MinValue, the first
    /// non-forced call writes.
    /// </summary>
    private void PersistAnchorCore(bool force)
    {
        var wallUtc = _utcNow();
        if (!force && wallUtc - _lastPersistUtc < AnchorPersistInterval)
        {
            return;
        }

        var expectedMonotonic = _anchor.WallClockUtc + GetMonotonicElapsed();
        var tampered = IsTampered(wallUtc, expectedMonotonic);
        var currentTick = _tickCount();

        _anchor = new TimeAnchor
        {
            WallClockUtc = tampered ? expectedMonotonic : wallUtc,
            TickCount64 = currentTick,
            ServerOffsetSeconds = _serverOffset?.TotalSeconds,
            UtcOffsetMinutes = (int)TimeZoneInfo.Local.GetUtcOffset(wallUtc).TotalMinutes,
            TimeZoneId = TimeZoneInfo.Local.Id,
            BootTimeUtc = _bootTimeUtc() ?? _anchor.BootTimeUtc ?? EstimateBootTimeUtc(wallUtc, currentTick)
        };

        try
        {
            Directory.CreateDirectory(_stateDirectory);
            File.WriteAllText(AnchorFilePath, JsonSerializer.Serialize(_anchor));
            _lastPersistUtc = wallUtc;
            _anchorPersistAccessDeniedLogged = false;
        }
        catch (UnauthorizedAccessException ex)
        {
            LogAnchorPersistAccessDeniedOnce(ex);
        }
        catch (IOException ex) when (ex.Message.Contains("denied", StringComparison.OrdinalIgnoreCase))
        {
            LogAnchorPersistAccessDeniedOnce(ex);
        }
        catch (Exception exception)
        {
            _logger?.LogException(exception);
        }
    }

    /// <summary>
    /// Logs the first denial only; a later successful write resets the flag, so a new failure is
    /// logged again.
    /// </summary>
    private void LogAnchorPersistAccessDeniedOnce(Exception ex)
    {
        if (_anchorPersistAccessDeniedLogged)
        {
            return;
        }

        _anchorPersistAccessDeniedLogged = true;
        _logger?.LogInformation(
            "Unable to persist trusted clock anchor at {0}. "
            + "Child protection may be impaired until ProgramData ACLs are repaired. {1}",
            AnchorFilePath,
            ex.Message);
    }

    /// <summary>
    /// With no readable file, a fresh anchor is made. After a reboot, saved tick counts cannot be
    /// compared with current ones, so the anchor is rebuilt. If the saved wall time is ahead of the
    /// current clock, the saved time is kept on the new tick and a detection is queued. Otherwise a
    /// fresh anchor keeps the saved server and UTC offsets but takes the current zone ID.
    /// </summary>
    private TimeAnchor InitializeAnchor()
    {
        var loaded = LoadAnchor();
        if (loaded is null)
        {
            return CreateAnchorFromWallClock();
        }

        var currentTick = _tickCount();
        var loadedBootTime = _bootTimeUtc();

        if (HasSystemRebooted(loaded, currentTick, loadedBootTime))
        {
            var wallUtc = _utcNow();

            if (loaded.WallClockUtc > wallUtc)
            {
                RaiseTamperEvent(wallUtc, loaded.WallClockUtc);
                return new TimeAnchor
                {
                    WallClockUtc = loaded.WallClockUtc,
                    TickCount64 = currentTick,
                    ServerOffsetSeconds = loaded.ServerOffsetSeconds,
                    UtcOffsetMinutes = loaded.UtcOffsetMinutes,
                    TimeZoneId = loaded.TimeZoneId,
                    BootTimeUtc = loadedBootTime ?? EstimateBootTimeUtc(wallUtc, currentTick)
                };
            }

            return CreateAnchorFromWallClock(loaded.ServerOffsetSeconds, loaded.UtcOffsetMinutes);
        }

        return loaded;
    }

    /// <summary>
    /// Boot times are compared when both are known. Otherwise a tick count lower than the saved one
    /// means a reboot; for example, a saved 5,000,000 against a current 120,000.
    /// </summary>
    private static bool HasSystemRebooted(TimeAnchor loaded, long currentTick, DateTime? currentBootTimeUtc)
    {
        if (loaded.BootTimeUtc is { } loadedBoot && currentBootTimeUtc is { } currentBoot)
        {
            return Math.Abs((currentBoot - loadedBoot).TotalMinutes) > TamperThreshold.TotalMinutes;
        }

        return currentTick < loaded.TickCount64;
    }

    private TimeAnchor CreateAnchorFromWallClock(
        double? serverOffsetSeconds = null,
        int? utcOffsetMinutes = null)
    {
        var wallUtc = _utcNow();
        var tickCount = _tickCount();
        return new TimeAnchor
        {
            WallClockUtc = wallUtc,
            TickCount64 = tickCount,
            ServerOffsetSeconds = serverOffsetSeconds,
            UtcOffsetMinutes = utcOffsetMinutes ?? (int)TimeZoneInfo.Local.GetUtcOffset(wallUtc).TotalMinutes,
            TimeZoneId = TimeZoneInfo.Local.Id,
            BootTimeUtc = _bootTimeUtc() ?? EstimateBootTimeUtc(wallUtc, tickCount)
        };
    }

    /// <summary>
    /// Subtracts the uptime from the wall time; for example, 12:00 with a tick count of 3,600,000
    /// gives 11:00. A negative tick count is treated as zero.
    /// </summary>
    private static DateTime EstimateBootTimeUtc(DateTime wallUtc, long tickCount)
    {
        if (wallUtc.Kind != DateTimeKind.Utc)
        {
            wallUtc = wallUtc.ToUniversalTime();
        }

        return wallUtc - TimeSpan.FromMilliseconds(Math.Max(0, tickCount));
    }

    /// <summary>
    /// Only Windows is queried, through WMI LastBootUpTime, and the first non-blank value is used.
    /// </summary>
    private static DateTime? GetSystemBootTimeUtc()
    {
        if (!OperatingSystem.IsWindows())
        {
            return null;
        }

        try
        {
            using var searcher = new System.Management.ManagementObjectSearcher(
                "SELECT LastBootUpTime FROM Win32_OperatingSystem");
            foreach (var managementObject in searcher.Get())
            {
                var lastBoot = ((System.Management.ManagementObject)managementObject)["LastBootUpTime"]?.ToString();
                if (!string.IsNullOrWhiteSpace(lastBoot))
                {
                    return System.Management.ManagementDateTimeConverter.ToDateTime(lastBoot).ToUniversalTime();
                }
            }
        }
        catch
        {
            // Fall through to null; caller will estimate from wall clock when needed.
        }

        return null;
    }

    /// <summary>
    /// A missing file, a read error or invalid JSON all give null, which is treated as having no
    /// anchor.
    /// </summary>
    private TimeAnchor? LoadAnchor()
    {
        try
        {
            var path = AnchorFilePath;
            if (!File.Exists(path))
            {
                return null;
            }

            var json = File.ReadAllText(path);
            return JsonSerializer.Deserialize<TimeAnchor>(json);
        }
        catch
        {
            return null;
        }
    }

    private string AnchorFilePath => Path.Combine(_stateDirectory, AnchorFileName);

    /// <summary>
    /// This is the saved file format: property names become the JSON keys written with default
    /// serializer settings.
    /// </summary>
    private sealed class TimeAnchor
    {
        public DateTime WallClockUtc { get; set; }

        public long TickCount64 { get; set; }

        public double? ServerOffsetSeconds { get; set; }

        public int? UtcOffsetMinutes { get; set; }

        public string? TimeZoneId { get; set; }

        public DateTime? BootTimeUtc { get; set; }
    }
}
