/*
 * Collects a new family's name and time zone. On load, it fills the time zone picker from the
 * preset catalog around the detected system zone and preselects that zone. The name box enables
 * the primary button only when the name is not blank.
 */
using AlriTra.Core.Helpers.Time;
using AlriTra.Core.Services.Time;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace AlriTra.Views.Controls
{
    public sealed partial class CreateFamilyDialog : ContentDialog
    {
        public CreateFamilyDialog()
        {
            this.InitializeComponent();
        }

        public string FamilyName => NameBox.Text.Trim();
        /// <summary>
        /// Falls back to "UTC" when nothing is selected or the selected item is not a
        /// TimeZonePresetOption.
        /// </summary>
        public string TimeZoneId => (TimeZoneBox.SelectedItem as TimeZonePresetOption)?.Id ?? "UTC";

        private void CreateFamilyDialog_Loaded(object sender, RoutedEventArgs e)
        {
            var detection = new SystemTimeZoneDetector().Detect();
            // A blank detected id is replaced by "UTC" before the options are built and the
            // selection is matched.
            var detectedTimeZoneId = string.IsNullOrWhiteSpace(detection.CanonicalId) ? "UTC" : detection.CanonicalId;
            var options = TimeZonePresetCatalog.BuildOptions(detectedTimeZoneId);
            TimeZoneBox.ItemsSource = options;
            TimeZoneBox.SelectedItem = TimeZonePresetCatalog.FindOption(options, detectedTimeZoneId);
        }

        private void NameBox_TextChanged(object sender, Microsoft.UI.Xaml.Controls.TextChangedEventArgs e)
        {
            // Whitespace-only input keeps the button disabled, matching FamilyName, which trims
            // the text.
            IsPrimaryButtonEnabled = !string.IsNullOrWhiteSpace(NameBox.Text);
        }
    }
}
