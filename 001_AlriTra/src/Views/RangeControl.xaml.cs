/*
 * A WinUI user control that exposes three string dependency properties (start time, end time,
 * weekday), each defaulting to null, so markup can set or bind them.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace AlriTra.Views
{
    public sealed partial class RangeControl : UserControl
    {
        /// <summary>
        /// Registering these as dependency properties rather than plain fields lets data binding
        /// and styles supply the values.
        /// </summary>
        public static readonly DependencyProperty StartTimeProperty =
            DependencyProperty.Register(nameof(StartTime), typeof(string), typeof(RangeControl), new PropertyMetadata(null));
        public static readonly DependencyProperty EndTimeProperty =
            DependencyProperty.Register(nameof(EndTime), typeof(string), typeof(RangeControl), new PropertyMetadata(null));
        public static readonly DependencyProperty WeekdayProperty =
            DependencyProperty.Register(nameof(Weekday), typeof(string), typeof(RangeControl), new PropertyMetadata(null));
        public RangeControl()
        {
            // Loads the control's XAML, so it must run before any named elements are used.
            InitializeComponent();
        }
        public string StartTime
        {
            // Reads through GetValue, so values set by a binding are what callers see.
            get => (string)GetValue(StartTimeProperty);
            set => SetValue(StartTimeProperty, value);
        }
        public string EndTime
        {
            get => (string)GetValue(EndTimeProperty);
            set => SetValue(EndTimeProperty, value);
        }
        public string Weekday
        {
            get => (string)GetValue(WeekdayProperty);
            set => SetValue(WeekdayProperty, value);
        }
    }
}
