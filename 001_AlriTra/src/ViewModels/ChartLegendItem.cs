/*
 * Immutable chart legend entry holding a name, a dot brush and optional detail text; HasDetail is
 * false when the detail is null or empty.
 */
using Microsoft.UI.Xaml.Media;

namespace AlriTra.ViewModels;

/// <summary>Legend entry for charts. <see cref="Detail"/> is optional.</summary>
public sealed class ChartLegendItem
{
    public ChartLegendItem(string name, SolidColorBrush dot, string? detail = null)
    {
        Name = name;
        Dot = dot;
        Detail = detail;
    }

    public string Name { get; }

    public SolidColorBrush Dot { get; }

    public string? Detail { get; }

    public bool HasDetail => !string.IsNullOrEmpty(Detail);
}
