/*
 * Code-behind for a child's schedule page. It takes its view model from App.GetService and sends
 * clicks, taps, toggles and flyout openings to that view model's methods and commands. Most
 * handlers find their target in the sender's Tag by pattern matching, and quietly do nothing when
 * the Tag is missing or of another type. Break editing runs through the view model: BeginEditBreak
 * opens a row, OpenEditorRow is the row that day presets and window removals act on, and Cancel or
 * Save closes it. The constructor's event subscriptions are removed again in the Unloaded handler.
 */
using System;
using System.Collections.Specialized;
using System.Linq;
using System.Threading.Tasks;
using FluentValidation;
using AlriTra.Core.Services.DTO.V2.Settings;
using AlriTra.Models;
using AlriTra.ViewModels;
using AlriTra.Views.Controls;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;

namespace AlriTra.Views;

public sealed partial class ChildSchedulePage : Page
{
    public ChildScheduleViewModel ViewModel { get; }

    public ChildSchedulePage()
    {
        // DataContext is set before InitializeComponent, so DataContext-based bindings in the
        // markup already see the view model when they are created.
        ViewModel = App.GetService<ChildScheduleViewModel>();
        DataContext = ViewModel;
        InitializeComponent();
        // Only later changes renumber the days; days already in the collection keep whatever Index
        // and TotalCount they had.
        ViewModel.Days.CollectionChanged += OnDaysCollectionChanged;
        ActualThemeChanged += OnSchedulePageActualThemeChanged;
        Unloaded += OnPageUnloaded;
    }

    private void OnPageUnloaded(object sender, RoutedEventArgs e)
    {
        // Removing all three handlers stops the view model's collection and this page's events
        // from keeping references to these handlers after the page unloads.
        Unloaded -= OnPageUnloaded;
        ActualThemeChanged -= OnSchedulePageActualThemeChanged;
        ViewModel.Days.CollectionChanged -= OnDaysCollectionChanged;
        ViewModel.StopClock();
    }

    /// <summary>
    /// Theme switches don't rebuild the day rows, so bump each day's render tick to redraw them.
    /// </summary>
    private void OnSchedulePageActualThemeChanged(FrameworkElement sender, object args)
    {
        foreach (var day in ViewModel.Days)
            day.BumpScheduleRowRenderTick();
    }

    private void OnDaysCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
        // Each change (add, remove, move or reset) renumbers the whole list. For example, if the
        // second of 7 days is removed, the remaining 6 get Index 0 to 5 and TotalCount 6.
        for (var i = 0; i < ViewModel.Days.Count; i++)
        {
            ViewModel.Days[i].Index = i;
            ViewModel.Days[i].TotalCount = ViewModel.Days.Count;
        }
    }

    private void AllowedHoursEditor_WindowsChanged(object sender, EventArgs e)
    {
        ViewModel.OnAllowedHoursChanged();
    }

    /// <summary>
    /// Both buttons only close the flyout; this handler does no other apply work.
    /// </summary>
    private void SetAllDaysFlyoutCancel_Click(object sender, RoutedEventArgs e) => SetAllDaysFlyout.Hide();
    private void SetAllDaysFlyoutApply_Click(object sender, RoutedEventArgs e) => SetAllDaysFlyout.Hide();

    /// <summary>
    /// The weekly preset menu is rebuilt each time it opens, one item per preset.
    /// </summary>
    private void WeeklyPresetFlyout_Opening(object sender, object e)
    {
        if (sender is not MenuFlyout flyout) return;

        // Clearing first keeps repeated openings from adding duplicate items, and lets the menu
        // match WeeklyPresets as it is at each opening.
        flyout.Items.Clear();

        if (ViewModel.WeeklyPresets.Count == 0)
        {
            // A disabled placeholder item keeps the menu from opening empty.
            flyout.Items.Add(new MenuFlyoutItem { Text = "No weekly presets yet", IsEnabled = false });

            return;
        }

        foreach (var preset in ViewModel.WeeklyPresets)
        {
            // Every item runs the same ApplyPresetCommand and passes its own preset as the
            // parameter.
            flyout.Items.Add(new MenuFlyoutItem
            {
                Text = preset.Name,
                Command = ViewModel.ApplyPresetCommand,
                CommandParameter = preset
            });
        }
    }

    /// <summary>
    /// Starts a break of the kind named in the clicked button's tag.
    /// </summary>
    private void AddScheduledBreakOfKind_Click(object sender, RoutedEventArgs e)
    {
        // The Tag must be a string. Any other Tag, including null, ignores the click.
        if (sender is not FrameworkElement { Tag: string kind })
            return;

        ViewModel.StartNewBreak(kind);
    }

    /// <summary>
    /// "+ Add break" always starts an "Other" break.
    /// </summary>
    private void AddBreakPrimary_Click(object sender, RoutedEventArgs e)
    {
        // This button always uses the fixed kind "Other", unlike the tagged buttons above.
        ViewModel.StartNewBreak("Other");
    }

    private void BreakRowExpand_Click(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement { Tag: ScheduledBreakRow row })
            ViewModel.ToggleBreakExpanded(row);
    }

    /// <summary>
    /// Clicking anywhere on a break card's header band expands/collapses it. Clicks that land
    /// on a button or toggle switch inside the header are left to that control.
    /// </summary>
    private void BreakRowHeader_Tapped(object sender, TappedRoutedEventArgs e)
    {
        if (sender is not FrameworkElement { Tag: ScheduledBreakRow row })
            return;

        // The tapped element's ancestors are checked up to the header itself, so a tap on an inner
        // button or switch does not also toggle the card.
        if (LandedOnAControl(e.OriginalSource as DependencyObject, (DependencyObject)sender))
            return;

        ViewModel.ToggleBreakExpanded(row);
        // Marking the tap handled stops it from bubbling to outer elements.
        e.Handled = true;
    }

    private static bool LandedOnAControl(DependencyObject source, DependencyObject stopAt)
    {
        // The walk goes from the tapped element through its visual parents and stops at stopAt or
        // at the tree's root. For example, a tap on a TextBlock inside a Button inside the header
        // reaches the Button and returns true.
        for (var current = source; current != null && !ReferenceEquals(current, stopAt);
             current = VisualTreeHelper.GetParent(current))
        {
            if (current is ButtonBase or ToggleSwitch)
                return true;
        }

        return false;
    }

    private void BreakDayToggle_Click(object sender, RoutedEventArgs e)
    {
        // The toggle object itself changes state here; no view-model method is called.
        if (sender is FrameworkElement { Tag: ScheduledBreakDayToggle toggle })
            toggle.IsSelected = !toggle.IsSelected;
    }

    private void BreakDayPreset_Click(object sender, RoutedEventArgs e)
    {
        // The Tag string must parse as a ScheduledBreakDayPreset value; otherwise the click is
        // ignored.
        if (sender is not FrameworkElement { Tag: string raw }
            || !Enum.TryParse<ScheduledBreakDayPreset>(raw, out var preset))
            return;

        // When no editor row is open, the null-conditional call makes this a no-op.
        ViewModel.OpenEditorRow?.ApplyDayPreset(preset);
    }

    private void BreakWindowAdd_Click(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement { Tag: ScheduledBreakRow row })
            row.AddWindowDraft();
    }

    private void BreakWindowRemove_Click(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement { Tag: ScheduledBreakWindowDraft draft })
            ViewModel.OpenEditorRow?.RemoveWindowDraft(draft);
    }

    /// <summary>
    /// Timeline body tap → jump to the Breaks tab and open that break's editor card. Matched
    /// by rule instance first, then by rule id.
    /// </summary>
    private void WeekOverview_BreakSelected(object sender, HouseRuleDTO rule)
    {
        // Matching by reference comes first. The Id match is used when the timeline holds a
        // different instance of the same rule.
        var row = ViewModel.ScheduledBreakRows.FirstOrDefault(r => ReferenceEquals(r.Rule, rule))
                  ?? ViewModel.ScheduledBreakRows.FirstOrDefault(r => r.Rule.Id == rule.Id);

        if (row == null)
            return;

        // The Breaks tab is selected before the editor opens, so the row is on the visible tab.
        ViewModel.SelectRulesTabCommand.Execute(RulesTab.Breaks);
        ViewModel.BeginEditBreak(row);

        // Once the Breaks tab has laid out, scroll the opened editor card into view.
        DispatcherQueue.TryEnqueue(() =>
        {
            // ContainerFromItem returns null if the row has no container yet; in that case nothing
            // scrolls.
            if (BreakRowsHost.ContainerFromItem(row) is FrameworkElement container)
                container.StartBringIntoView();
        });
    }

    private void WeekOverview_AllowedBandSelected(object sender, EventArgs e)
    {
        ViewModel.SelectRulesTabCommand.Execute(RulesTab.AllowedHours);
    }

    private void ReviewBreaks_Click(object sender, RoutedEventArgs e)
    {
        ViewModel.SelectRulesTabCommand.Execute(RulesTab.Breaks);
    }

    private void BreakEditCancel_Click(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement { Tag: ScheduledBreakRow row })
            ViewModel.CancelEditBreak(row);
    }

    private async void BreakEditSave_Click(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement { Tag: ScheduledBreakRow row })
            await ViewModel.SaveBreakEditAsync(row);
    }

    private void RulesTab_Click(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement { Tag: string raw }
            && Enum.TryParse<RulesTab>(raw, out var tab))
        {
            ViewModel.SelectRulesTabCommand.Execute(tab);
        }
    }

    /// <summary>
    /// Each enforcement summary line jumps to the Rules tab named in its tag.
    /// </summary>
    private void EnforcementSummaryLine_Click(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement { Tag: RulesTab tab })
            ViewModel.SelectRulesTabCommand.Execute(tab);
    }

    private void BreakRowEdit_Click(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement { Tag: ScheduledBreakRow row })
            ViewModel.BeginEditBreak(row);
    }

    private void BreakRowDuplicate_Click(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement { Tag: ScheduledBreakRow row })
            ViewModel.DuplicateBreak(row);
    }

    private async void BreakRowDelete_Click(object sender, RoutedEventArgs e)
    {
        // Deletion from the card always goes through the confirmation dialog below.
        if (sender is FrameworkElement { Tag: ScheduledBreakRow row })
            await ConfirmAndDeleteScheduledBreakAsync(row.Rule);
    }

    /// <summary>
    /// Skip/Enforce toggle on a pause card. Only commits when the switch state differs
    /// from the rule's current enabled state.
    /// </summary>
    private async void ScheduledInterruptionToggle_Toggled(object sender, RoutedEventArgs e)
    {
        if (sender is not ToggleSwitch { Tag: HouseRuleDTO rule } toggle)
            return;

        var desiredEnabled = toggle.IsOn;
        if (desiredEnabled == rule.Enabled)
            return; // No actual change — likely a visual-state sync

        // Only the rule is passed; the command decides the new enabled state from it.
        await ViewModel.ToggleScheduledInterruptionCommand.ExecuteAsync(rule);
    }

    private async Task ConfirmAndDeleteScheduledBreakAsync(HouseRuleDTO rule)
    {
        // DefaultButton is Close so the default action is Cancel. XamlRoot ties the dialog to this
        // page's visual tree, which WinUI needs before it can show a ContentDialog.
        var dialog = new ContentDialog
        {
            Title = "Delete this break?",
            Content = $"\"{rule.Title}\" will be removed from your break schedule. Family Link time bank limits and allowed hours are not changed.",
            PrimaryButtonText = "Delete",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close,
            XamlRoot = XamlRoot
        };

        var result = await dialog.ShowAsync();
        // Any result other than Primary, including dismissing with no button, leaves the rule
        // untouched.
        if (result != ContentDialogResult.Primary)
            return;

        try
        {
            // A failure is shown in a second dialog, so the exception does not escape the async
            // void click handler that called this method.
            await ViewModel.RemoveScheduledInterruptionRule(rule);
        }
        catch (Exception ex)
        {
            var errorDialog = new ContentDialog
            {
                Title = "Delete failed",
                Content = $"Could not delete the break: {ex.Message}",
                CloseButtonText = "OK",
                XamlRoot = XamlRoot
            };
            await errorDialog.ShowAsync();
        }
    }
}
