// Stand-in for WrapPanel from CommunityToolkit.WinUI.Controls (not served here), with only the
// properties 001_AlriTra's XAML sets.
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Foundation;

namespace CommunityToolkit.WinUI.Controls;

/// <summary>
/// Lays visible children out left to right at their desired size, starting a new row when the
/// next child would pass the available width. A row is as tall as its tallest child.
/// </summary>
public class WrapPanel : Panel
{
    public static readonly DependencyProperty HorizontalSpacingProperty =
        DependencyProperty.Register(nameof(HorizontalSpacing), typeof(double), typeof(WrapPanel),
            new PropertyMetadata(0d, OnLayoutPropertyChanged));

    public static readonly DependencyProperty VerticalSpacingProperty =
        DependencyProperty.Register(nameof(VerticalSpacing), typeof(double), typeof(WrapPanel),
            new PropertyMetadata(0d, OnLayoutPropertyChanged));

    /// <summary>
    /// The gap between two children in a row.
    /// </summary>
    public double HorizontalSpacing
    {
        get => (double)GetValue(HorizontalSpacingProperty);
        set => SetValue(HorizontalSpacingProperty, value);
    }

    /// <summary>
    /// The gap between two rows.
    /// </summary>
    public double VerticalSpacing
    {
        get => (double)GetValue(VerticalSpacingProperty);
        set => SetValue(VerticalSpacingProperty, value);
    }

    private static void OnLayoutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((WrapPanel)d).InvalidateMeasure();
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        foreach (var child in Children)
        {
            child.Measure(availableSize);
        }

        // The panel is as wide as its widest row and as tall as its rows plus the gaps between
        // them.
        var rows = GetRows(availableSize.Width);
        var width = rows.Count == 0 ? 0 : rows.Max(row => row.Width);
        var height = rows.Sum(row => row.Height) + Math.Max(0, rows.Count - 1) * VerticalSpacing;
        return new Size(width, height);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        var y = 0.0;
        foreach (var row in GetRows(finalSize.Width))
        {
            var x = 0.0;
            foreach (var child in row.Children)
            {
                child.Arrange(new Rect(x, y, child.DesiredSize.Width, row.Height));
                x += child.DesiredSize.Width + HorizontalSpacing;
            }

            y += row.Height + VerticalSpacing;
        }

        // Collapsed children take no place and no spacing, but still get an arrange pass.
        foreach (var child in Children.Where(c => c.Visibility != Visibility.Visible))
        {
            child.Arrange(new Rect());
        }

        return finalSize;
    }

    /// <summary>
    /// Splits the visible children into rows by their desired widths. A child wider than the
    /// width gets a row of its own. For example, widths 100, 100 and 100 with spacing 8 in 250
    /// give rows of 208 and 100.
    /// </summary>
    private List<Row> GetRows(double width)
    {
        var rows = new List<Row>();
        Row? row = null;
        foreach (var child in Children.Where(c => c.Visibility == Visibility.Visible))
        {
            var size = child.DesiredSize;
            if (row is null || (row.Children.Count > 0 && row.Width + HorizontalSpacing + size.Width > width))
            {
                row = new Row();
                rows.Add(row);
            }

            row.Width += (row.Children.Count > 0 ? HorizontalSpacing : 0) + size.Width;
            row.Height = Math.Max(row.Height, size.Height);
            row.Children.Add(child);
        }

        return rows;
    }

    private sealed class Row
    {
        public List<UIElement> Children { get; } = [];

        public double Width { get; set; }

        public double Height { get; set; }
    }
}
