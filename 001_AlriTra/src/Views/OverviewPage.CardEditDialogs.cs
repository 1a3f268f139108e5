/*
 * Handles two kinds of button clicks on the overview page: approving a pending request and
 * changing which device a family member's card limits are saved to. For the second, EditCardAsync
 * first needs an owner account id from the last session result. It then calls
 * SelectCardDeviceAsync, which fetches the member's devices and lets the user pick one in a
 * dialog. The member's existing schedules and allowances are sent for that device, the cache is
 * invalidated and a refresh is signalled. A confirmation is shown and the family list reloads in
 * the background; any failure ends in an error dialog instead.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using AlriTra.Core.Data.Auth;
using AlriTra.Core.Models.Family;
using AlriTra.Helpers;
using AlriTra.Models;
using AlriTra.Services;
using AlriTra.ViewModels;
using LiveChartsCore;
using LiveChartsCore.Defaults;
using LiveChartsCore.SkiaSharpView;
using LiveChartsCore.SkiaSharpView.Drawing.Geometries;
using LiveChartsCore.SkiaSharpView.WinUI;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using SkiaSharp;
using Windows.UI;

namespace AlriTra.Views;

public sealed partial class OverviewPage : Page
{
    public OverviewPage()
    {
        // ViewModel is assigned before InitializeComponent, so the property is already set when
        // initialization runs.
        ViewModel = App.Services.GetRequiredService<OverviewViewModel>();
        InitializeComponent();
    }

    public OverviewViewModel ViewModel { get; }

    private async void ApproveRequestButton_Click(object sender, RoutedEventArgs e)
    {
        // The click is ignored unless the tag holds a PendingRequestCard and the sender is a
        // Button, and also while an approval is already running.
        if (sender is not FrameworkElement { Tag: PendingRequestCard card } ||
            ViewModel.ApproveRequestCommand.IsRunning ||
            sender is not Button button)
        {
            return;
        }

        // The button stays disabled while the command runs, which blocks double submission;
        // finally turns it back on even if the command throws.
        button.IsEnabled = false;
        try
        {
            await ViewModel.ApproveRequestCommand.ExecuteAsync(card);
        }
        finally
        {
            button.IsEnabled = true;
        }
    }

    private async void OpenManageCard_Click(object sender, RoutedEventArgs e)
    {
        // Clicks are dropped while the view model is loading and for cards that have no member.
        if (sender is not Button button ||
            button.Tag is not FamilyMemberCard card ||
            ViewModel.IsLoading ||
            card.Member is null)
        {
            return;
        }

        await EditCardAsync(card.Member);
    }

    private async Task EditCardAsync(FamilyMember member)
    {
        // The id is null when no ensure result exists yet, and a blank id counts as missing, so
        // nothing is sent to the backend in either case.
        var ownerAccountId = BackendSessionState.LastEnsureResult?.OwnerAccountId;
        if (string.IsNullOrWhiteSpace(ownerAccountId))
        {
            await UiDialogService.ShowMessageAsync(
                UiText.Get("Manage limits"),
                UiText.Get("This account does not have a parent admin account linked."),
                title: UiText.Get("Unable to Save Changes"));
            return;
        }

        try
        {
            var selectedDeviceId = await SelectCardDeviceAsync(member);
            // Null means the user cancelled or the card had no devices, and SelectCardDeviceAsync
            // has already told the user in the second case.
            if (string.IsNullOrWhiteSpace(selectedDeviceId))
            {
                return;
            }

            // Only the device is chosen in this flow; the member's current schedules and limits
            // are sent unchanged, with null lists replaced by empty ones.
            await App.BackendApiClient.UpdateManagedFamilyCardSettingsAsync(
                ownerAccountId,
                member.Id,
                selectedDeviceId,
                member.AppSchedules ?? [],
                member.TimeBankAllowanceMinutes,
                member.EffectiveTimeBankAllowanceMinutes,
                member.OffPeriodTimeLimits ?? []);
            // Both calls are null-conditional, so a missing cache or notifier is skipped instead
            // of failing the save.
            App.BackendDataCache?.InvalidateFamilyMembersCache(ownerAccountId);
            App.ChildDeviceRefreshNotifier?.NotifyRefreshRequested("prototype-request-state-applied");

            await UiDialogService.ShowMessageAsync(
                UiText.Get("Card updated"),
                UiText.Get("The selected limits will be applied on the device."),
                title: UiText.Get("Limits Updated"),
                closeText: UiText.Get("OK"));

            if (ViewModel.LoadFamilyMembersCommand.CanExecute(false))
            {
                // The reload is not awaited, so this method returns without waiting for the list
                // to refresh.
                _ = ViewModel.LoadFamilyMembersCommand.ExecuteAsync(false);
            }
        }
        catch (Exception ex)
        {
            // Any exception from fetching devices, saving or the confirmation ends here and is
            // formatted for display.
            await UiDialogService.ShowMessageAsync(
                UiText.Get("Manage limits"),
                ProtoFamilyApiExceptionFormatter.FormatForUi(ex),
                title: UiText.Get("Unable to Save Changes"));
        }
    }

    private async Task<string?> SelectCardDeviceAsync(FamilyMember member)
    {
        // The result is copied into a list so Count and indexing can be used below.
        var devices = (await App.BackendApiClient.GetManagedFamilyCardDevicesAsync(member.Id)).ToList();
        if (devices.Count == 0)
        {
            await UiDialogService.ShowMessageAsync(
                UiText.Get("Manage limits"),
                UiText.Get("This card does not have any devices yet."),
                title: UiText.Get("Limits Updated"));
            return null;
        }

        var panel = new StackPanel
        {
            Spacing = 12
        };

        ComboBox? deviceCombo = null;
        // With one device no combo box is built, so deviceCombo stays null and the selection later
        // falls back to index 0.
        if (devices.Count == 1)
        {
            var device = devices[0];
            panel.Children.Add(new TextBlock
            {
                Text = device.DisplayName,
                TextWrapping = TextWrapping.Wrap
            });
            panel.Children.Add(new TextBlock
            {
                Text = ProtoUiTranslations.FormatDeviceType(device.DeviceType),
                Opacity = 0.72,
                TextWrapping = TextWrapping.Wrap
            });
        }
        else
        {
            deviceCombo = new ComboBox
            {
                Width = 300,
                HorizontalAlignment = HorizontalAlignment.Left,
                ItemsSource = devices.Select(device => device.DisplayName).ToList(),
                SelectedIndex = 0
            };
            panel.Children.Add(new TextBlock
            {
                Text = UiText.Get("Select the computer or device to update."),
                TextWrapping = TextWrapping.Wrap
            });
            panel.Children.Add(deviceCombo);
        }

        var dialog = new ContentDialog
        {
            Title = UiText.Get("Select device"),
            PrimaryButtonText = UiText.Get("Save"),
            CloseButtonText = UiText.Get("Cancel"),
            Content = panel
        };
        ProtoDialogCenterer.AttachOnce(this, dialog);

        var selectedResult = await dialog.ShowAsync();
        if (selectedResult != ContentDialogResult.Primary)
        {
            return null;
        }

        // Example: with three devices, picking the second gives index 1 and devices[1].DeviceId;
        // an index of -1, meaning nothing is selected, falls back to the first device.
        var selectedIndex = deviceCombo?.SelectedIndex ?? 0;
        return selectedIndex >= 0 && selectedIndex < devices.Count
            ? devices[selectedIndex].DeviceId
            : devices[0].DeviceId;
    }
}
