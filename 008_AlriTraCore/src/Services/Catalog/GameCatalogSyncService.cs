using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Contracts.Catalog;
using AlriTra.Core.Contracts.Services;

namespace AlriTra.Core.Services.Catalog;

/// <summary>
/// Pulls catalog changes page by page from the store's SyncCursor and applies them, writing the
/// file once at the end. When the server reports a different catalog version than the one
/// stored, the local copy is rebuilt from cursor zero. A failed request ends the run with a
/// RequestException; the pages applied before it are kept and written.
/// </summary>
public sealed class GameCatalogSyncService : IGameCatalogSyncService
{
    private const string Endpoint = "v2/game-catalog/sync";

    private readonly IHttpClientService _httpClientService;
    private readonly IPostRequestService _postRequestService;
    private readonly ICatalogStore _catalogStore;
    private readonly ILoggerService _logger;
    /// <summary>
    /// One run at a time; a second caller waits and then continues from the updated cursor.
    /// </summary>
    private readonly SemaphoreSlim _syncGate = new(1, 1);

    public GameCatalogSyncService(
        IHttpClientService httpClientService,
        IPostRequestService postRequestService,
        ICatalogStore catalogStore,
        ILoggerService logger)
    {
        _httpClientService = httpClientService;
        _postRequestService = postRequestService;
        _catalogStore = catalogStore;
        _logger = logger;
    }

    public async Task SyncAsync(CancellationToken cancellationToken = default)
    {
        await _syncGate.WaitAsync(cancellationToken);
        try
        {
            var pagesApplied = 0;
            try
            {
                var cursor = _catalogStore.SyncCursor;
                var page = await GetPageAsync(cursor, cancellationToken);

                // The stored cursor belongs to another catalog version, so the catalog is fetched
                // again from the start. The store is reset only once that first page has arrived.
                if (cursor > 0 && page.CatalogVersion != _catalogStore.CatalogVersion)
                {
                    cursor = 0;
                    page = await GetPageAsync(cursor, cancellationToken);
                    _catalogStore.Reset();
                }

                while (true)
                {
                    _catalogStore.ApplySyncPage(page, persistToDisk: false);
                    pagesApplied++;

                    // A page that does not move the cursor would repeat forever.
                    if (!page.HasMore || page.NextCursor == cursor)
                    {
                        break;
                    }

                    cursor = page.NextCursor;
                    page = await GetPageAsync(cursor, cancellationToken);
                }
            }
            finally
            {
                if (pagesApplied > 0)
                {
                    _catalogStore.FlushToDisk();
                }
            }

            _logger.LogEvent("GameCatalogSync_Completed", new Dictionary<string, string>
            {
                { "Pages", pagesApplied.ToString() },
                { "SyncCursor", _catalogStore.SyncCursor.ToString() },
                { "CatalogVersion", _catalogStore.CatalogVersion.ToString() }
            });
        }
        finally
        {
            _syncGate.Release();
        }
    }

    /// <summary>
    /// Fresh read: a cached page for the same cursor would add nothing.
    /// </summary>
    private Task<CatalogSyncPage> GetPageAsync(long cursor, CancellationToken cancellationToken)
        => _postRequestService.ProcessAsync(() =>
            _httpClientService.GetFreshAsync<CatalogSyncPage>($"{Endpoint}?cursor={cursor}", cancellationToken));
}
