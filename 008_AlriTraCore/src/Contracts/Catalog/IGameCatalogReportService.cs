/*
 * Sends a catalog app report asynchronously; the cancellation token is optional.
 */
namespace AlriTra.Core.Contracts.Catalog;

public interface IGameCatalogReportService
{
    Task ReportAsync(CatalogAppReportRequest request, CancellationToken cancellationToken = default);
}
