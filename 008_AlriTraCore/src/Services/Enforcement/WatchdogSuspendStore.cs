/*
 * Persists a watchdog suspend request as a JSON file in a state directory, which defaults to
 * CommonApplicationData\AlriTra. WriteSuspendRequest stamps the current UTC time and a clamped
 * duration. ReadRequest and ClearRequest let other code in the assembly read that request and then
 * remove it. Each file operation catches every exception and only writes it to Debug output, so
 * callers never see a failure.
 */
using System.Diagnostics;
using System.Text.Json;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models.Enforcement;

namespace AlriTra.Core.Services.Enforcement;

/// <summary>
/// Writes/reads the user watchdog suspend request. By default the request
/// file lives in <c>CommonApplicationData\AlriTra</c>.
/// </summary>
public sealed class WatchdogSuspendStore : IWatchdogSuspendStore
{
    public static readonly TimeSpan DefaultSuspendDuration = TimeSpan.FromMinutes(10);
    /// <summary>
    /// This equals the default, so any write asking for more than ten minutes is cut down to 600
    /// seconds.
    /// </summary>
    public static readonly TimeSpan MaxSuspendDuration = TimeSpan.FromMinutes(10);

    public static readonly TimeSpan RequestValidityWindow = TimeSpan.FromSeconds(60);

    public const string RequestFileName = "watchdog-suspend-request.json";

    /// <summary>
    /// Case-insensitive property names let ReadRequest deserialize a file whose property casing
    /// differs from the model.
    /// </summary>
    private static readonly JsonSerializerOptions JsonOptions = new()
    {
        PropertyNameCaseInsensitive = true,
    };

    private readonly string _stateDirectory;

    public WatchdogSuspendStore(string? stateDirectory = null)
    {
        _stateDirectory = stateDirectory
            ?? Path.Combine(
                Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData),
                "AlriTra");
    }

    private string RequestFilePath => Path.Combine(_stateDirectory, RequestFileName);

    public void WriteSuspendRequest(TimeSpan duration)
    {
        try
        {
            Directory.CreateDirectory(_stateDirectory);

            // The duration is clamped to 1..600 seconds, so 30 minutes becomes 600 and zero or
            // negative becomes 1. The int cast then truncates fractions, so 90.7 becomes 90.
            var seconds = (int)Math.Clamp(duration.TotalSeconds, 1, MaxSuspendDuration.TotalSeconds);
            var request = new WatchdogSuspendRequest
            {
                RequestedAtUtc = DateTime.UtcNow,
                DurationSeconds = seconds,
            };

            // This overwrites any existing file, so only the most recent request remains.
            File.WriteAllText(RequestFilePath, JsonSerializer.Serialize(request, JsonOptions));
        }
        catch (Exception ex)
        {
            Debug.WriteLine($"[WatchdogSuspendStore] WriteSuspendRequest failed: {ex.Message}");
        }
    }

    internal WatchdogSuspendRequest? ReadRequest()
    {
        try
        {
            // A missing file means no pending request; unreadable or malformed JSON also yields
            // null through the catch.
            if (!File.Exists(RequestFilePath)) return null;
            return JsonSerializer.Deserialize<WatchdogSuspendRequest>(File.ReadAllText(RequestFilePath), JsonOptions);
        }
        catch (Exception ex)
        {
            Debug.WriteLine($"[WatchdogSuspendStore] ReadRequest failed: {ex.Message}");
            return null;
        }
    }

    internal void ClearRequest()
    {
        try
        {
            if (File.Exists(RequestFilePath))
                File.Delete(RequestFilePath);
        }
        catch (Exception ex)
        {
            Debug.WriteLine($"[WatchdogSuspendStore] ClearRequest failed: {ex.Message}");
        }
    }
}
