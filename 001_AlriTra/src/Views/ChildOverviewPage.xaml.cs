/*
 * Code-behind for a WinUI page that binds to a view model taken from the app's service container
 * and handles visual behaviour the bindings don't cover. It plays a one-time entrance animation
 * for a day rail and for a weekly chart. It keeps a paged quest list from shrinking. It styles the
 * selected and available cards in a request-more-time dialog. View model property changes feed
 * both the animation gate and the card styling, and navigation connects the main window's
 * visibility to the view model. One button resets, themes and shows the dialog; cancel closes it,
 * and send closes it only when the submission reports no error.
 */
using System;
using System.ComponentModel;
using AlriTra.Helpers;
using AlriTra.ViewModels;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;

namespace AlriTra.Views;

/// <summary>
/// Child-facing landing page.
/// </summary>
public sealed partial class ChildOverviewPage : Page
{
    /// <summary>
    /// Each flag is set once its animation has played, so later property changes stop retrying it.
    /// Both flags are cleared on every navigation to the page.
    /// </summary>
    private bool _heroEntrancePlayed;
    private bool _weekEntrancePlayed;

    /// <summary>
    /// Initializes the overview page and binding context.
    /// </summary>
    public ChildOverviewPage()
    {
        // ViewModel is resolved before InitializeComponent, so the property is already set while
        // the markup is built.
        ViewModel = App.GetService<ChildOverviewViewModel>();
        InitializeComponent();
        DataContext = ViewModel;
        ViewModel.PropertyChanged += ViewModel_PropertyChanged;
        // Card brushes are looked up with the dialog as the resource scope, so they are recomputed
        // whenever the page's or the dialog's actual theme changes.
        ActualThemeChanged += (_, _) => UpdateRequestTypeCardBorders();
        RequestMoreTimeDialog.ActualThemeChanged += (_, _) => UpdateRequestTypeCardBorders();
        UpdateRequestTypeCardBorders();
    }

    /// <summary>
    /// Gets the child overview view model.
    /// </summary>
    public ChildOverviewViewModel ViewModel { get; }

    protected override void OnNavigatedTo(NavigationEventArgs e)
    {
        base.OnNavigatedTo(e);
        // Clearing the flags makes the animations replay on each visit. If the data is already
        // loaded they play right away; otherwise a later property change retries them.
        _heroEntrancePlayed = false;
        _weekEntrancePlayed = false;
        TryPlayEntrances();
        // The handler is attached here and detached in OnNavigatedFrom. The current visibility is
        // pushed at once rather than waiting for the next change.
        App.MainWindow.VisibilityChanged += OnWindowVisibilityChanged;
        ViewModel.SetWindowVisible(App.MainWindow.Visible);
    }

    protected override void OnNavigatedFrom(NavigationEventArgs e)
    {
        App.MainWindow.VisibilityChanged -= OnWindowVisibilityChanged;
        base.OnNavigatedFrom(e);
    }

    private void OnWindowVisibilityChanged(object sender, WindowVisibilityChangedEventArgs args)
    {
        ViewModel.SetWindowVisible(args.Visible);
    }

    private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Once both animations have played, loading and rail changes are no longer watched.
        if (!_heroEntrancePlayed || !_weekEntrancePlayed)
        {
            switch (e.PropertyName)
            {
                case nameof(ChildOverviewViewModel.IsLoading):
                case nameof(ChildOverviewViewModel.IsAllowanceLoading):
                case nameof(ChildOverviewViewModel.IsWeeklyUsageLoading):
                case nameof(ChildOverviewViewModel.RailLeftMinutes):
                case nameof(ChildOverviewViewModel.WeeklyAverageHours):
                    TryPlayEntrances();
                    break;
            }
        }

        // When paging turns off, the pinned MinHeight is dropped so the list can shrink to fit its
        // content.
        if (e.PropertyName == nameof(ChildOverviewViewModel.HasQuestPaging) && !ViewModel.HasQuestPaging)
        {
            ReleaseQuestListHeight();
        }

        // Any change to request type, scope or scope availability restyles all five dialog cards.
        switch (e.PropertyName)
        {
            case nameof(ChildOverviewViewModel.SelectedLimitType):
            case nameof(ChildOverviewViewModel.IsScreenTimeTypeSelected):
            case nameof(ChildOverviewViewModel.IsGameTimeTypeSelected):
            case nameof(ChildOverviewViewModel.IsWeeklyScopeAvailable):
            case nameof(ChildOverviewViewModel.SelectedScope):
            case nameof(ChildOverviewViewModel.IsDailyScopeAvailable):
            case nameof(ChildOverviewViewModel.IsBothScopeAvailable):
                UpdateRequestTypeCardBorders();
                break;
        }
    }

    private void TryPlayEntrances()
    {
        // Nothing plays while the page-level load is still running.
        if (ViewModel.IsLoading)
        {
            return;
        }

        if (!_heroEntrancePlayed && !ViewModel.IsAllowanceLoading)
        {
            // The rail animates only when its three segments add up to more than zero. For
            // example, 0 + 0 + 0 leaves the flag false, so a later RailLeftMinutes change retries
            // the animation.
            var railTotal = ViewModel.RailGamingMinutes + ViewModel.RailOtherMinutes + ViewModel.RailLeftMinutes;
            if (railTotal > 0)
            {
                _heroEntrancePlayed = true;
                HeroDayRail.PlayEntrance();
            }
        }

        // The chart needs at least one bar point before it animates.
        if (!_weekEntrancePlayed && !ViewModel.IsWeeklyUsageLoading && ViewModel.WeeklyBarPoints.Count > 0)
        {
            _weekEntrancePlayed = true;
            WeeklyChart.PlayEntrance();
        }
    }

    /// <summary>
    /// While paging with at least four quests, the list's MinHeight only ratchets upward to the
    /// tallest height seen, so a page with shorter quests does not make the layout jump.
    /// </summary>
    private void QuestList_SizeChanged(object sender, SizeChangedEventArgs e)
    {
        if (!ViewModel.HasQuestPaging || ViewModel.QuestPage.Count < 4)
        {
            return;
        }

        // A width change of more than half a pixel can rewrap text, so the pinned height is
        // released. After layout has run, it is re-pinned to the new actual height if the page
        // still holds exactly four quests. The first layout, from width 0, is excluded.
        if (e.PreviousSize.Width > 0 &&
            Math.Abs(e.NewSize.Width - e.PreviousSize.Width) > 0.5)
        {
            ReleaseQuestListHeight();
            DispatcherQueue.TryEnqueue(() =>
            {
                if (ViewModel.HasQuestPaging && ViewModel.QuestPage.Count == 4)
                {
                    QuestList.MinHeight = QuestList.ActualHeight;
                }
            });
            return;
        }

        // Heights only grow here; shrinking is handled by the release paths.
        if (e.NewSize.Height > QuestList.MinHeight)
        {
            QuestList.MinHeight = e.NewSize.Height;
        }
    }

    private void ReleaseQuestListHeight()
    {
        QuestList.MinHeight = 0;
    }

    private void RequestLimitTypeRadio_Changed(object sender, RoutedEventArgs e)
    {
        UpdateRequestTypeCardBorders();
    }

    private void RequestScopeRadio_Changed(object sender, RoutedEventArgs e)
    {
        UpdateRequestTypeCardBorders();
    }

    private async void RequestMoreTimeButton_Click(object sender, RoutedEventArgs e)
    {
        // The form is reset before the dialog is shown, so values from an earlier request do not
        // carry over.
        ViewModel.ResetRequestMoreTimeForm();
        RequestMoreTimeDialog.XamlRoot = XamlRoot;
        // The dialog is given the page's resolved theme explicitly; any value other than Dark or
        // Light falls back to Default.
        RequestMoreTimeDialog.RequestedTheme = ActualTheme switch
        {
            ElementTheme.Dark => ElementTheme.Dark,
            ElementTheme.Light => ElementTheme.Light,
            _ => ElementTheme.Default,
        };
        UpdateRequestTypeCardBorders();
        // Scope availability loads without being awaited while the dialog opens, and its property
        // changes restyle the scope cards when they arrive.
        _ = ViewModel.LoadScopeAvailabilityAsync();
        await RequestMoreTimeDialog.ShowAsync();
    }

    private void UpdateRequestTypeCardBorders()
    {
        var dialog = RequestMoreTimeDialog;
        // Every brush is resolved against the dialog so it follows the dialog's theme. The accent
        // border and accent text share one key.
        var accentBorder = ThemeResourceHelper.GetBrush("AppAccentPrimaryBrush", dialog);
        var accentFill = ThemeResourceHelper.GetBrush("AppBadgeBackgroundBrush", dialog);
        var surfaceBrush = ThemeResourceHelper.GetBrush("AppSurfaceBrush", dialog);
        var cardBorderBrush = ThemeResourceHelper.GetBrush("AppCardBorderBrush", dialog);
        var primaryText = ThemeResourceHelper.GetBrush("TextFillColorPrimaryBrush", dialog);
        var accentText = ThemeResourceHelper.GetBrush("AppAccentPrimaryBrush", dialog);

        ApplyRequestTypeCardStyle(
            ScreenTimeTypeCard,
            ScreenTimeTypeRadio,
            ViewModel.IsScreenTimeTypeSelected,
            accentBorder,
            accentFill,
            surfaceBrush,
            cardBorderBrush,
            primaryText,
            accentText);

        ApplyRequestTypeCardStyle(
            GameTimeTypeCard,
            GameTimeTypeRadio,
            ViewModel.IsGameTimeTypeSelected,
            accentBorder,
            accentFill,
            surfaceBrush,
            cardBorderBrush,
            primaryText,
            accentText);

        ApplyScopeCardStyle(
            DailyScopeCard,
            DailyScopeRadio,
            ViewModel.IsDailyScopeSelected,
            ViewModel.IsDailyScopeAvailable,
            accentBorder,
            accentFill,
            surfaceBrush,
            cardBorderBrush,
            primaryText,
            accentText);

        ApplyScopeCardStyle(
            WeeklyScopeCard,
            WeeklyScopeRadio,
            ViewModel.IsWeeklyScopeSelected,
            ViewModel.IsWeeklyScopeAvailable,
            accentBorder,
            accentFill,
            surfaceBrush,
            cardBorderBrush,
            primaryText,
            accentText);

        ApplyScopeCardStyle(
            BothScopeCard,
            BothScopeRadio,
            ViewModel.IsBothScopeSelected,
            ViewModel.IsBothScopeAvailable,
            accentBorder,
            accentFill,
            surfaceBrush,
            cardBorderBrush,
            primaryText,
            accentText);
    }

    /// <summary>
    /// An unavailable scope card is never highlighted, even when selected, and is drawn at half
    /// opacity; an available one is fully opaque.
    /// </summary>
    private static void ApplyScopeCardStyle(
        Border card,
        RadioButton radio,
        bool isSelected,
        bool isAvailable,
        Brush accentBorder,
        Brush accentFill,
        Brush surfaceBrush,
        Brush cardBorderBrush,
        Brush primaryText,
        Brush accentText)
    {
        ApplyRequestTypeCardStyle(
            card,
            radio,
            isSelected && isAvailable,
            accentBorder,
            accentFill,
            surfaceBrush,
            cardBorderBrush,
            primaryText,
            accentText);

        card.Opacity = isAvailable ? 1.0 : 0.5;
    }

    /// <summary>
    /// A selected card gets the accent fill, a 2-pixel accent border and accent radio text. Any
    /// other card gets the surface fill, a 1-pixel card border and primary text.
    /// </summary>
    private static void ApplyRequestTypeCardStyle(
        Border card,
        RadioButton radio,
        bool isSelected,
        Brush accentBorder,
        Brush accentFill,
        Brush surfaceBrush,
        Brush cardBorderBrush,
        Brush primaryText,
        Brush accentText)
    {
        if (isSelected)
        {
            card.Background = accentFill;
            card.BorderBrush = accentBorder;
            card.BorderThickness = new Thickness(2);
            radio.Foreground = accentText;
            return;
        }

        card.Background = surfaceBrush;
        card.BorderBrush = cardBorderBrush;
        card.BorderThickness = new Thickness(1);
        radio.Foreground = primaryText;
    }

    private void RequestMoreTimeCancel_Click(object sender, RoutedEventArgs e)
    {
        RequestMoreTimeDialog.Hide();
    }

    private async void RequestMoreTimeSend_Click(object sender, RoutedEventArgs e)
    {
        // The dialog stays open when the submission sets HasRequestError, so the user can see the
        // error and send again.
        await ViewModel.SubmitTimeRequestCommand.ExecuteAsync(null);
        if (!ViewModel.HasRequestError)
        {
            RequestMoreTimeDialog.Hide();
        }
    }
}
