/*
 * Code-behind for the schedule page. It builds a ChildScheduleViewModel from the navigation
 * parameter and services, and turns UI events into changes on ScheduledBreakRow items or into
 * ViewModel commands. Handlers find their row through the sender's Tag, its DataContext or a
 * visual-tree ancestor. Removing, confirming, toggling the phone switch and choosing a category
 * call SaveCommand at once. Category removals from the flyout are only staged and are saved when
 * the flyout closes. The time editors rebuild a row's start or end TimeSpan one field at a time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Models;
using AlriTra.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Input;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;

namespace AlriTra.Views;

/// <summary>
/// A caregiver page that lets them view and edit the access schedule configured for a specific child.
/// </summary>
public sealed partial class ChildSchedulePage : Page
{
  /// <summary>
  /// Assigned once in the constructor; every handler and the ChangesApplied accessors rely on it
  /// being set.
  /// </summary>
  public ChildScheduleViewModel ViewModel { get; }

  /// <summary>
  /// Parameterless path: gets the parameter from the navigation service and IScheduleData from the
  /// service container.
  /// </summary>
  public ChildSchedulePage()
    : this(ResolveParameter(), App.Current.Services.GetRequiredService<IScheduleData>())
  {
  }

  /// <summary>
  /// The "as" cast yields null when the navigation parameter is missing or has another type, and
  /// that null is passed on to the ViewModel.
  /// </summary>
  private static ScheduleDialogHostParameter? ResolveParameter()
    => App.Current.Services.GetRequiredService<INavigationService>().Parameter
       as ScheduleDialogHostParameter;

  /// <summary>
  /// Allows injecting the schedule data and shell host. A null shellHost falls back to the
  /// container, while a null scheduleData is passed to the ViewModel unchanged.
  /// </summary>
  internal ChildSchedulePage(ScheduleDialogHostParameter? parameter, IScheduleData? scheduleData = null, IShellHost? shellHost = null)
  {
    // Must run before AddCategoryComboBox is touched, because that named element is created here.
    InitializeComponent();
    ViewModel = new ChildScheduleViewModel(parameter, scheduleData, shellHost ?? App.Current.Services.GetRequiredService<IShellHost>());

    AddCategoryComboBox.Tag = "AvailableCategories";
    // The combo box binds against the page ViewModel rather than against a row.
    AddCategoryComboBox.DataContext = ViewModel;
  }

  #region Events forwarded to the ViewModel.

  /// <summary>
  /// The accessors attach and detach handlers directly on the ViewModel's event, so the page keeps
  /// no subscriber list of its own.
  /// </summary>
  public event EventHandler? ChangesApplied
  {
    add    => ViewModel.ChangesApplied += value;
    remove => ViewModel.ChangesApplied -= value;
  }

  #endregion

  #region Event handlers

  /// <summary>
  /// Hover highlight: swaps the background of the Border's child control for a brush from the page
  /// resources, and the exit handler below restores the card brush.
  /// </summary>
  private void OnScheduleRowPointerEntered(object sender, PointerRoutedEventArgs e)
  {
    if (sender is Border border && border.Child is Control control)
    {
      control.Background = (Microsoft.UI.Xaml.Media.Brush)Resources["AppCardBackgroundHighlightedBrush"];
    }
  }

  private void OnScheduleRowPointerExited(object sender, PointerRoutedEventArgs e)
  {
    if (sender is Border border && border.Child is Control control)
    {
      control.Background = (Microsoft.UI.Xaml.Media.Brush)Resources["CardBackgroundBrush"];
    }
  }

  /// <summary>
  /// Removal is saved immediately; no separate confirm step follows.
  /// </summary>
  private void OnRemoveBreakButtonClicked(object sender, RoutedEventArgs e)
  {
    if (sender is Button { Tag: ScheduledBreakRow row })
    {
      ViewModel.RemoveRowCommand.Execute(row);
      ViewModel.SaveCommand.Execute(null);
    }
  }

  private void OnCancelAddClicked(object sender, RoutedEventArgs e)
  {
    ViewModel.CancelAddCommand.Execute(null);
  }

  private void OnConfirmAddClicked(object sender, RoutedEventArgs e)
  {
    // The guard keeps SaveCommand from running when the pending addition cannot be confirmed.
    if (!ViewModel.ConfirmAddCommand.CanExecute(null))
      return;
    ViewModel.ConfirmAddCommand.Execute(null);
    ViewModel.SaveCommand.Execute(null);
  }

  private void OnEditButtonClicked(object sender, RoutedEventArgs e)
  {
    if (sender is Button { Tag: ScheduledBreakRow row })
    {
      // Only flips the row's edit mode; nothing is saved here.
      row.IsEditing = !row.IsEditing;
    }
  }

  private void OnEditStartHourChanged(Microsoft.UI.Xaml.Controls.NumberBox sender, Microsoft.UI.Xaml.Controls.NumberBoxValueChangedEventArgs args)
  {
    if (sender.DataContext is not ScheduledBreakRow row) return;
    // An empty NumberBox reports NaN, which becomes hour 0. The (int) cast truncates, so 7.9
    // becomes 7.
    var hours = double.IsNaN(args.NewValue) ? 0 : args.NewValue;
    var currentMinutes = (window: row.ScheduleWindow, window_end: row.ScheduleWindowEnd);
    // A MinValue start paired with a MaxValue end is replaced on the first edit by a 21:00 start
    // and a 00:00 end. For example, entering hour 8 gives a start of 08:00, keeping the 0 minutes
    // of 21:00, and an end of 00:00.
    if (currentMinutes.window == TimeSpan.MinValue && currentMinutes.window_end == TimeSpan.MaxValue)
    {
      currentMinutes = (TimeSpan.FromMinutes(21 * 60), TimeSpan.Zero);
      row.ScheduleWindowEnd = currentMinutes.window_end;
    }
    row.ScheduleWindow = new TimeSpan((int)hours, currentMinutes.window.Minutes, 0);
  }

  private void OnEditStartMinuteChanged(Microsoft.UI.Xaml.Controls.NumberBox sender, Microsoft.UI.Xaml.Controls.NumberBoxValueChangedEventArgs args)
  {
    if (sender.DataContext is not ScheduledBreakRow row) return;
    var minutes = double.IsNaN(args.NewValue) ? 0 : args.NewValue;
    var currentMinutes = (window: row.ScheduleWindow, window_end: row.ScheduleWindowEnd);
    if (currentMinutes.window == TimeSpan.MinValue && currentMinutes.window_end == TimeSpan.MaxValue)
    {
      currentMinutes = (TimeSpan.FromMinutes(21 * 60), TimeSpan.Zero);
      row.ScheduleWindowEnd = currentMinutes.window_end;
    }
    // Keeps the current hour. For example, a start of 21:00 with minutes 30 becomes 21:30.
    row.ScheduleWindow = new TimeSpan(currentMinutes.window.Hours, (int)minutes, 0);
  }

  private void OnEditEndHourChanged(Microsoft.UI.Xaml.Controls.NumberBox sender, Microsoft.UI.Xaml.Controls.NumberBoxValueChangedEventArgs args)
  {
    if (sender.DataContext is not ScheduledBreakRow row) return;
    var hours = double.IsNaN(args.NewValue) ? 0 : args.NewValue;
    // This tuple lists the end first, so the default pair below sets the end to 00:00 and the
    // start to 21:00, the same defaults the start editors use.
    var currentMinutes = (window_end: row.ScheduleWindowEnd, window: row.ScheduleWindow);
    if (currentMinutes.window == TimeSpan.MinValue && currentMinutes.window_end == TimeSpan.MaxValue)
    {
      currentMinutes = (TimeSpan.Zero, TimeSpan.FromMinutes(21 * 60));
      row.ScheduleWindow = currentMinutes.window;
    }
    row.ScheduleWindowEnd = new TimeSpan((int)hours, currentMinutes.window_end.Minutes, 0);
  }

  private void OnEditEndMinuteChanged(Microsoft.UI.Xaml.Controls.NumberBox sender, Microsoft.UI.Xaml.Controls.NumberBoxValueChangedEventArgs args)
  {
    if (sender.DataContext is not ScheduledBreakRow row) return;
    var minutes = double.IsNaN(args.NewValue) ? 0 : args.NewValue;
    var currentMinutes = (window_end: row.ScheduleWindowEnd, window: row.ScheduleWindow);
    if (currentMinutes.window == TimeSpan.MinValue && currentMinutes.window_end == TimeSpan.MaxValue)
    {
      currentMinutes = (TimeSpan.Zero, TimeSpan.FromMinutes(21 * 60));
      row.ScheduleWindow = currentMinutes.window;
    }
    // Keeps the end hour. For example, an end of 06:00 with minutes 15 becomes 06:15.
    row.ScheduleWindowEnd = new TimeSpan(currentMinutes.window_end.Hours, (int)minutes, 0);
  }

  private void OnToggleDayChip(object sender, RoutedEventArgs e)
  {
    // The chip's text is matched against either the short or the full name of each eligible day. A
    // chip without a parent row or a matching day is ignored.
    if (sender is ToggleButton toggleButton && FindParentRow(toggleButton) is { } row &&
        ScheduleRowDayPreset.EligibleDays.FirstOrDefault(d => d.Short == (string)toggleButton.Content ||
          d.Full == (string)toggleButton.Content) is { } day)
    {
      // A null IsChecked counts as unchecked, so the day is removed.
      if (toggleButton.IsChecked == true)
        row.WithDay(day.Day);
      else
        row.WithoutDay(day.Day);
    }
  }

  /// <summary>
  /// Walks upward starting at the parent, so the element's own DataContext is not checked. Returns
  /// the nearest row found, or null when the root is reached without one.
  /// </summary>
  private static ScheduledBreakRow? FindParentRow(DependencyObject element)
  {
    for (var parent = VisualTreeHelper.GetParent(element); parent is not null; parent = VisualTreeHelper.GetParent(parent))
    {
      if (parent is FrameworkElement { DataContext: ScheduledBreakRow row })
        return row;
    }
    return null;
  }

  private void OnSelectEveryDayPreset(object sender, RoutedEventArgs e)
  {
    if (sender is Button { Tag: ScheduledBreakRow row })
      row.WithEveryDayPreset();
  }

  private void OnSelectWeekdaysPreset(object sender, RoutedEventArgs e)
  {
    if (sender is Button { Tag: ScheduledBreakRow row })
      row.WithWeekdaysPreset();
  }

  private void OnSelectWeekendPreset(object sender, RoutedEventArgs e)
  {
    if (sender is Button { Tag: ScheduledBreakRow row })
      row.WithWeekendPreset();
  }

  private void OnPhoneToggled(object sender, RoutedEventArgs e)
  {
    if (sender is ToggleSwitch { DataContext: ScheduledBreakRow row } toggle)
    {
      // Switching on makes the future list every available category not currently allowed;
      // switching off makes the allowed list every available category not in the future list. For
      // example, with available {A,B,C} and allowed {A}, switching on gives a future list of
      // {B,C}.
      if (toggle.IsOn)
        row.AllowedCategoriesFuture = ViewModel.AvailableCategories.Where(c => !row.AllowedCategories.Contains(c)).ToList();
      else
        row.AllowedCategories = ViewModel.AvailableCategories.Where(c => !row.AllowedCategoriesFuture.Contains(c)).ToList();

      ViewModel.SaveCommand.Execute(null);
    }
  }

  private void OnSelectCategoryClicked(object? sender, SelectionChangedEventArgs e)
  {
    if (sender is ComboBox { Tag: ScheduledBreakRow row, SelectedItem: string selected })
    {
      // Cancels any pending future clear before the category is blacklisted, then saves.
      row.CancelPendingFutureClear();
      row.BlacklistCategory(selected);
      ViewModel.SaveCommand.Execute(null);
    }
  }

  private void OnCategoryFlyoutOpening(object sender, object e)
  {
    if (sender is not MenuFlyout { Target: FrameworkElement { Tag: ScheduledBreakRow row } } flyout)
      return;

    // Relies on the menu layout: index 0 holds the future categories and index 2 the current ones.
    // The count checks skip a menu that is too short.
    if (flyout.Items.Count > 0 && flyout.Items[0] is MenuFlyoutSubItem futureItem)
      FillCategorySubItem(futureItem, row, row.AllowedCategoriesFuture, OnRemoveCategoryFutureChip);
    if (flyout.Items.Count > 2 && flyout.Items[2] is MenuFlyoutSubItem categoryItem)
      FillCategorySubItem(categoryItem, row, row.AllowedCategories, OnRemoveCategoryChip);
  }

  private static void FillCategorySubItem(MenuFlyoutSubItem subItem, ScheduledBreakRow row, IEnumerable<string> categories, RoutedEventHandler onClick)
  {
    // The sub-items are rebuilt on every opening so they reflect the row's current lists. Clearing
    // first prevents duplicate entries.
    subItem.Items.Clear();
    foreach (var category in categories)
    {
      // Tagging each item with its row lets the click handlers find the row without a tree walk.
      var item = new MenuFlyoutItem { Text = category, Tag = row, Padding = new Thickness(10, 4, 10, 4), MinWidth = 0 };
      item.Click += onClick;
      subItem.Items.Add(item);
    }
  }

  private void OnRemoveCategoryChip(object sender, RoutedEventArgs e)
  {
    // Stage only; persist when the flyout closes.
    if (sender is MenuFlyoutItem { Tag: ScheduledBreakRow row } item)
    {
      row.CancelPendingFutureClear();
      // Assigns a new filtered list, which drops every entry equal to the clicked text.
      row.AllowedCategories = row.AllowedCategories.Where(c => c != (string)item.Text).ToList();
    }
  }

  private void OnRemoveCategoryFutureChip(object sender, RoutedEventArgs e)
  {
    // Only staged; the flyout-closed handler saves.
    if (sender is MenuFlyoutItem { Tag: ScheduledBreakRow row } item)
      row.AllowedCategoriesFuture = row.AllowedCategoriesFuture.Where(c => c != (string)item.Text).ToList();
  }

  private void OnCategoryFlyoutClosed(object sender, object e)
  {
    // When the flyout closes, persist any accumulated selection changes.
    if (sender is MenuFlyout { Target: FrameworkElement { Tag: ScheduledBreakRow row } })
    {
      // A pending future clear is cancelled before saving, as in the other category paths.
      row.CancelPendingFutureClear();
      ViewModel.SaveCommand.Execute(null);
    }
  }

  private void OnRemoveDenyAppChip(object sender, RoutedEventArgs e)
  {
    if (sender is MenuFlyoutItem { Tag: ScheduledBreakRow row } item)
    {
      // Removes every matching executable; this handler does not save.
      row.DisallowedExecutables = row.DisallowedExecutables.Where(app => app != (string)item.Text).ToList();
    }
  }

  private void OnAddCategoryClicked(object sender, RoutedEventArgs e)
  {
    // Reuses the selection handler with synthetic arguments. That handler reads the sender's Tag
    // and SelectedItem, not these arguments.
    OnSelectCategoryClicked(AddCategoryComboBox, new SelectionChangedEventArgs(new List<object?>(), new List<object?> { AddCategoryComboBox.SelectedItem }));
  }

  #endregion
}
