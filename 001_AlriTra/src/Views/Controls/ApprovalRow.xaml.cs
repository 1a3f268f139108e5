/*
 * Shows one approval row bound to an item and to approve, deny and note-toggle commands, and
 * animates the row out according to the item's outcome. PlayExitAsync picks the wash for that
 * outcome, fades it in after the caller's delay, then awaits QuestMotion.LeaveAsync to fade and
 * drift the whole row. ResetExit hides both washes and resets their visuals, undoing the state
 * PlayExitAsync leaves behind.
 */
using System;
using System.Numerics;
using System.Threading.Tasks;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Hosting;
using AlriTra.Models;

namespace AlriTra.Views.Controls;

/// <summary>
/// A row awaiting a parent's decision. On exit the outcome's wash fades in and holds
/// for a beat. The row then fades out while drifting sideways. A denied row drifts
/// the opposite way from an approved one.
/// </summary>
public sealed partial class ApprovalRow : UserControl, IQuestListExit
{
    private const int WashMs = 120;
    private const int HoldMs = 400;
    private const int FadeMs = 180;
    /// <summary>
    /// Equals WashMs + HoldMs + FadeMs (120 + 400 + 180 = 700), the full length of an exit that
    /// shows a wash.
    /// </summary>
    public const int ExitMs = 700;
    private const float DriftPx = 24f;

    public ApprovalRowItem? Item
    {
        get => (ApprovalRowItem?)GetValue(ItemProperty);
        set => SetValue(ItemProperty, value);
    }
    public static readonly DependencyProperty ItemProperty =
        DependencyProperty.Register(nameof(Item), typeof(ApprovalRowItem), typeof(ApprovalRow), new PropertyMetadata(null));

    public System.Windows.Input.ICommand? ApproveCommand
    {
        get => (System.Windows.Input.ICommand?)GetValue(ApproveCommandProperty);
        set => SetValue(ApproveCommandProperty, value);
    }
    public static readonly DependencyProperty ApproveCommandProperty =
        DependencyProperty.Register(nameof(ApproveCommand), typeof(System.Windows.Input.ICommand), typeof(ApprovalRow), new PropertyMetadata(null));

    public System.Windows.Input.ICommand? DenyCommand
    {
        get => (System.Windows.Input.ICommand?)GetValue(DenyCommandProperty);
        set => SetValue(DenyCommandProperty, value);
    }
    public static readonly DependencyProperty DenyCommandProperty =
        DependencyProperty.Register(nameof(DenyCommand), typeof(System.Windows.Input.ICommand), typeof(ApprovalRow), new PropertyMetadata(null));

    public System.Windows.Input.ICommand? ToggleNoteCommand
    {
        get => (System.Windows.Input.ICommand?)GetValue(ToggleNoteCommandProperty);
        set => SetValue(ToggleNoteCommandProperty, value);
    }
    public static readonly DependencyProperty ToggleNoteCommandProperty =
        DependencyProperty.Register(nameof(ToggleNoteCommand), typeof(System.Windows.Input.ICommand), typeof(ApprovalRow), new PropertyMetadata(null));

    public ApprovalRow() => InitializeComponent();

    public async Task PlayExitAsync(TimeSpan delay)
    {
        // A null Item counts as None, so no wash is shown, the row leaves with no extra delay, and
        // it drifts in the positive direction.
        var outcome = Item?.Outcome ?? ApprovalOutcome.None;
        UIElement? wash = outcome switch
        {
            ApprovalOutcome.Approved => ApprovedWash,
            ApprovalOutcome.Denied => DeniedWash,
            _ => null,
        };

        if (wash is not null)
        {
            // Opacity is zeroed before the wash becomes visible so it does not appear at full
            // strength before the fade starts.
            ElementCompositionPreview.GetElementVisual(wash).Opacity = 0;
            wash.Visibility = Visibility.Visible;
            QuestMotion.FadeIn(wash, WashMs, (int)delay.TotalMilliseconds);
        }

        float drift = outcome == ApprovalOutcome.Denied ? -DriftPx : DriftPx;
        // wait out the wash and the hold before the content leaves
        var contentDelay = delay + TimeSpan.FromMilliseconds(wash is null ? 0 : WashMs + HoldMs);
        await QuestMotion.LeaveAsync(this, FadeMs, new Vector2(drift, 0), contentDelay);
    }

    // clear leftover wash
    public void ResetExit()
    {
        // Both washes are reset whatever the outcome, so leftovers from an earlier exit are
        // cleared too.
        foreach (var wash in new UIElement[] { ApprovedWash, DeniedWash })
        {
            QuestMotion.ResetVisual(wash);
            wash.Visibility = Visibility.Collapsed;
        }
    }
}
