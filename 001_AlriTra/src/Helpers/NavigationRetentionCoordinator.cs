namespace AlriTra.Helpers;

/// <summary>
/// Per-ViewModel gate that decouples navigation from load completion: it versions loads so only the newest one
/// publishes, remembers which cache partition the model last rendered, tracks when the last live refresh
/// completed, and carries a one-shot "context refresh pending" flag.
/// </summary>
public sealed class NavigationRetentionCoordinator
{
    private int _loadVersion;
    private string? _renderedPartitionKey;
    private DateTimeOffset? _lastLiveUtc;
    private int _pendingContextRefresh;

    /// <summary>
    /// Begins a new landing load and retires every older load. Each ViewModel owns one
    /// coordinator, so rapid navigation publishes only the newest family/child data.
    /// </summary>
    public int BeginLoad() => Interlocked.Increment(ref _loadVersion);

    /// <summary>True when the token still identifies this model's newest load.</summary>
    public bool IsCurrent(int token) => token == Volatile.Read(ref _loadVersion);

    /// <summary>The newest token. Snapshot code compares it after awaits as well.</summary>
    public int CurrentToken => Volatile.Read(ref _loadVersion);

    /// <summary>
    /// True only when this model has content and already rendered from the same
    /// partition (compared case-insensitively).
    /// </summary>
    public bool CanRenderWarm(bool hasContent, string partitionKey) =>
        hasContent && string.Equals(_renderedPartitionKey, partitionKey, StringComparison.OrdinalIgnoreCase);

    /// <summary>True once the model has rendered from a partition; <see cref="Reset"/> clears it.</summary>
    public bool HasRenderedContent => _renderedPartitionKey is not null;

    /// <summary>Records the partition the current model just rendered from.</summary>
    public void MarkRendered(string partitionKey) => _renderedPartitionKey = partitionKey;

    /// <summary>Records when the last live refresh on this instance completed.</summary>
    public void MarkLiveCompleted(DateTimeOffset utc) => _lastLiveUtc = utc;

    /// <summary>
    /// True when the page must revalidate with the server: no live refresh has completed
    /// on this instance yet, or the TTL elapsed since the last one.
    /// </summary>
    public bool ShouldRefreshLive(TimeSpan ttl, DateTimeOffset now) =>
        _lastLiveUtc is null || now - _lastLiveUtc.Value >= ttl;

    /// <summary>Flags that the next entry should refresh its context.</summary>
    public void MarkContextRefreshPending() => Interlocked.Exchange(ref _pendingContextRefresh, 1);

    /// <summary>
    /// Returns true at most once per mark. The atomic swap clears the flag, so two concurrent
    /// entries cannot both refresh.
    /// </summary>
    public bool ConsumeContextRefreshPending() => Interlocked.Exchange(ref _pendingContextRefresh, 0) == 1;

    /// <summary>
    /// Drops the rendered-partition, live-refresh and pending-refresh markers so the next load
    /// revalidates and re-renders. The load version is left unchanged.
    /// </summary>
    public void Reset()
    {
        // These fields are plain writes and are not synchronized like the load version. Reset is
        // expected to run on the same thread as the renderer.
        _renderedPartitionKey = null;
        _lastLiveUtc = null;
        _pendingContextRefresh = 0;
    }
}
