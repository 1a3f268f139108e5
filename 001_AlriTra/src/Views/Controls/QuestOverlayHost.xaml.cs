using System.Numerics;
using System.Threading.Tasks;
using System.Windows.Input;
using AlriTra.Models;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Windows.Foundation;

namespace AlriTra.Views.Controls;

/// <summary>
/// The quest board's overlay: the turn-in confirmation, the "turned in" note and the approval
/// celebration, one at a time over a scrim. Dismissing the note or the celebration sends the
/// panel towards its fly target (the waiting list, the time bank) before the command runs.
/// </summary>
public sealed partial class QuestOverlayHost : UserControl
{
    private const int FlyMs = 320;

    public static readonly DependencyProperty ConfirmQuestProperty =
        DependencyProperty.Register(nameof(ConfirmQuest), typeof(ChildQuestRow), typeof(QuestOverlayHost),
            new PropertyMetadata(null, OnContentChanged));

    public static readonly DependencyProperty TurnedInQuestProperty =
        DependencyProperty.Register(nameof(TurnedInQuest), typeof(ChildQuestRow), typeof(QuestOverlayHost),
            new PropertyMetadata(null, OnContentChanged));

    public static readonly DependencyProperty CelebrationProperty =
        DependencyProperty.Register(nameof(Celebration), typeof(ApprovalCelebration), typeof(QuestOverlayHost),
            new PropertyMetadata(null, OnContentChanged));

    public static readonly DependencyProperty ConfirmCommandProperty = RegisterCommand(nameof(ConfirmCommand));
    public static readonly DependencyProperty CancelCommandProperty = RegisterCommand(nameof(CancelCommand));
    public static readonly DependencyProperty DismissTurnedInCommandProperty = RegisterCommand(nameof(DismissTurnedInCommand));
    public static readonly DependencyProperty DismissCelebrationCommandProperty = RegisterCommand(nameof(DismissCelebrationCommand));

    public static readonly DependencyProperty TurnedInFlyTargetProperty =
        DependencyProperty.Register(nameof(TurnedInFlyTarget), typeof(UIElement), typeof(QuestOverlayHost),
            new PropertyMetadata(null));

    public static readonly DependencyProperty CelebrationFlyTargetProperty =
        DependencyProperty.Register(nameof(CelebrationFlyTarget), typeof(UIElement), typeof(QuestOverlayHost),
            new PropertyMetadata(null));

    public static readonly DependencyProperty MaxPanelWidthProperty =
        DependencyProperty.Register(nameof(MaxPanelWidth), typeof(double), typeof(QuestOverlayHost),
            new PropertyMetadata(440.0));

    public QuestOverlayHost()
    {
        InitializeComponent();
    }

    public ChildQuestRow? ConfirmQuest { get => (ChildQuestRow?)GetValue(ConfirmQuestProperty); set => SetValue(ConfirmQuestProperty, value); }
    public ChildQuestRow? TurnedInQuest { get => (ChildQuestRow?)GetValue(TurnedInQuestProperty); set => SetValue(TurnedInQuestProperty, value); }
    public ApprovalCelebration? Celebration { get => (ApprovalCelebration?)GetValue(CelebrationProperty); set => SetValue(CelebrationProperty, value); }
    public ICommand? ConfirmCommand { get => (ICommand?)GetValue(ConfirmCommandProperty); set => SetValue(ConfirmCommandProperty, value); }
    public ICommand? CancelCommand { get => (ICommand?)GetValue(CancelCommandProperty); set => SetValue(CancelCommandProperty, value); }
    public ICommand? DismissTurnedInCommand { get => (ICommand?)GetValue(DismissTurnedInCommandProperty); set => SetValue(DismissTurnedInCommandProperty, value); }
    public ICommand? DismissCelebrationCommand { get => (ICommand?)GetValue(DismissCelebrationCommandProperty); set => SetValue(DismissCelebrationCommandProperty, value); }
    public UIElement? TurnedInFlyTarget { get => (UIElement?)GetValue(TurnedInFlyTargetProperty); set => SetValue(TurnedInFlyTargetProperty, value); }
    public UIElement? CelebrationFlyTarget { get => (UIElement?)GetValue(CelebrationFlyTargetProperty); set => SetValue(CelebrationFlyTargetProperty, value); }
    public double MaxPanelWidth { get => (double)GetValue(MaxPanelWidthProperty); set => SetValue(MaxPanelWidthProperty, value); }

    private static DependencyProperty RegisterCommand(string name) =>
        DependencyProperty.Register(name, typeof(ICommand), typeof(QuestOverlayHost), new PropertyMetadata(null));

    /// <summary>
    /// One panel at a time, confirmation first; the scrim shows while any of the three is set.
    /// </summary>
    private static void OnContentChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var host = (QuestOverlayHost)d;
        var confirm = host.ConfirmQuest is not null;
        var turnedIn = !confirm && host.TurnedInQuest is not null;
        var celebration = !confirm && !turnedIn && host.Celebration is not null;

        host.ConfirmPanel.Visibility = confirm ? Visibility.Visible : Visibility.Collapsed;
        host.TurnedInPanel.Visibility = turnedIn ? Visibility.Visible : Visibility.Collapsed;
        host.CelebrationPanel.Visibility = celebration ? Visibility.Visible : Visibility.Collapsed;
        host.Scrim.Visibility = confirm || turnedIn || celebration ? Visibility.Visible : Visibility.Collapsed;
    }

    private async void OnDismissTurnedInClick(object sender, RoutedEventArgs e)
    {
        await FlyToAsync(TurnedInFlyTarget);
        DismissTurnedInCommand?.Execute(null);
    }

    private async void OnDismissCelebrationClick(object sender, RoutedEventArgs e)
    {
        await FlyToAsync(CelebrationFlyTarget);
        DismissCelebrationCommand?.Execute(null);
    }

    /// <summary>
    /// Sends the panel's centre onto the target's centre while it fades; the panel is put back
    /// afterwards so the next overlay opens in place. The panel takes no clicks meanwhile, so a
    /// second click cannot dismiss twice.
    /// </summary>
    private async Task FlyToAsync(UIElement? target)
    {
        if (target is null || target.Visibility != Visibility.Visible)
        {
            return;
        }

        OverlayPanel.IsHitTestVisible = false;
        try
        {
            var targetCentre = target.TransformToVisual(OverlayPanel).TransformPoint(
                new Point(target.ActualSize.X / 2, target.ActualSize.Y / 2));
            var offset = new Vector2((float)targetCentre.X, (float)targetCentre.Y) - OverlayPanel.ActualSize / 2;
            await QuestMotion.LeaveAsync(OverlayPanel, FlyMs, offset, System.TimeSpan.Zero);
        }
        finally
        {
            QuestMotion.ResetVisual(OverlayPanel);
            OverlayPanel.IsHitTestVisible = true;
        }
    }
}
