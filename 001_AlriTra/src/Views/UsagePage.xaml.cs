/*
 * Resolves a usage view model from the app's services, binds it as data context, and reacts to
 * selection changes by ensuring something is selected, loading daily usage for a selected child,
 * then refreshing weekly usage.
 */
using System;
using System.Linq;
using AlriTra.Core.Models.Family;
using AlriTra.ViewModels;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;

namespace AlriTra.Views;

public sealed partial class UsagePage: Page
{
    public UsagePage()
    {
        ViewModel = App.GetService<UsageViewModel>();
        InitializeComponent();
        DataContext = ViewModel;
        SetUpWin2D_BarChart();
    }

    public UsageViewModel ViewModel { get; }

    private void SetUpWin2D_BarChart()
    {
    }

    private async void OnSelectionChanged(object sender, SelectionChangedEventArgs e)
    {
        // Daily usage loads only when the selection has the Child role.
        if (ViewModel.Selected == null)
            await ViewModel.EnsureItemSelected();
        else if (ViewModel.Selected is { Role: FamilyRole.Child })
            await ViewModel.HandleDailyUsage(ViewModel.Selected);

        if (ViewModel.Children?.Count > 0)
        {
            // Items that are not FamilyMember become null and skip the weekly refresh.
            var child = e.AddedItems.FirstOrDefault() as FamilyMember;
            if (child != null)
                ViewModel.UpdateWeeklyUsageUI(child.Id.ToString());
        }
    }
}
