using System.Net;
using System.Text.Json;
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Client.Contracts;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models;

namespace AlriTra.Core.Services;

/// <summary>
/// Replays the offline queue in the order it was filled, through the raw HttpClientService once the
/// device is online: on Start and whenever connectivity comes back. A success or a permanent
/// failure removes the entry; a transient failure leaves it and ends the pass, so the order of
/// the remaining entries is kept for the next pass.
/// </summary>
public class QueueProcessor : IQueueProcessor
{
    private readonly IOfflineQueueStore _queueStore;
    private readonly HttpClientService _httpClientService;
    private readonly IRetryPolicy _retryPolicy;
    private readonly IConnectivityMonitor _connectivityMonitor;
    private readonly IOfflineStatusService _offlineStatusService;
    private readonly ILoggerService _logger;

    private readonly object _lock = new();
    private CancellationTokenSource? _runCancellation;
    private bool _disposed;
    /// <summary>
    /// 1 while a drain pass runs; changed only through Interlocked so passes never overlap.
    /// </summary>
    private int _draining;

    public event Action? QueueDrained;

    public QueueProcessor(
        IOfflineQueueStore queueStore,
        HttpClientService httpClientService,
        IRetryPolicy retryPolicy,
        IConnectivityMonitor connectivityMonitor,
        IOfflineStatusService offlineStatusService,
        ILoggerService logger)
    {
        _queueStore = queueStore ?? throw new ArgumentNullException(nameof(queueStore));
        _httpClientService = httpClientService ?? throw new ArgumentNullException(nameof(httpClientService));
        _retryPolicy = retryPolicy ?? throw new ArgumentNullException(nameof(retryPolicy));
        _connectivityMonitor = connectivityMonitor ?? throw new ArgumentNullException(nameof(connectivityMonitor));
        _offlineStatusService = offlineStatusService ?? throw new ArgumentNullException(nameof(offlineStatusService));
        _logger = logger ?? throw new ArgumentNullException(nameof(logger));
    }

    public void Start()
    {
        CancellationToken token;
        lock (_lock)
        {
            ObjectDisposedException.ThrowIf(_disposed, this);
            // Calling Start again while running does nothing.
            if (_runCancellation is not null) return;

            _runCancellation = new CancellationTokenSource();
            token = _runCancellation.Token;
            _connectivityMonitor.ConnectivityChanged += OnConnectivityChanged;
        }

        // Entries left from an earlier run are replayed right away when already online.
        if (_connectivityMonitor.IsOnline)
        {
            _ = DrainAsync(token);
        }
    }

    public void Stop()
    {
        lock (_lock)
        {
            if (_runCancellation is null) return;

            _connectivityMonitor.ConnectivityChanged -= OnConnectivityChanged;
            // A running pass stops before its next entry; the entry in flight finishes first.
            _runCancellation.Cancel();
            _runCancellation.Dispose();
            _runCancellation = null;
        }
    }

    public void Dispose()
    {
        Stop();
        lock (_lock)
        {
            _disposed = true;
        }
    }

    private void OnConnectivityChanged(bool isOnline)
    {
        if (!isOnline) return;

        CancellationToken token;
        lock (_lock)
        {
            if (_runCancellation is null) return;
            token = _runCancellation.Token;
        }

        _ = DrainAsync(token);
    }

    /// <summary>
    /// Never throws: every failure is logged and ends the pass.
    /// </summary>
    private async Task DrainAsync(CancellationToken token)
    {
        if (Interlocked.CompareExchange(ref _draining, 1, 0) != 0) return;

        try
        {
            var entries = _queueStore.GetAll();
            if (entries.Count == 0) return;

            _logger.LogEvent("QueueProcessor_DrainStarted", new Dictionary<string, string>
            {
                { "QueueSize", entries.Count.ToString() }
            });

            // GetAll keeps insertion order, so entries replay in the order they were queued.
            foreach (var entry in entries)
            {
                if (token.IsCancellationRequested || !_connectivityMonitor.IsOnline) break;

                if (!await ReplayAsync(entry, token)) break;

                _queueStore.Remove(entry.Id);
                _offlineStatusService.RefreshPendingCount();
            }

            if (_queueStore.Count == 0)
            {
                _logger.LogEvent("QueueProcessor_Drained");
                QueueDrained?.Invoke();
            }
        }
        catch (OperationCanceledException)
        {
            // Stopped while replaying; the remaining entries stay queued.
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }
        finally
        {
            _offlineStatusService.RefreshPendingCount();
            Interlocked.Exchange(ref _draining, 0);
        }
    }

    /// <summary>
    /// Returns true when the entry is done with (sent, or rejected for good) and can be removed,
    /// false when it must stay queued.
    /// </summary>
    private async Task<bool> ReplayAsync(OfflineQueueEntry entry, CancellationToken token)
    {
        // Unknown verbs can never be sent, so the entry is dropped rather than blocking the queue.
        if (!IsKnownMethod(entry.HttpMethod))
        {
            LogReplay("QueueProcessor_EntryDropped", entry, null);
            return true;
        }

        var response = await _retryPolicy.ExecuteAsync(() => SendAsync(entry), token);
        var statusCode = response.HttpResponseMessage.StatusCode;

        if (response.HttpResponseMessage.IsSuccessStatusCode)
        {
            LogReplay("QueueProcessor_EntryReplayed", entry, statusCode);
            return true;
        }

        if (response.IsLocalAuthFallback || RetryPolicy.IsTransientStatus(statusCode))
        {
            LogReplay("QueueProcessor_EntryDeferred", entry, statusCode);
            return false;
        }

        // A permanent rejection such as a 400 would fail the same way on every replay.
        LogReplay("QueueProcessor_EntryRejected", entry, statusCode);
        return true;
    }

    /// <summary>
    /// The stored body is already JSON, so it is sent as a JsonElement and written out unchanged.
    /// Responses are asked for as HttpResponseMessage so no response body has to be parsed.
    /// </summary>
    private Task<ResponseWrapper<HttpResponseMessage>> SendAsync(OfflineQueueEntry entry)
    {
        JsonElement? body = entry.SerializedBody is null
            ? null
            : JsonSerializer.Deserialize<JsonElement>(entry.SerializedBody);

        return entry.HttpMethod.ToUpperInvariant() switch
        {
            "POST" => _httpClientService.PostAsync(entry.UrlPath, body),
            "PUT" => _httpClientService.PutAsync<JsonElement?, HttpResponseMessage>(entry.UrlPath, body),
            "PATCH" => _httpClientService.PatchAsync<JsonElement?, HttpResponseMessage>(entry.UrlPath, body),
            _ => _httpClientService.DeleteAsync<HttpResponseMessage>(entry.UrlPath)
        };
    }

    private static bool IsKnownMethod(string httpMethod)
        => httpMethod?.ToUpperInvariant() is "POST" or "PUT" or "PATCH" or "DELETE";

    private void LogReplay(string eventName, OfflineQueueEntry entry, HttpStatusCode? statusCode)
    {
        var properties = new Dictionary<string, string>
        {
            { "Method", entry.HttpMethod ?? string.Empty },
            { "Path", entry.UrlPath ?? string.Empty }
        };
        if (statusCode is { } code)
        {
            properties["StatusCode"] = ((int)code).ToString();
        }

        _logger.LogEvent(eventName, properties);
    }
}
