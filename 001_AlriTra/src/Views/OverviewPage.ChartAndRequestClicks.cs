/*
 * Code-behind for the overview page that connects clicks and selector changes to the page's view
 * model. The constructor resolves the view model from the app's services and starts three loads,
 * for current activity, family weekly usage and pending requests. Each click handler reads a card
 * object from the sender's Tag, updates view-model state, and starts the matching request or
 * reload without awaiting it.
 */
using AlriTra.Models;
using AlriTra.ViewModels;
using AlriTra.Views.Controls;

using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace AlriTra.Views;

public sealed partial class OverviewPage : Page
{
    public OverviewViewModel ViewModel { get; }

    public OverviewPage()
    {
        ViewModel = App.GetService<OverviewViewModel>();
        InitializeComponent();
        

        // The three loads are started without awaiting, so the constructor returns while they
        // still run.
        _ = ViewModel.LoadCurrentActivityAsync(true);
        _ = ViewModel.LoadFamilyWeeklyUsageAsync(true);
        _ = ViewModel.LoadPendingRequestsAsync(true);
    }

    private async void OnNextReachStepClick(object sender, RoutedEventArgs e)
    {
        if (ViewModel is not null)
        {
            await ViewModel.AdvanceNextReachStepAsync();
        }
    }

    private void OnClickOnMyChildrenForChart(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement element
          && element.Tag is FamilyMemberCard card
          && ViewModel is not null)
        {
            // A UserKind of "C" selects Child; any other value, including null, selects None.
            ViewModel.DefaultSelectedChildKind = card.UserKind == "C"
                ? SelectedChildPickerKind.Child
                : SelectedChildPickerKind.None;
            _ = ViewModel.LoadSelectedChildPendingRequestsAsync();
            _ = ViewModel.LoadFamilyWeeklyUsageAsync(true);
        }
    }

    private void OnWeeklyChildPillClick(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement element
          || element.Tag is not FamilyMemberCard card
          || ViewModel is null)
        {
            return;
        }

        // The picker table's kind is set first and then copied to the view model, so both hold the
        // same value before the reloads start.
        ChildPickerTable.ActiveChildKind = card.UserKind == "C"
            ? SelectedChildPickerKind.Child
            : SelectedChildPickerKind.None;
        ViewModel.DefaultSelectedChildKind = ChildPickerTable.ActiveChildKind;
        _ = ViewModel.LoadSelectedChildPendingRequestsAsync();
        _ = ViewModel.LoadFamilyWeeklyUsageAsync(true);
    }

    private void OnWeekChipSelected(SelectorBar sender, SelectorBarSelectionChangedEventArgs args)
    {
        if (ViewModel is null)
        {
            return;
        }

        // True only when the week item is selected; any other item, or no selection, gives false.
        ViewModel.IsWeekRange = sender.SelectedItem == WeekSelectorItem;
    }

    private void OnApproveRequestClick(object sender, RoutedEventArgs e)
    {
        // Returns early unless the sender is a FrameworkElement whose Tag is a PendingRequestCard.
        if (sender is not FrameworkElement
            {
            Tag: PendingRequestCard card
        })
        {
            return;
        }

        _ = ViewModel.ApprovePendingRequestAsync(card);
    }

    private void OnRejectRequestClick(object sender, RoutedEventArgs e)
    {
        if (sender is not FrameworkElement
            {
            Tag: PendingRequestCard card
        })
        {
            return;
        }

        _ = ViewModel.RejectPendingRequestAsync(card);
    }
}
