using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Contracts.Catalog;
using AlriTra.Core.Contracts.Services;

namespace AlriTra.Core.Services.Catalog;

/// <summary>
/// Silent-learning channel: posts an app the classifier could not place to the catalog backend.
/// Reports are sent online only and never queued for replay; a report that fails is logged and
/// dropped, since the classifier does not observe the result.
/// </summary>
public sealed class GameCatalogReportService : IGameCatalogReportService
{
    private const string Endpoint = "v2/game-catalog/reports";

    private readonly IHttpClientService _httpClientService;
    private readonly ILoggerService _logger;

    public GameCatalogReportService(IHttpClientService httpClientService, ILoggerService logger)
    {
        _httpClientService = httpClientService;
        _logger = logger;
    }

    public async Task ReportAsync(CatalogAppReportRequest request, CancellationToken cancellationToken = default)
    {
        ArgumentNullException.ThrowIfNull(request);

        var response = await _httpClientService.PostOnlineOnlyAsync(Endpoint, request, cancellationToken);
        if (!response.HttpResponseMessage.IsSuccessStatusCode)
        {
            _logger.LogEvent("GameCatalogReport_Failed", new Dictionary<string, string>
            {
                { "ExecutableName", request.ExecutableName },
                { "StatusCode", ((int)response.HttpResponseMessage.StatusCode).ToString() }
            });
        }
    }
}
