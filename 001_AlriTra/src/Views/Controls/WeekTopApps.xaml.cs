/*
 * Holds a weekly summary in a user control's bindable property, so markup can pass a
 * WeeklySummaryView in by data binding.
 */
using AlriTra.Models;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace AlriTra.Views.Controls
{
    public sealed partial class WeekTopApps : UserControl
    {
        public WeekTopApps()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The default is null, so the control must cope with having no summary until one is bound.
        /// </summary>
        public static readonly DependencyProperty SummaryProperty =
            DependencyProperty.Register(nameof(Summary), typeof(WeeklySummaryView), typeof(WeekTopApps), new PropertyMetadata(null));

        /// <summary>
        /// Reads and writes go through the property store, so code and bindings see the same value.
        /// </summary>
        public WeeklySummaryView Summary
        {
            get => (WeeklySummaryView)GetValue(SummaryProperty);
            set => SetValue(SummaryProperty, value);
        }
    }
}
