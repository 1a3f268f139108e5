/*
 * Pairs a display label with the filter mode it selects.
 */
namespace AlriTra.ViewModels;

public sealed class AppTrackingFilterOption
{
    public string Label { get; init; } = string.Empty;

    public AppTrackingFilterMode Mode { get; init; }
}
