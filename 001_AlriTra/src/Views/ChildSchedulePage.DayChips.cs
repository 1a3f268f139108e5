/*
 * Styles the schedule page's day toggle buttons and day chips whenever a template element gets a
 * new data context. Chips are styled once from IsActive. Each toggle button gets one
 * DayToggleBinding, held in a weak table keyed by the button. The binding subscribes to its
 * current item's PropertyChanged and restyles the button when IsSelected changes. Setting a new
 * item drops the old subscription, so a reused button follows only its latest item.
 */
using System;
using System.ComponentModel;
using System.Runtime.CompilerServices;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using AlriTra.Core.Helpers;
using AlriTra.Core.Models;
using AlriTra.Core.Services;
using AlriTra.Helpers;
using AlriTra.Models;
using AlriTra.Services;
using AlriTra.ViewModels;
using WinRT.Interop;

namespace AlriTra.Views;

public sealed partial class ChildSchedulePage : Page
{
    /// <summary>
    /// Attaches one binding per button without keeping the button alive; the entry can be collected
    /// along with its button.
    /// </summary>
    private static readonly ConditionalWeakTable<Button, DayToggleBinding> DayToggleBindings = new();

    // Day toggle button template: Tag, Content and automation name follow the item,
    // the look follows IsSelected.
    private void DayToggleButton_DataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
    {
        // A null context returns here, so the current binding and its subscription stay in place
        // until a non-null item arrives.
        if (sender is not Button button || args.NewValue == null)
        {
            return;
        }

        // The binding is created on the button's first change and reused afterwards; a non-toggle
        // item becomes null through the as-cast, which releases the subscription and clears Tag.
        DayToggleBindings.GetValue(button, b => new DayToggleBinding(b))
            .SetItem(args.NewValue as ScheduledBreakDayToggle);
    }

    // Day chip template: a Border holding a TextBlock, styled once from IsActive.
    private void DayChip_DataContextChanged(FrameworkElement sender, DataContextChangedEventArgs args)
    {
        if (sender is Border chip && chip.Child is TextBlock label && args.NewValue is ScheduledBreakDayChip item)
        {
            ApplyDayChip(chip, label, item);
        }
    }

    private static void ApplyDayChip(Border chip, TextBlock label, ScheduledBreakDayChip item)
    {
        if (item == null)
        {
            return;
        }

        label.Text = item.Label ?? string.Empty;
        chip.Background = ScheduleUiHelper.GetDayChipBackground(item.IsActive);
        label.FontWeight = ScheduleUiHelper.GetDayChipFontWeight(item.IsActive);
        label.Foreground = ScheduleUiHelper.GetDayChipForeground(item.IsActive);
    }

    private sealed class DayToggleBinding
    {
        /// <summary>
        /// Held weakly because the item's event keeps this binding reachable, and a strong
        /// reference would then keep the button alive too.
        /// </summary>
        private readonly WeakReference<Button> _button;
        private ScheduledBreakDayToggle _item;

        public DayToggleBinding(Button button)
        {
            _button = new WeakReference<Button>(button);
        }

        public void SetItem(ScheduledBreakDayToggle item)
        {
            // Unsubscribing first keeps the handler attached at most once, even when the same item
            // is set twice.
            Release();
            _item = item;
            if (item != null)
            {
                ((INotifyPropertyChanged)item).PropertyChanged += OnItemPropertyChanged;
            }

            // If the button is gone, the subscription just added is undone.
            if (!_button.TryGetTarget(out var button))
            {
                Release();
                return;
            }

            button.Tag = item;
            if (item == null)
            {
                return;
            }

            button.Content = item.Label;
            AutomationProperties.SetName(button, item.Label);
            ApplySelection(button, item.IsSelected);
        }

        public void Release()
        {
            if (_item != null)
            {
                ((INotifyPropertyChanged)_item).PropertyChanged -= OnItemPropertyChanged;
                _item = null;
            }
        }

        private void OnItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (!_button.TryGetTarget(out var button))
            {
                Release();
                return;
            }

            // A null or empty property name signals that every property may have changed, so it is
            // treated like an IsSelected change.
            if (sender is ScheduledBreakDayToggle toggle
                && (string.IsNullOrEmpty(e.PropertyName) || e.PropertyName == "IsSelected"))
            {
                ApplySelection(button, toggle.IsSelected);
            }
        }

        private static void ApplySelection(Button button, bool isSelected)
        {
            button.Background = ScheduleUiHelper.GetDayToggleBackground(isSelected);
            button.BorderBrush = ScheduleUiHelper.GetDayToggleBorder(isSelected);
            button.Foreground = ScheduleUiHelper.GetDayToggleForeground(isSelected);
            button.FontWeight = ScheduleUiHelper.GetDayToggleFontWeight(isSelected);
        }
    }
}
