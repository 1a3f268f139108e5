namespace AlriTra.Core.Models;

/// <summary>
/// Tunables for request resilience: retry policy, cache age, and
/// connectivity/circuit-breaker timing.
/// </summary>
public sealed class ResilienceOptions
{
    /// <summary>Retries attempted per request before surfacing/queueing.</summary>
    public int MaxRetries { get; set; } = 2;

    /// <summary>Exponential backoff base delay; in tests, set to zero to run at full speed.</summary>
    public TimeSpan BaseDelay { get; set; } = TimeSpan.FromMilliseconds(250);

    /// <summary>Upper bound on the random jitter added to each backoff step.</summary>
    public TimeSpan MaxJitter { get; set; } = TimeSpan.FromMilliseconds(500);

    /// <summary>
    /// Serving cached data (e.g. the cached latest app version) beyond this age is
    /// refused rather than served indefinitely.
    /// </summary>
    public TimeSpan MaxCacheAge { get; set; } = TimeSpan.FromHours(24);

    /// <summary>How often the connectivity monitor re-probes the backend.</summary>
    public TimeSpan ConnectivityPollInterval { get; set; } = TimeSpan.FromSeconds(30);

    /// <summary>
    /// Cooldown applied after a request burns its full retry budget without
    /// reaching the API.
    /// </summary>
    public TimeSpan ApiCircuitCooldown { get; set; } = TimeSpan.FromSeconds(15);
}
