/*
 * Keeps a schedule page's layout in step with its view model. On load it lays out the
 * break-reminders expander, starts the set-all-days template command when a template is set and
 * the command allows it, syncs the expander's open state, and then subscribes to property changes;
 * unload removes that subscription. Tab header clicks select pivot items, and retry and cadence
 * changes start commands without awaiting them.
 */
using AlriTra.Helpers;
using AlriTra.Services;
using AlriTra.ViewModels;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using CommunityToolkit.WinUI.Controls;

namespace AlriTra.Views;

/// <summary>
/// Full contextual weekly schedule editor for a child (Limits / Allowed hours tabs).
/// </summary>
public sealed partial class ChildSchedulePage : Page
{
    public ChildSchedulePage()
    {
        this.InitializeComponent();

        // Assigned in the constructor, so it is in place before the Loaded handler runs any view
        // model command.
        ViewModel.NavigationServiceInstance = AlriTra.Services.ParentalFlowNavigationService.Instance;
        ((WinUIEx.WindowEx)App.MainWindow).ExtendsContentIntoTitleBar = false;
    }

    private void OnPageLoaded(object sender, RoutedEventArgs e)
    {
        ApplyBreakRemindersLayout();
        if (!string.IsNullOrWhiteSpace(ViewModel.SetAllDaysTemplate) && ViewModel.ApplySetAllDaysTemplateCommand.CanExecute(null))
        {
            // The task is discarded, so loading continues without waiting for the template to be
            // applied.
            _ = ViewModel.ApplySetAllDaysTemplateCommand.ExecuteAsync(null);
        }

        ApplyBreakTimerExpanded();
        // Subscribed only after the first layout pass and removed on unload, so each Loaded and
        // Unloaded pair adds and removes one handler.
        ViewModel.PropertyChanged += OnViewModelPropertyChanged;
    }

    private void OnPageUnloaded(object sender, RoutedEventArgs e)
    {
        ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
    }

    private void OnViewModelPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        // IsSaving and BreakRemindersEnabled trigger a layout pass but are not read by
        // ApplyBreakRemindersLayout.
        if (e.PropertyName is nameof(ChildScheduleViewModel.BreakRemindersEnabled)
            or nameof(ChildScheduleViewModel.IsSaving)
            or nameof(ChildScheduleViewModel.IsLoading)
            or nameof(ChildScheduleViewModel.HasError)
            or nameof(ChildScheduleViewModel.ShowScheduleActions))
        {
            ApplyBreakRemindersLayout();
        }

        if (e.PropertyName is nameof(ChildScheduleViewModel.IsBreakTimerExpanded))
            ApplyBreakTimerExpanded();
    }

    private void OnBreakTimerTabHeaderClick(object sender, RoutedEventArgs e)
    {
        ViewModel.ToggleBreakTimerEditorCommand.Execute(null);
        // Syncs the expander right after the toggle; if the toggle also raises
        // IsBreakTimerExpanded, the handler applies the same values again.
        ApplyBreakTimerExpanded();
    }

    private void ApplyBreakTimerExpanded()
    {
        if (BreakTimerRemindersExpander is null)
            return;

        BreakTimerRemindersExpander.IsExpanded = ViewModel.IsBreakTimerExpanded;
        // The editor panel gets 8 units of top spacing only while expanded, otherwise no margin.
        BreakTimerEditorPanel.Margin = ViewModel.IsBreakTimerExpanded
            ? new Thickness(0, 8, 0, 0)
            : new Thickness(0);
    }

    /// <summary>Hides the reminders expander while loading, on error or when schedule actions are unavailable.</summary>
    private void ApplyBreakRemindersLayout()
    {
        if (BreakTimerRemindersExpander is null)
            return;

        // True when the Breaks control currently hosts BreaksTabContent; then the expander has no
        // side margin, otherwise 20 units on the left and right.
        var tabSelected = Breaks.Content == BreaksTabContent;

        // Any one of these conditions hides the expander and clears its margin.
        if (ViewModel.IsLoading || ViewModel.HasError || !ViewModel.ShowScheduleActions)
        {
            BreakTimerRemindersExpander.Visibility = Visibility.Collapsed;
            BreakTimerRemindersExpander.Margin = new Thickness(0);
            return;
        }

        BreakTimerRemindersExpander.Visibility = Visibility.Visible;
        BreakTimerRemindersExpander.Margin = tabSelected
            ? new Thickness(0, 0, 0, 10)
            : new Thickness(20, 0, 20, 10);
    }

    private void OnSchedulePivotSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
    }

    private void OnLimitsTabHeaderClick(object sender, RoutedEventArgs e)
    {
        // The selection is set directly; OnSchedulePivotSelectionChanged does not react to it.
        SchedulePivot.SelectedItem = LimitsTab;
    }

    private void OnAllowedHoursTabHeaderClick(object sender, RoutedEventArgs e)
    {
        SchedulePivot.SelectedItem = AllowedHoursTab;
    }

    private void OnBreaksTabHeaderClick(object sender, RoutedEventArgs e)
    {
        SchedulePivot.SelectedItem = BreaksTab;
    }

    private void OnRetry(object sender, RoutedEventArgs e)
    {
        if (ViewModel.RetryCommand.CanExecute(null))
            _ = ViewModel.RetryCommand.ExecuteAsync(null);
    }

    /// <summary>
    /// Applies the selected Set-all cadence after the combo commits (keeps current weekly minutes).
    /// </summary>
    private void OnSetAllCadenceComboClosed(object? sender, object e)
    {
        var cmd = ViewModel.ApplySetAllDaysTemplateCommand;
        if (!cmd.CanExecute(null))
            return;

        // Runs every time the combo closes, even with an unchanged selection, and uses the same
        // command the load handler starts.
        _ = cmd.ExecuteAsync(null);
    }
}
