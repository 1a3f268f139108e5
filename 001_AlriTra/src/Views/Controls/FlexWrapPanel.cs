/*
 * Arranges visible children in a grid of equal-width cells, with the column count derived from the
 * available width, ItemBasisWidth and ColumnSpacing, and each row as tall as its tallest child.
 * MeasureOverride computes the column count, cell width and row heights and stores them in fields.
 * ArrangeOverride only reads those fields, so it depends on a measure pass having run first.
 * Changing any of the four layout properties invalidates measure, which restarts that cycle.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Foundation;

namespace AlriTra.Views.Controls;

public sealed class FlexWrapPanel : Panel
{
    public static readonly DependencyProperty ItemBasisWidthProperty =
        DependencyProperty.Register(nameof(ItemBasisWidth), typeof(double), typeof(FlexWrapPanel),
            new PropertyMetadata(236d, OnLayoutPropertyChanged));

    public static readonly DependencyProperty MaxItemWidthProperty =
        DependencyProperty.Register(nameof(MaxItemWidth), typeof(double), typeof(FlexWrapPanel),
            new PropertyMetadata(double.PositiveInfinity, OnLayoutPropertyChanged));

    public static readonly DependencyProperty ColumnSpacingProperty =
        DependencyProperty.Register(nameof(ColumnSpacing), typeof(double), typeof(FlexWrapPanel),
            new PropertyMetadata(12d, OnLayoutPropertyChanged));

    public static readonly DependencyProperty RowSpacingProperty =
        DependencyProperty.Register(nameof(RowSpacing), typeof(double), typeof(FlexWrapPanel),
            new PropertyMetadata(12d, OnLayoutPropertyChanged));

    /// <summary>
    /// Layout results written by MeasureOverride and read by ArrangeOverride; they hold the values
    /// from the most recent measure pass.
    /// </summary>
    private readonly List<double> _rowHeights = [];
    private double _itemWidth;
    private int _columns;

    public double ItemBasisWidth
    {
        get => (double)GetValue(ItemBasisWidthProperty);
        set => SetValue(ItemBasisWidthProperty, value);
    }

    public double MaxItemWidth
    {
        get => (double)GetValue(MaxItemWidthProperty);
        set => SetValue(MaxItemWidthProperty, value);
    }

    public double ColumnSpacing
    {
        get => (double)GetValue(ColumnSpacingProperty);
        set => SetValue(ColumnSpacingProperty, value);
    }

    public double RowSpacing
    {
        get => (double)GetValue(RowSpacingProperty);
        set => SetValue(RowSpacingProperty, value);
    }

    /// <summary>
    /// Shared change callback for every layout property; a new measure also leads to a new arrange.
    /// </summary>
    private static void OnLayoutPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        ((FlexWrapPanel)d).InvalidateMeasure();
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        _rowHeights.Clear();
        var visible = Children.Where(c => c.Visibility == Visibility.Visible).ToList();
        if (visible.Count == 0)
        {
            return new Size();
        }

        // Flooring the basis at 1 keeps the column formula from dividing by a zero basis.
        var basis = Math.Max(1, ItemBasisWidth);
        // With unbounded width, the panel sizes itself to fit every item in one row at basis
        // width.
        var width = double.IsInfinity(availableSize.Width)
            ? visible.Count * basis + (visible.Count - 1) * ColumnSpacing
            : availableSize.Width;
        // Adding one spacing to both terms counts N items with N-1 gaps. For example, a width of
        // 500, a basis of 236 and a spacing of 12 give 512/248 = 2.06, which floors to 2 columns.
        // The clamp keeps at least one column and never more columns than there are items.
        _columns = Math.Clamp((int)Math.Floor((width + ColumnSpacing) / (basis + ColumnSpacing)), 1, visible.Count);
        // Cells stretch to share the leftover width, capped by MaxItemWidth and never negative.
        // Continuing the example, (500 - 12) / 2 = 244.
        _itemWidth = Math.Max(0, Math.Min(MaxItemWidth, (width - (_columns - 1) * ColumnSpacing) / _columns));
        for (var index = 0; index < visible.Count; index += _columns)
        {
            var rowHeight = 0.0;
            for (var item = index; item < Math.Min(index + _columns, visible.Count); item++)
            {
                // Infinite height lets each child report its natural height at the fixed cell
                // width.
                visible[item].Measure(new Size(_itemWidth, double.PositiveInfinity));
                rowHeight = Math.Max(rowHeight, visible[item].DesiredSize.Height);
            }

            _rowHeights.Add(rowHeight);
        }

        var measuredWidth = _columns * _itemWidth + (_columns - 1) * ColumnSpacing;
        var measuredHeight = _rowHeights.Sum() + (_rowHeights.Count - 1) * RowSpacing;
        return new Size(
            double.IsInfinity(availableSize.Width) ? measuredWidth : Math.Min(measuredWidth, availableSize.Width),
            measuredHeight);
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        var index = 0;
        var y = 0.0;
        foreach (var child in Children)
        {
            if (child.Visibility != Visibility.Visible)
            {
                // Hidden children still get an arrange call, with an empty rect.
                child.Arrange(new Rect());
                continue;
            }

            var row = index / Math.Max(1, _columns);
            var column = index % Math.Max(1, _columns);
            // Stops if more children are visible now than at measure time, since no row height
            // exists for them.
            if (row >= _rowHeights.Count)
            {
                break;
            }

            if (column == 0 && row > 0)
            {
                // Moves down only at the start of a new row, by the previous row's height plus
                // spacing.
                y += _rowHeights[row - 1] + RowSpacing;
            }

            child.Arrange(new Rect(column * (_itemWidth + ColumnSpacing), y, _itemWidth, _rowHeights[row]));
            index++;
        }

        return finalSize;
    }
}
