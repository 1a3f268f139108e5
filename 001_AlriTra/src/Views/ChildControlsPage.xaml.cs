/*
 * Code-behind for a page that uses its view model as the data context, swaps between two break
 * panels with a pair of tab buttons, and opens dialogs that collect input before calling the view
 * model. One flag records the chosen tab, and a single styling method reads that flag to set both
 * panels and both buttons. The styling runs on first load, on each tab click and on each theme
 * change. Each dialog handler returns early on Cancel or unusable input, so the view model is
 * called only with a confirmed value.
 */
using AlriTra.ViewModels;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Colors = Microsoft.UI.Colors;

namespace AlriTra.Views
{
    public sealed partial class ChildControlsPage : Page
    {
        /// <summary>
        /// Shared by every instance as the background of whichever tab button is inactive.
        /// </summary>
        private static readonly Microsoft.UI.Xaml.Media.Brush TransparentBrush = new Microsoft.UI.Xaml.Media.SolidColorBrush(Colors.Transparent);

        public ChildControlsViewModel ViewModel
        {
            get;
        }

        /// <summary>
        /// Starts true, so the first styling pass shows the settings panel and highlights its
        /// button.
        /// </summary>
        private bool _isSettingsTabActive = true;

        public ChildControlsPage()
        {
            // Resolved from the app's service container, and assigned to DataContext before
            // InitializeComponent so bindings resolve against it from the start.
            ViewModel = App.GetService<ChildControlsViewModel>();
            DataContext = ViewModel;

            InitializeComponent();
            Loaded += OnPageLoaded;
            Unloaded += OnPageUnloaded;
            ActualThemeChanged += OnPageActualThemeChanged;
        }

        private void OnPageUnloaded(object sender, RoutedEventArgs e)
        {
            Unloaded -= OnPageUnloaded;
            ActualThemeChanged -= OnPageActualThemeChanged;
        }

        private void OnPageLoaded(object sender, RoutedEventArgs e)
        {
            // Detaches itself, so this styling call runs only on the first Loaded; later updates
            // come from tab clicks and theme changes.
            Loaded -= OnPageLoaded;
            ApplySegmentedTabStyles();
        }

        private void OnBreakSettingsTabClick(object sender, RoutedEventArgs e)
        {
            _isSettingsTabActive = true;
            ApplySegmentedTabStyles();
        }

        private void OnBreakWarningsTabClick(object sender, RoutedEventArgs e)
        {
            _isSettingsTabActive = false;
            ApplySegmentedTabStyles();
        }

        /// <summary>
        /// Brushes are looked up again on each theme change, because theme resources and the
        /// inactive opacity both depend on ActualTheme.
        /// </summary>
        private void OnPageActualThemeChanged(FrameworkElement sender, object args)
        {
            ApplySegmentedTabStyles();
        }

        /// <summary>
        /// Every visual property comes from the one flag, so exactly one panel is visible and one
        /// button is highlighted. For example, with the flag false in dark theme, the settings
        /// panel collapses and its button gets a transparent background, the inactive foreground
        /// and opacity 0.72, while the warnings button gets the pill brush and opacity 1.
        /// </summary>
        private void ApplySegmentedTabStyles()
        {
            var activeBackground = ResolveBrush("SegmentedControlActivePillBrush");
            var activeForeground = ResolveBrush("TextFillColorPrimaryBrush");
            var inactiveForeground = ResolveBrush("AppOnDarkChromeForegroundBrush");
            // Any theme other than Dark gets 0.58.
            var inactiveOpacity = ActualTheme == ElementTheme.Dark ? 0.72d : 0.58d;

            BreakSettingsPanel.Visibility = _isSettingsTabActive ? Visibility.Visible : Visibility.Collapsed;
            BreakWarningsPanel.Visibility = _isSettingsTabActive ? Visibility.Collapsed : Visibility.Visible;
            BreakSettingsTabBtn.Background = _isSettingsTabActive ? activeBackground : TransparentBrush;
            BreakSettingsTabBtn.Foreground = _isSettingsTabActive ? activeForeground : inactiveForeground;
            BreakSettingsTabBtn.Opacity = _isSettingsTabActive ? 1d : inactiveOpacity;
            BreakWarningsTabBtn.Background = _isSettingsTabActive ? TransparentBrush : activeBackground;
            BreakWarningsTabBtn.Foreground = _isSettingsTabActive ? inactiveForeground : activeForeground;
            BreakWarningsTabBtn.Opacity = _isSettingsTabActive ? inactiveOpacity : 1d;
        }

        /// <summary>
        /// Lookup is delegated to the helper, with this page passed as the context for the resource
        /// lookup.
        /// </summary>
        private Microsoft.UI.Xaml.Media.Brush ResolveBrush(string key)
        {
            return AlriTra.Helpers.ThemeResourceHelper.GetBrush(key, this);
        }

        private async void OnAddGameTimeClick(object sender, RoutedEventArgs e)
        {
            // Accepts 1 to 240 and starts at 15; the same setup appears in each add-time dialog.
            var nv = new NumberBox
            {
                Minimum = 1,
                Maximum = 240,
                Value = 15,
                SpinButtonPlacementMode = NumberBoxSpinButtonPlacementMode.Inline,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            var already = new ContentDialog
            {
                Title = "Add gaming time",
                Content = nv,
                PrimaryButtonText = "Add",
                CloseButtonText = "Cancel",
                DefaultButton = ContentDialogButton.Primary,
                XamlRoot = XamlRoot
            };
            var r = await already.ShowAsync();
            // A result other than Primary means the dialog was dismissed. NumberBox reports NaN
            // when its text is cleared.
            if (r != ContentDialogResult.Primary || double.IsNaN(nv.Value))
                return;

            // Math.Round uses round-half-to-even by default: 14.6 becomes 15, 2.5 becomes 2 and
            // 0.5 becomes 0, which the next check rejects.
            var sec = (int)Math.Round(nv.Value);
            if (sec < 1)
                return;

            await ViewModel.AddGameTimeFromDialogAsync(sec);
        }

        private async void OnPauseTimeBankClick(object sender, RoutedEventArgs e)
        {
            // MinDate keeps past days from being picked. Leaving the date empty shows the
            // placeholder and maps to a null end date.
            var datePicker = new CalendarDatePicker
            {
                PlaceholderText = "Until I resume it",
                MinDate = DateTimeOffset.Now.Date,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };

            var content = new StackPanel
            {
                Spacing = 12,
                Children =
                {
                    new TextBlock
                    {
                        Text = "Your child won't be able to spend saved minutes, for example while grounded. They can still earn minutes.",
                        TextWrapping = TextWrapping.Wrap,
                        FontSize = 14
                    },
                    new TextBlock
                    {
                        Text = "Paused through (optional)",
                        FontSize = 14
                    },
                    datePicker
                }
            };

            var dialog = new ContentDialog
            {
                Title = "Pause time bank",
                Content = content,
                PrimaryButtonText = "Pause",
                CloseButtonText = "Cancel",
                DefaultButton = ContentDialogButton.Primary,
                XamlRoot = XamlRoot
            };

            var result = await dialog.ShowAsync();
            if (result != ContentDialogResult.Primary)
                return;

            // Only the calendar day of the chosen DateTimeOffset is kept; with no pick, null is
            // passed.
            DateOnly? pausedUntil = datePicker.Date.HasValue
                ? DateOnly.FromDateTime(datePicker.Date.Value.Date)
                : null;

            await ViewModel.PauseTimeBankAsync(pausedUntil);
        }

        /// <summary>
        /// Same flow as the gaming-time handler, but the rounded value goes to the screen-time
        /// method.
        /// </summary>
        private async void OnAddScreenTimeClick(object sender, RoutedEventArgs e)
        {
            var nv = new NumberBox
            {
                Minimum = 1,
                Maximum = 240,
                Value = 15,
                SpinButtonPlacementMode = NumberBoxSpinButtonPlacementMode.Inline,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            var dialog = new ContentDialog
            {
                Title = "Add screen time",
                Content = nv,
                PrimaryButtonText = "Add",
                CloseButtonText = "Cancel",
                DefaultButton = ContentDialogButton.Primary,
                XamlRoot = XamlRoot
            };
            var result = await dialog.ShowAsync();
            if (result != ContentDialogResult.Primary || double.IsNaN(nv.Value))
                return;

            var sec = (int)Math.Round(nv.Value);
            if (sec < 1)
                return;

            await ViewModel.AddScreenTimeFromDialogAsync(sec);
        }

        private async void OnAddTimeClick(object sender, RoutedEventArgs e)
        {
            // The item order matters: the type is chosen from SelectedIndex further down, not from
            // the item text.
            var kindCombo = new ComboBox
            {
                HorizontalAlignment = HorizontalAlignment.Stretch,
                ItemsSource = new[] { "Screen time", "Gaming time" },
                SelectedIndex = 0
            };
            var nv = new NumberBox
            {
                Minimum = 1,
                Maximum = 240,
                Value = 15,
                SpinButtonPlacementMode = NumberBoxSpinButtonPlacementMode.Inline,
                HorizontalAlignment = HorizontalAlignment.Stretch
            };
            var content = new StackPanel
            {
                Spacing = 12,
                Children =
                {
                    new TextBlock { Text = "Type", FontSize = 14 },
                    kindCombo,
                    new TextBlock { Text = "Minutes", FontSize = 14 },
                    nv
                }
            };
            var dialog = new ContentDialog
            {
                Title = "Add time",
                Content = content,
                PrimaryButtonText = "Add",
                CloseButtonText = "Cancel",
                DefaultButton = ContentDialogButton.Primary,
                XamlRoot = XamlRoot
            };
            // Cancel is checked first, so the type choice is ignored unless the dialog is
            // confirmed.
            var result = await dialog.ShowAsync();
            if (result != ContentDialogResult.Primary || double.IsNaN(nv.Value))
                return;

            var sec = (int)Math.Round(nv.Value);
            if (sec < 1)
                return;

            // Index 0 is "Screen time"; any other index, which can only be 1 here, adds gaming
            // time.
            if (kindCombo.SelectedIndex == 0)
                await ViewModel.AddScreenTimeFromDialogAsync(sec);
            else
                await ViewModel.AddGameTimeFromDialogAsync(sec);
        }
    }
}
