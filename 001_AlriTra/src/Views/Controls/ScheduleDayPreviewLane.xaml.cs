/*
 * Draws one schedule day as a horizontal timeline on a canvas. Every redraw discards all child
 * elements and rebuilds them from the lane data. It adds layers in a fixed order: allowed-hours
 * windows, break bars, overlap outlines, then a current-time marker for today only, so later
 * layers paint over earlier ones. TimelineGeometry turns minutes into horizontal positions using
 * the canvas's actual width.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Shapes;
using System;
using AlriTra.Helpers;
using AlriTra.Models;

namespace AlriTra.Views.Controls
{
    public sealed partial class ScheduleDayPreviewLane : UserControl
    {
        /// <summary>
        /// Both properties share one change callback, so setting either one rebuilds the whole
        /// lane.
        /// </summary>
        public static readonly DependencyProperty LaneProperty = DependencyProperty.Register(nameof(Lane),
            typeof(ScheduleDayLane), typeof(ScheduleDayPreviewLane), new PropertyMetadata(null, OnVisualPropertyChanged));
        public static readonly DependencyProperty HighlightRuleIdProperty = DependencyProperty.Register(nameof(HighlightRuleId),
            typeof(string), typeof(ScheduleDayPreviewLane), new PropertyMetadata(string.Empty, OnVisualPropertyChanged));

        public ScheduleDayPreviewLane()
        {
            InitializeComponent();
            // Positions depend on the canvas width, so a resize must redraw. Before layout
            // ActualWidth is zero and Redraw draws nothing, so Loaded also triggers a redraw.
            LaneCanvas.SizeChanged += (_, _) => Redraw();
            Loaded += (_, _) => Redraw();
        }

        public ScheduleDayLane Lane
        {
            get => (ScheduleDayLane)GetValue(LaneProperty);
            set => SetValue(LaneProperty, value);
        }

        public string HighlightRuleId
        {
            get => (string)GetValue(HighlightRuleIdProperty);
            set => SetValue(HighlightRuleIdProperty, value);
        }

        private static void OnVisualPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e) =>
            ((ScheduleDayPreviewLane)d).Redraw();

        private void Redraw()
        {
            if (LaneCanvas == null) return;
            // Clearing before the early return means a null lane or zero width leaves an empty
            // canvas rather than stale bars.
            LaneCanvas.Children.Clear();
            var lane = Lane;
            var width = LaneCanvas.ActualWidth;
            if (lane == null || width <= 0) return;
            // This reads the declared Height, not ActualHeight, so the canvas needs an explicit
            // Height; unset, it is NaN.
            var height = LaneCanvas.Height;
            var barHeight = TimelineGeometry.BarHeight(height);

            foreach (var (start, end) in lane.AllowedSegments)
            {
                var allowed = new Border
                {
                    Background = (Brush)Application.Current.Resources["AllowedHoursScreenWindowBrush"],
                    CornerRadius = new CornerRadius(5),
                    Height = barHeight
                };
                Canvas.SetTop(allowed, 4);
                TimelineGeometry.Place(allowed, start, end, width);
                LaneCanvas.Children.Add(allowed);
            }

            foreach (var bar in lane.BreakBars)
            {
                // Null ids on either side count as empty, so an id-less rule is highlighted when
                // HighlightRuleId is null or empty. The match is case-sensitive: rule "a" against
                // highlight "A" stays muted.
                var isHighlighted = string.Equals(bar.Rule.Id ?? string.Empty, HighlightRuleId ?? string.Empty, StringComparison.Ordinal);
                var border = new Border
                {
                    Background = (Brush)Application.Current.Resources[isHighlighted ? "ScheduleBreakBarBrush" : "ScheduleBreakBarMutedBrush"],
                    CornerRadius = new CornerRadius(5),
                    Height = barHeight
                };
                Canvas.SetTop(border, 4);
                TimelineGeometry.Place(border, bar.StartMinutes, bar.EndMinutes, width);
                ToolTipService.SetToolTip(border, bar.Tooltip);
                LaneCanvas.Children.Add(border);
            }

            foreach (var (start, end) in lane.OverlapSegments)
            {
                // The outline sits 2 px lower and 4 px shorter than the bars, with a 2 px floor:
                // barHeight 20 gives 16, barHeight 4 gives 2. It ignores hits so tooltips on the
                // break bars beneath still show.
                var overlap = new Border
                {
                    BorderBrush = (Brush)Application.Current.Resources["ScheduleOverlapBrush"],
                    BorderThickness = new Thickness(2),
                    CornerRadius = new CornerRadius(3),
                    Height = Math.Max(2, barHeight - 4),
                    IsHitTestVisible = false
                };
                Canvas.SetTop(overlap, 6);
                TimelineGeometry.Place(overlap, start, end, width);
                LaneCanvas.Children.Add(overlap);
            }

            if (!lane.IsToday) return;
            // Minutes since midnight, truncated: 14:37:50 gives 877. The marker moves only when
            // something triggers a redraw.
            var minutes = (int)DateTime.Now.TimeOfDay.TotalMinutes;
            var x = TimelineGeometry.XForMinutes(minutes, width);
            var line = new Rectangle { Width = 2, Height = height, Fill = (Brush)Application.Current.Resources["AllowedHoursNowBrush"], IsHitTestVisible = false };
            Canvas.SetLeft(line, x);
            LaneCanvas.Children.Add(line);
        }
    }
}
