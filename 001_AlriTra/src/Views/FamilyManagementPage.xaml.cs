/*
 * Code-behind for a WinUI page that manages a family group: it takes its view model from the app's
 * service container and turns button, menu and dialog events into view-model commands. Removing a
 * member, transferring admin, cancelling an invitation, leaving and deleting the family each first
 * show a confirmation ContentDialog, and the command runs only when the primary button is chosen.
 * The page also watches the view model's ShouldOpenTimeZonePicker flag to open the time zone
 * flyout, and reports the flyout's open state back to the view model while swapping the pill
 * button's border brush. List items hand their data to the handlers through the sender's Tag, as a
 * FamilyMemberCard, FamilyMember or InvitationDTO.
 */
using AlriTra.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using System.ComponentModel;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.V2.Family;
using AlriTra.Models;

namespace AlriTra.Views;

public sealed partial class FamilyManagementPage : Page
{
    /// <summary>
    /// Assigned once in the constructor, before InitializeComponent, so it is already set when the
    /// page's XAML content is created.
    /// </summary>
    public FamilyManagementViewModel ViewModel { get; }

    public FamilyManagementPage()
    {
        ViewModel = App.GetService<FamilyManagementViewModel>();
        InitializeComponent();
        ViewModel.PropertyChanged += OnViewModelPropertyChanged;
    }

    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only the ShouldOpenTimeZonePicker change matters here; every other property notification
        // returns at once.
        if (e.PropertyName != nameof(FamilyManagementViewModel.ShouldOpenTimeZonePicker))
            return;

        if (!ViewModel.ShouldOpenTimeZonePicker)
            return;

        // The flag is cleared before opening, so it works as a one-shot request: clearing it
        // re-enters this handler with false, which the check above ignores, and setting it true
        // again later opens the picker again.
        ViewModel.ShouldOpenTimeZonePicker = false;
        // Showing is deferred to the dispatcher queue so it runs after the current notification
        // finishes; if the button is not loaded by then, the request is dropped, because the flag
        // has already been cleared.
        DispatcherQueue.TryEnqueue(() =>
        {
            if (FamilyTimeZonePillButton.IsLoaded)
                FamilyTimeZoneFlyout.ShowAt(FamilyTimeZonePillButton);
        });
    }

    private void FamilyTimeZoneFlyout_Opened(object? sender, object e)
    {
        // Opened and Closed keep IsFamilyTimeZoneFlyoutOpen in step with the flyout and switch the
        // button border between the accent brush and the card border brush taken from application
        // resources.
        ViewModel.IsFamilyTimeZoneFlyoutOpen = true;
        FamilyTimeZonePillButton.BorderBrush = (Microsoft.UI.Xaml.Media.Brush)
            Application.Current.Resources["AppAccentPrimaryBrush"];
    }

    private void FamilyTimeZoneFlyout_Closed(object? sender, object e)
    {
        ViewModel.IsFamilyTimeZoneFlyoutOpen = false;
        FamilyTimeZonePillButton.BorderBrush = (Microsoft.UI.Xaml.Media.Brush)
            Application.Current.Resources["AppCardBorderBrush"];
    }

    private void FamilyTimeZoneCancel_Click(object sender, RoutedEventArgs e)
    {
        // Cancel and Save both just hide the flyout, which raises Closed and resets the open flag
        // and border.
        FamilyTimeZoneFlyout.Hide();
    }

    private void FamilyTimeZoneSave_Click(object sender, RoutedEventArgs e)
    {
        FamilyTimeZoneFlyout.Hide();
    }

    private async void AddMemberBtn_Click(object sender, RoutedEventArgs e)
    {
        // The dialog is declared in markup; XamlRoot is taken from the page before each ShowAsync
        // so the dialog appears over this page.
        AddFamilyMemberDialog.XamlRoot = this.XamlRoot;
        await AddFamilyMemberDialog.ShowAsync();
    }

    private async void CreateFamilyBtn_Click(object sender, RoutedEventArgs e)
    {
        CreateFamilyDialog.XamlRoot = this.XamlRoot;
        await CreateFamilyDialog.ShowAsync();
    }

    private async void AddFamilyMemberDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        // The add command is awaited, while the create dialog's primary button starts its command
        // with Execute and does not wait for it.
        await ViewModel.AddFamilyMemberCommand.ExecuteAsync(null);
    }

    private void AddFamilyMemberDialog_SecondaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        // Both dialogs' secondary buttons run the same ClearEverythingCommand.
        ViewModel.ClearEverythingCommand.Execute(null);
    }

    private void CreateFamilyDialog_PrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        ViewModel.CreateFamilyCommand.Execute(null);
    }

    private void CreateFamilyDialog_SecondaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        ViewModel.ClearEverythingCommand.Execute(null);
    }

    private void ViewProfile_Click(object sender, RoutedEventArgs e)
    {
        // Card buttons carry the FamilyMemberCard in Tag; a click whose sender or Tag has another
        // type is ignored.
        if (sender is Button btn && btn.Tag is FamilyMemberCard card)
            ViewModel.ViewChildProfileCommand.Execute(card);
    }

    private void EditSchedule_Click(object sender, RoutedEventArgs e)
    {
        if (sender is Button btn && btn.Tag is FamilyMemberCard card)
            ViewModel.EditChildScheduleCommand.Execute(card);
    }

    private async void ChildCard_RemoveMember_Click(object sender, RoutedEventArgs e)
    {
        if (sender is MenuFlyoutItem mfi && mfi.Tag is FamilyMemberCard card)
        {
            // Close is the default button, so pressing Enter picks Cancel. On confirmation the
            // command gets card.Member, the FamilyMember inside the card, not the card itself.
            var dialog = new ContentDialog
            {
                Title = "Remove Member",
                Content = "Are you sure you want to remove this family member?",
                PrimaryButtonText = "Remove",
                CloseButtonText = "Cancel",
                DefaultButton = ContentDialogButton.Close
            };

            // Unlike the other dialogs here, XamlRoot is assigned only when the page has one.
            if (this.XamlRoot != null)
                dialog.XamlRoot = this.XamlRoot;

            var result = await dialog.ShowAsync();
            if (result == ContentDialogResult.Primary)
                ViewModel.RemoveMemberCommand.Execute(card.Member);
        }
    }

    private void MemberEditProfile_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not MenuFlyoutItem mfi)
            return;
        // Either a FamilyMember or a FamilyMemberCard is accepted in Tag; a card whose Member is
        // null does nothing.
        if (mfi.Tag is FamilyMember member)
        {
            ViewModel.EditMemberProfileCommand.Execute(member);
        }
        else if (mfi.Tag is FamilyMemberCard card && card.Member is not null)
        {
            ViewModel.EditMemberProfileCommand.Execute(card.Member);
        }
    }

    private async void MemberTransferAdmin_Click(object sender, RoutedEventArgs e)
    {
        // Only a FamilyMember in Tag is handled; the member's Name is placed into the confirmation
        // text.
        if (sender is MenuFlyoutItem mfi && mfi.Tag is FamilyMember member)
        {
            var dialog = new ContentDialog
            {
                Title = "Transfer Admin",
                Content = $"Are you sure you want to make {member.Name} the family admin? You will become a parent.",
                PrimaryButtonText = "Transfer",
                CloseButtonText = "Cancel",
                DefaultButton = ContentDialogButton.Close,
                XamlRoot = this.XamlRoot
            };

            // The command itself moves the admin role in the member lists and button states.
            if (await dialog.ShowAsync() == ContentDialogResult.Primary)
                await ViewModel.TransferAdminCommand.ExecuteAsync(member);
        }
    }

    private async void MemberRemove_Click(object sender, RoutedEventArgs e)
    {
        if (sender is MenuFlyoutItem mfi && mfi.Tag is FamilyMember member)
        {
            // The target counts as the current user only when CurrentUserId is non-blank and
            // matches ordinally, so a blank id never turns removal into "Leave".
            var isSelf = !string.IsNullOrWhiteSpace(ViewModel.CurrentUserId) &&
                         string.Equals(member.UserId, ViewModel.CurrentUserId, StringComparison.Ordinal);

            // Example: with CurrentUserId "u1", a member whose UserId is "u1" gets the title
            // "Leave Family" and a "Leave" button, while "U1" differs under the ordinal compare
            // and gets "Remove Member". Both cases run the same RemoveMemberCommand with the
            // member.
            var dialog = new ContentDialog
            {
                Title = isSelf ? "Leave Family" : "Remove Member",
                Content = isSelf
                    ? "Are you sure you want to leave your current family? All member devices will be unlinked from this family."
                    : "Are you sure you want to remove this family member?",
                PrimaryButtonText = isSelf ? "Leave" : "Remove",
                CloseButtonText = "Cancel",
                DefaultButton = ContentDialogButton.Close,
                XamlRoot = this.XamlRoot
            };

            var result = await dialog.ShowAsync();
            if (result == ContentDialogResult.Primary)
                ViewModel.RemoveMemberCommand.Execute(member);
        }
    }

    private async void CancelInvitation_Click(object sender, RoutedEventArgs e)
    {
        if (sender is Button btn && btn.Tag is InvitationDTO invitation)
        {
            // Here the primary button, labelled "Cancel", cancels the invitation and is the
            // default, unlike the other dialogs; choosing Keep or dismissing the dialog returns a
            // non-Primary result, so nothing happens.
            var dialog = new ContentDialog
            {
                Title = "Cancel Invitation",
                Content = "Are you sure you want to cancel this invitation?",
                PrimaryButtonText = "Cancel",
                SecondaryButtonText = "Keep",
                DefaultButton = ContentDialogButton.Primary,
                XamlRoot = this.XamlRoot
            };

            var result = await dialog.ShowAsync();
            if (result == ContentDialogResult.Primary)
                await ViewModel.CancelInvitationCommand.ExecuteAsync(invitation);
        }
    }

    private async void LeaveFamily_Click(object sender, RoutedEventArgs e)
    {
        // Only the title, message and password label depend on the role; the button reads "Leave"
        // either way.
        var isParent = ViewModel.IsParent;
        var title = isParent ? "Leave Family Group" : "Leave Family";
        var content = isParent
            ? "Are you sure you want to leave your current family group?"
            : "You will be removed from your current family group.";
        var primary = isParent ? "Leave" : "Leave";
        // The leave command checks a password first: a child gives a parent's, a parent their own.
        var passwordBox = new PasswordBox { Header = isParent ? "Your password" : "Parent's password" };
        // The PasswordBox is held in a local so its Password can be read after the dialog closes;
        // the text goes to LeaveFamilyCommand exactly as typed, even when empty.
        var dialog = new ContentDialog
        {
            Title = title,
            Content = new StackPanel
            {
                Spacing = 12,
                Children = { new TextBlock { Text = content, TextWrapping = TextWrapping.Wrap }, passwordBox }
            },
            PrimaryButtonText = primary,
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close,
            XamlRoot = this.XamlRoot
        };

        var result = await dialog.ShowAsync();
        if (result == ContentDialogResult.Primary)
            await ViewModel.LeaveFamilyCommand.ExecuteAsync(passwordBox.Password);
    }

    private async void DeleteFamily_Click(object sender, RoutedEventArgs e)
    {
        // Deleting asks only for confirmation, with no password field, and runs
        // DeleteFamilyCommand with a null parameter.
        var dialog = new ContentDialog
        {
            Title = "Delete Family Group",
            Content = "Are you sure you want to delete your entire family group?",
            PrimaryButtonText = "Delete",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close,
            XamlRoot = this.XamlRoot
        };

        var result = await dialog.ShowAsync();
        if (result == ContentDialogResult.Primary)
            await ViewModel.DeleteFamilyCommand.ExecuteAsync(null);
    }
}
