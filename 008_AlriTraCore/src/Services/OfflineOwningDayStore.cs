/*
 * Stores per-user, per-family offline usage state as one JSON file for each pair in a cache
 * directory, with the file named from a hash of the two identifiers. The public operations each
 * load, modify and save while holding one lock. Load reads a file and upgrades it to schema
 * version 4. Save writes a temporary file and moves it over the target. AppendUsageInterval adds
 * numbered ledger entries, and CommitRefresh swaps in refreshed state, drops acknowledged entries
 * and keeps sequence numbers from going backwards.
 */
using Newtonsoft.Json;
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models.Usage.OwningDay;
using AlriTra.Core.Services.DTO.V2.Settings;
using System.Security.Cryptography;

namespace AlriTra.Core.Services;

public sealed class OfflineOwningDayStore : IOfflineOwningDayStore
{
    private readonly string _directory;
    private readonly ILoggerService? _logger;
    private readonly ITrustedTimeProvider? _trustedTimeProvider;
    private const string StateFilePrefix = "owning-day-state-";
    /// <summary>
    /// Serializes read-modify-write on this instance only. Because C# lock is reentrant, the public
    /// methods can call Load and Save while already holding it.
    /// </summary>
    private readonly object _gate = new();

    public OfflineOwningDayStore(ILoggerService logger, ITrustedTimeProvider? trustedTimeProvider = null)
        : this(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "AlriTra", "Cache"), logger, trustedTimeProvider)
    { }

    public OfflineOwningDayStore(string directory)
        : this(directory, null, null)
    { }

    internal OfflineOwningDayStore(string directory, ILoggerService? logger, ITrustedTimeProvider? trustedTimeProvider = null)
    {
        _directory = directory ?? throw new ArgumentNullException(nameof(directory));
        _logger = logger;
        _trustedTimeProvider = trustedTimeProvider;
    }

    /// <summary>
    /// Returns null instead of throwing for blank identifiers, a missing file, unreadable JSON, a
    /// logged I/O error, or a file whose stored identifiers differ from the requested pair.
    /// </summary>
    public OfflineOwningDayState? Load(string userId, string familyId)
    {
        if (string.IsNullOrWhiteSpace(userId) || string.IsNullOrWhiteSpace(familyId))
            return null;

        lock (_gate)
        {
            try
            {
                var path = GetStateFilePath(userId, familyId);
                if (!File.Exists(path))
                    return null;

                var state = JsonConvert.DeserializeObject<OfflineOwningDayState>(File.ReadAllText(path));
                // Two pairs that share a truncated file-name hash are told apart here: a
                // mismatched file is treated as absent.
                if (state == null ||
                    !string.Equals(state.UserId, userId, StringComparison.Ordinal) ||
                    !string.Equals(state.FamilyId, familyId, StringComparison.Ordinal))
                    return null;

                // Upgrades run in order. A version 1 file loses its zone id here, so the version 4
                // step then sets Configured to false. A version 3 file with a non-empty id gets
                // Configured true.
                if (state.SchemaVersion < 2)
                {
                    state.FamilyTimeZoneId = string.Empty;
                    state.FamilyTimeZoneConfigured = false;
                }

                if (state.SchemaVersion < 3)
                    state.ScheduledInterruptionRules ??= [];

                if (state.SchemaVersion < 4)
                    state.FamilyTimeZoneConfigured = !string.IsNullOrWhiteSpace(state.FamilyTimeZoneId);

                state.SchemaVersion = 4;
                state.DailyBaselines ??= [];
                state.Ledger ??= [];
                state.ScheduledInterruptionRules ??= [];
                return state;
            }
            catch (Exception ex)
            {
                _logger?.LogException(ex);
                return null;
            }
        }
    }

    /// <summary>
    /// The identifiers are required because the file path comes from them. The target is replaced
    /// only after the full text reaches the .tmp sibling. On failure the temporary file is removed
    /// and the exception is rethrown.
    /// </summary>
    public void Save(OfflineOwningDayState state)
    {
        ArgumentNullException.ThrowIfNull(state);

        if (string.IsNullOrWhiteSpace(state.UserId) || string.IsNullOrWhiteSpace(state.FamilyId))
            throw new ArgumentException("Owning Day state requires both user and family identifiers.", nameof(state));

        lock (_gate)
        {
            Directory.CreateDirectory(_directory);
            var path = GetStateFilePath(state.UserId, state.FamilyId);
            var temporaryPath = path + ".tmp";
            try
            {
                var json = JsonConvert.SerializeObject(state);
                File.WriteAllText(temporaryPath, json, System.Text.Encoding.UTF8);
                File.Move(temporaryPath, path, overwrite: true);
            }
            catch
            {
                TryDelete(temporaryPath);
                throw;
            }
        }
    }

    /// <summary>
    /// Returns the new entry's sequence number, which is the value that CommitRefresh compares with
    /// its acknowledged sequence.
    /// </summary>
    public long AppendUsageInterval(string userId, string familyId, OwningDayLimitType limitType, DateTime startUtc, DateTime endUtc)
    {
        if (string.IsNullOrWhiteSpace(userId))
            throw new ArgumentException("A user identifier is required.", nameof(userId));

        if (string.IsNullOrWhiteSpace(familyId))
            throw new ArgumentException("A family identifier is required.", nameof(familyId));

        startUtc = NormalizeUtc(startUtc);
        endUtc = NormalizeUtc(endUtc);
        if (endUtc <= startUtc)
            throw new ArgumentOutOfRangeException(nameof(endUtc), "The interval must end after it starts.");

        lock (_gate)
        {
            var state = Load(userId, familyId);
            // Load returns null for both missing and unreadable files. Throwing when the file
            // exists keeps an unreadable ledger from being overwritten by an empty one.
            if (state == null && File.Exists(GetStateFilePath(userId, familyId)))
                throw new IOException("The Owning Day state file exists but could not be loaded.");
            state ??= new OfflineOwningDayState
            {
                UserId = userId,
                FamilyId = familyId,
            };

            // A new state yields sequence 1 and NextSequence 2. A state with NextSequence 7 yields
            // 7 and 8.
            var sequence = Math.Max(1, state.NextSequence);
            state.NextSequence = sequence + 1;
            state.Ledger.Add(new OfflineUsageLedgerEntry
            {
                Sequence = sequence,
                LimitType = limitType,
                StartUtc = startUtc,
                EndUtc = endUtc,
            });
            Save(state);
            return sequence;
        }
    }

    /// <summary>
    /// Returns false without writing when the stored ledger holds any entry past the
    /// acknowledgement. For example, entries 1 to 5 with an acknowledgement of 4 are refused.
    /// </summary>
    public bool CommitRefresh(OfflineOwningDayState refreshedState, long acknowledgedThroughSequence)
    {
        ArgumentNullException.ThrowIfNull(refreshedState);

        if (acknowledgedThroughSequence < 0)
            throw new ArgumentOutOfRangeException(nameof(acknowledgedThroughSequence));

        lock (_gate)
        {
            var currentState = Load(refreshedState.UserId, refreshedState.FamilyId);
            if (currentState?.Ledger.Any(entry => entry.Sequence > acknowledgedThroughSequence) is true)
                return false;

            // Once backend support is stored as true, a refresh cannot clear it.
            refreshedState.BackendSupportsOwningDay |= currentState?.BackendSupportsOwningDay == true;
            var retainedLedger = (currentState?.Ledger.Where(entry => entry.Sequence > acknowledgedThroughSequence)
                .OrderBy(entry => entry.Sequence).ToList()) ?? [];
            var currentMaximum = retainedLedger.Count == 0 ? 0 : retainedLedger[^1].Sequence;
            // Neither counter moves backwards. Stored values of 3 and 6 with an acknowledgement of
            // 5 give 5 and 6. With no stored state and an acknowledgement of 0, they give 0 and 1.
            refreshedState.AcknowledgedThroughSequence = Math.Max(currentState?.AcknowledgedThroughSequence ?? 0, acknowledgedThroughSequence);
            refreshedState.NextSequence = Math.Max(Math.Max(currentState?.NextSequence ?? 1, currentMaximum + 1), refreshedState.AcknowledgedThroughSequence + 1);
            refreshedState.Ledger = retainedLedger;
            Save(refreshedState);
            return true;
        }
    }

    /// <summary>
    /// Skips the write when there is no readable state or the flag is already set.
    /// </summary>
    public void SetBackendSupportsOwningDay(string userId, string familyId)
    {
        lock (_gate)
        {
            var state = Load(userId, familyId);
            if (state == null || state.BackendSupportsOwningDay)
                return;

            state.BackendSupportsOwningDay = true;
            Save(state);
        }
    }

    /// <summary>
    /// Returns true at most once per UTC date for a pair. An unreadable or missing file yields a
    /// fresh state that gets saved. Blank identifiers reach Save, which throws.
    /// </summary>
    public bool TryMarkNoSnapshotWarning(string userId, string familyId, DateOnly utcDate)
    {
        lock (_gate)
        {
            var state = Load(userId, familyId) ?? new OfflineOwningDayState
            {
                UserId = userId,
                FamilyId = familyId,
            };
            var date = utcDate.ToString("yyyy-MM-dd");
            if (string.Equals(state.LastNoSnapshotWarningDate, date, StringComparison.Ordinal))
                return false;

            state.LastNoSnapshotWarningDate = date;
            Save(state);
            return true;
        }
    }

    /// <summary>
    /// Updates only a readable existing state. A null zone id is stored as empty, and the time
    /// comes from the trusted provider when one was given.
    /// </summary>
    public void UpdateFamilyTimeZone(string userId, string familyId, string timeZoneId, bool isConfigured)
    {
        if (string.IsNullOrWhiteSpace(userId) || string.IsNullOrWhiteSpace(familyId))
            return;

        lock (_gate)
        {
            var state = Load(userId, familyId);
            if (state == null)
                return;

            state.FamilyTimeZoneId = timeZoneId ?? string.Empty;
            state.FamilyTimeZoneConfigured = isConfigured;
            state.TimeZoneRefreshedAtUtc = _trustedTimeProvider?.UtcNow ?? DateTime.UtcNow;
            Save(state);
        }
    }

    /// <summary>
    /// Blank identifiers return silently, but a null rules list throws. The rules are copied, and
    /// when nothing loads, a fresh state is created.
    /// </summary>
    public void UpdateScheduledInterruptionRules(string userId, string familyId, IReadOnlyList<HouseRuleDTO> rules, DateTime refreshedAtUtc)
    {
        if (string.IsNullOrWhiteSpace(userId) || string.IsNullOrWhiteSpace(familyId))
            return;

        ArgumentNullException.ThrowIfNull(rules);

        lock (_gate)
        {
            var state = Load(userId, familyId) ?? new OfflineOwningDayState
            {
                UserId = userId,
                FamilyId = familyId,
            };

            state.ScheduledInterruptionRules = rules.ToList();
            state.RulesRefreshedAtUtc = NormalizeUtc(refreshedAtUtc);
            Save(state);
        }
    }

    /// <summary>
    /// Errors raised here are logged and swallowed, so Save rethrows its original exception.
    /// </summary>
    private void TryDelete(string path)
    {
        try
        {
            if (File.Exists(path))
                File.Delete(path);
        }
        catch (Exception ex)
        {
            _logger?.LogException(ex);
        }
    }

    /// <summary>
    /// Hashes the newline-joined pair with SHA-256 and keeps 24 lowercase hex characters. The name
    /// is stable for a pair and contains no raw identifier.
    /// </summary>
    private string GetStateFilePath(string userId, string familyId)
    {
        var rawKey = $"{userId}\n{familyId}";
        var hashed = Convert.ToHexString(SHA256.HashData(System.Text.Encoding.UTF8.GetBytes(rawKey))).ToLowerInvariant();
        return Path.Combine(_directory, StateFilePrefix + hashed[..24] + ".json");
    }

    /// <summary>
    /// Unspecified values keep their clock time and are only relabeled, so 08:00 Unspecified
    /// becomes 08:00 UTC.
    /// </summary>
    private static DateTime NormalizeUtc(DateTime value) => value.Kind switch
    {
        DateTimeKind.Utc => value,
        DateTimeKind.Local => value.ToUniversalTime(),
        _ => DateTime.SpecifyKind(value, DateTimeKind.Utc),
    };
}
