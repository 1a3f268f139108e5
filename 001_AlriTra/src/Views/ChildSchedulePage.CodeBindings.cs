/*
 * Connects the schedule page's controls to properties and commands on ViewModel in code.
 * ApplyScheduleBindings builds every binding through CreateBinding, which sets the binding source
 * to ViewModel directly instead of relying on DataContext. FindConverter supplies the
 * bool-to-visibility converter that all visibility bindings share. Each binding captures the
 * ViewModel instance it finds when it is created, so a ViewModel assigned later is not picked up
 * by bindings that already exist. Most bindings are OneWay, while commands and the template's
 * limit option lists are read once with OneTime.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Documents;
using AlriTra.Models;
using AlriTra.Views.Controls;

namespace AlriTra.Views
{
    public sealed partial class ChildSchedulePage : Page
    {
        /// <summary>
        /// Sets up all bindings for the page in one pass, grouped by section. It reads ViewModel
        /// and the converter resources, so both must be available before it is called.
        /// </summary>
        private void ApplyScheduleBindings()
        {
            // The converter is looked up once and reused by every visibility binding below, so all
            // of them depend on this one resource key.
            var boolToVisibility = FindConverter("BoolToVisibilityConverter");

            // Today and time bank
            TodayScreenUsedTextBlock.SetBinding(TextBlock.TextProperty, CreateBinding("TodayScreenUsedText"));
            TodayScreenLeftTextBlock.SetBinding(TextBlock.TextProperty, CreateBinding("TodayScreenLeftText"));
            // Both time-bank panels bind the same TimeBankUnavailable flag. Only this binding
            // passes "Invert" as the converter parameter, which is how the converter is asked to
            // map the opposite value, so the two panels show alternately.
            TimeBankPanel.SetBinding(UIElement.VisibilityProperty, CreateBinding("TimeBankUnavailable", BindingMode.OneWay, boolToVisibility, "Invert"));
            TimeBankUnavailablePanel.SetBinding(UIElement.VisibilityProperty, CreateBinding("TimeBankUnavailable", BindingMode.OneWay, boolToVisibility));
            TimeBankChipTextBlock.SetBinding(TextBlock.TextProperty, CreateBinding("TimeBankChipText"));

            // Save and revert
            SaveButton.SetBinding(ButtonBase.CommandProperty, CreateBinding("SaveCommand", BindingMode.OneTime));
            // Enablement is bound to CanSave separately from the command, so the button follows
            // whatever CanSave reports.
            SaveButton.SetBinding(Control.IsEnabledProperty, CreateBinding("CanSave"));
            RevertButton.SetBinding(ButtonBase.CommandProperty, CreateBinding("RevertCommand", BindingMode.OneTime));
            // Revert is only enabled while HasUnsavedChanges is true.
            RevertButton.SetBinding(Control.IsEnabledProperty, CreateBinding("HasUnsavedChanges"));

            // Set-all-days template
            ApplyTemplateButton.SetBinding(ButtonBase.CommandProperty, CreateBinding("ApplySetAllDaysTemplateCommand", BindingMode.OneTime));
            // These four combo boxes get the static DayScheduleItem.TimeWindowOptions list
            // assigned directly rather than bound. The list is set before the SelectedItem
            // bindings below, so the bound template value can be matched against existing items.
            TemplateGameWindowStartComboBox.ItemsSource = DayScheduleItem.TimeWindowOptions;
            TemplateGameWindowEndComboBox.ItemsSource = DayScheduleItem.TimeWindowOptions;
            TemplateScreenWindowStartComboBox.ItemsSource = DayScheduleItem.TimeWindowOptions;
            TemplateScreenWindowEndComboBox.ItemsSource = DayScheduleItem.TimeWindowOptions;
            // Dotted paths resolve through the SetAllDaysTemplate object on the view model.
            TemplateGameWindowStartComboBox.SetBinding(Selector.SelectedItemProperty, CreateBinding("SetAllDaysTemplate.GameTimeWindowStart"));
            TemplateGameWindowEndComboBox.SetBinding(Selector.SelectedItemProperty, CreateBinding("SetAllDaysTemplate.GameTimeWindowEnd"));
            // The limit option lists are OneTime, so they are read once when the binding is
            // created. The list is bound before SelectedItem on the next line so the selection has
            // items to match.
            TemplateGameLimitComboBox.SetBinding(ItemsControl.ItemsSourceProperty, CreateBinding("SetAllDaysTemplate.GameLimitOptions", BindingMode.OneTime));
            TemplateGameLimitComboBox.SetBinding(Selector.SelectedItemProperty, CreateBinding("SetAllDaysTemplate.GameTimeLimitOption"));
            TemplateScreenWindowStartComboBox.SetBinding(Selector.SelectedItemProperty, CreateBinding("SetAllDaysTemplate.ScreenTimeWindowStart"));
            TemplateScreenWindowEndComboBox.SetBinding(Selector.SelectedItemProperty, CreateBinding("SetAllDaysTemplate.ScreenTimeWindowEnd"));
            TemplateScreenLimitComboBox.SetBinding(ItemsControl.ItemsSourceProperty, CreateBinding("SetAllDaysTemplate.ScreenLimitOptions", BindingMode.OneTime));
            TemplateScreenLimitComboBox.SetBinding(Selector.SelectedItemProperty, CreateBinding("SetAllDaysTemplate.ScreenTimeLimitOption"));

            // Overview
            BindingOperations.SetBinding(PresetStatusRun, Run.TextProperty, CreateBinding("PresetScheduleStatusText"));
            // The "nothing upcoming" panel uses the same shared converter without a parameter, so
            // it shows when HasNoUpcomingBreaks is true.
            NoUpcomingBreaksPanel.SetBinding(UIElement.VisibilityProperty, CreateBinding("HasNoUpcomingBreaks", BindingMode.OneWay, boolToVisibility));
            NextUpTodayList.SetBinding(ItemsControl.ItemsSourceProperty, CreateBinding("NextUpToday"));
            EnforcementSummaryList.SetBinding(ItemsControl.ItemsSourceProperty, CreateBinding("EnforcementSummary"));

            // Master switch and editing state
            MasterLimitsToggle.SetBinding(ToggleSwitch.IsOnProperty, CreateBinding("MasterLimitsEnabled"));
            // IsScheduleEditingEnabled gates the master toggle and every editor below, so turning
            // it off makes the whole schedule read-only from the UI.
            MasterLimitsToggle.SetBinding(Control.IsEnabledProperty, CreateBinding("IsScheduleEditingEnabled"));
            // The timeline is gated through its own IsEditable property rather than IsEnabled.
            AllowedHoursTimelineControl.SetBinding(AllowedHoursTimeline.IsEditableProperty, CreateBinding("IsScheduleEditingEnabled"));
            AllowedHoursToggle.SetBinding(Control.IsEnabledProperty, CreateBinding("IsScheduleEditingEnabled"));
            DailyLimitsToggle.SetBinding(Control.IsEnabledProperty, CreateBinding("IsScheduleEditingEnabled"));
            WeeklyGameComboBox.SetBinding(Control.IsEnabledProperty, CreateBinding("IsScheduleEditingEnabled"));
            WeeklyScreenComboBox.SetBinding(Control.IsEnabledProperty, CreateBinding("IsScheduleEditingEnabled"));
            WeeklyAllowanceToggle.SetBinding(Control.IsEnabledProperty, CreateBinding("IsScheduleEditingEnabled"));

            // Tabs
            LimitsTabPanel.SetBinding(UIElement.VisibilityProperty, CreateBinding("IsLimitsTabSelected", BindingMode.OneWay, boolToVisibility));
            AllowedHoursTabPanel.SetBinding(UIElement.VisibilityProperty, CreateBinding("IsAllowedHoursTabSelected", BindingMode.OneWay, boolToVisibility));
            BreaksTabPanel.SetBinding(UIElement.VisibilityProperty, CreateBinding("IsBreaksTabSelected", BindingMode.OneWay, boolToVisibility));

            // Breaks
            DraftBreaksList.SetBinding(ItemsControl.ItemsSourceProperty, CreateBinding("DraftBreaks"));
            ScheduledBreaksPanel.SetBinding(UIElement.VisibilityProperty, CreateBinding("HasScheduledBreaks", BindingMode.OneWay, boolToVisibility));
            BreakTimerSection.SetBinding(UIElement.VisibilityProperty, CreateBinding("ShowBreakTimerInBreaksTab", BindingMode.OneWay, boolToVisibility));
            BreakTimerEditorPanel.SetBinding(UIElement.VisibilityProperty, CreateBinding("IsBreakTimerExpanded", BindingMode.OneWay, boolToVisibility));
            ToggleBreakTimerButton.SetBinding(ButtonBase.CommandProperty, CreateBinding("ToggleBreakTimerEditorCommand", BindingMode.OneTime));
            BreakTimerSummaryTextBlock.SetBinding(TextBlock.TextProperty, CreateBinding("BreakTimerSummaryText"));
            BreakTimerChildHintTextBlock.SetBinding(TextBlock.TextProperty, CreateBinding("BreakTimerChildHintText"));

            // Allowed hours
            AllowedHoursTimelineControl.SetBinding(AllowedHoursTimeline.WindowCapProperty, CreateBinding("AllowedHoursWindowCap"));
            AllowedHoursTimelineControl.SetBinding(AllowedHoursTimeline.TodayProperty, CreateBinding("PolicyToday"));
            AllowedHoursEnforcementTextBlock.SetBinding(TextBlock.TextProperty, CreateBinding("AllowedHoursEnforcementText"));
            AllowedHoursToggle.SetBinding(ToggleSwitch.IsOnProperty, CreateBinding("AllowedHoursEnabled"));

            // Daily limits
            DailyEnforcementTextBlock.SetBinding(TextBlock.TextProperty, CreateBinding("DailyEnforcementText"));
            DailyLimitsToggle.SetBinding(ToggleSwitch.IsOnProperty, CreateBinding("DailyLimitsEnabled"));

            // Weekly allowance
            WeeklyAllowanceErrorPanel.SetBinding(UIElement.VisibilityProperty, CreateBinding("HasWeeklyAllowanceError", BindingMode.OneWay, boolToVisibility));
            // Unlike the template limit lists, the weekly option lists are bound OneWay, so a
            // replaced list reaches the combo box. ItemsSource is bound before SelectedItem, as in
            // the template section.
            WeeklyGameComboBox.SetBinding(ItemsControl.ItemsSourceProperty, CreateBinding("WeeklyGameOptions"));
            WeeklyGameComboBox.SetBinding(Selector.SelectedItemProperty, CreateBinding("WeeklyGameOption"));
            WeeklyScreenComboBox.SetBinding(ItemsControl.ItemsSourceProperty, CreateBinding("WeeklyScreenOptions"));
            WeeklyScreenComboBox.SetBinding(Selector.SelectedItemProperty, CreateBinding("WeeklyScreenOption"));
            WeeklyEnforcementTextBlock.SetBinding(TextBlock.TextProperty, CreateBinding("WeeklyEnforcementText"));
            WeeklyAllowanceToggle.SetBinding(ToggleSwitch.IsOnProperty, CreateBinding("WeeklyAllowanceEnabled"));

            ScheduledBreakCountTextBlock.SetBinding(TextBlock.TextProperty, CreateBinding("ScheduledBreakCount"));
            // The error text is bound like any other text, so clearing ErrorMessage in the view
            // model clears the visible message.
            ErrorMessageTextBlock.SetBinding(TextBlock.TextProperty, CreateBinding("ErrorMessage"));
        }

        /// <summary>
        /// Returns a new Binding on each call, sourced from ViewModel. It defaults to OneWay with
        /// no converter, so for example CreateBinding("CanSave") is a plain one-way read of
        /// ViewModel.CanSave.
        /// </summary>
        private Binding CreateBinding(string path, BindingMode mode = BindingMode.OneWay, IValueConverter converter = null, object parameter = null)
        {
            return new Binding
            {
                Source = ViewModel,
                Path = new PropertyPath(path),
                Mode = mode,
                Converter = converter,
                ConverterParameter = parameter
            };
        }

        /// <summary>
        /// Resolves a converter by key, checking the page's own resources first.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            // A converter defined in the page's resources takes precedence over an
            // application-wide one with the same key.
            if (Resources.TryGetValue(key, out var local))
            {
                // The cast throws InvalidCastException if the resource under this key is not an
                // IValueConverter.
                return (IValueConverter)local;
            }
            // Falls back to the application-level dictionary when the page does not define the
            // key.
            return (IValueConverter)Application.Current.Resources[key];
        }
    }
}
