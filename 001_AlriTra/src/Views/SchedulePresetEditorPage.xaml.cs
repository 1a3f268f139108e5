/*
 * Code-behind for a schedule preset editor: it gets its view model from the app's services, hides
 * the weekly allowance column for non-weekly presets, marks the model dirty when allowed-hour
 * windows change, and cancels back navigation while changes are unsaved so the view model can ask
 * about discarding.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Models.SchedulePresets;
using AlriTra.ViewModels;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using System;
using Windows.System;
using AlriTra.Helpers;
using AlriTra.Models;

namespace AlriTra.Views;

public sealed partial class SchedulePresetEditorPage : Page
{
    public SchedulePresetEditorViewModel ViewModel { get; }

    public SchedulePresetEditorPage()
    {
        ViewModel = App.GetService<SchedulePresetEditorViewModel>();
        DataContext = ViewModel;
        InitializeComponent();
        Loaded += OnLoaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Unsubscribed at once so the column check runs only on the first load.
        Loaded -= OnLoaded;
        if (!ViewModel.IsWeekly)
            WeeklyAllowanceColumn.Width = new GridLength(0);
    }

    private void AllowedHoursEditor_WindowsChanged(object sender, EventArgs e)
    {
        ViewModel.MarkDirty();
    }

    protected override void OnNavigatingFrom(NavigatingCancelEventArgs e)
    {
        if (ViewModel.IsDirty && e.NavigationMode == NavigationMode.Back)
        {
            // Only back navigation is held here; other navigation modes go through even while
            // dirty.
            e.Cancel = true;
            ViewModel.RequestDiscardConfirmation();
            return;
        }
        base.OnNavigatingFrom(e);
    }
}
