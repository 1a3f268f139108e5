/*
 * Request body for a catalog app report; title and executable default to empty strings.
 */
namespace AlriTra.Core.Contracts.Catalog;

public sealed class CatalogAppReportRequest
{
    public string WindowTitle { get; set; } = string.Empty;
    public string ExecutableName { get; set; } = string.Empty;
    public string? PublisherDirectory { get; set; }
}
