/*
 * Click handlers that put confirmation dialogs in front of family actions on the view model, for
 * creating a family, inviting members, cancelling invitations, removing members and deleting the
 * family. Each handler reads what it needs from the sender's Tag or from view model flags, shows a
 * ContentDialog bound to this page's XamlRoot, and runs the matching async command only when the
 * user picks the primary button. After adding a member, the view model's SubmitError and
 * IsEntitlementError choose which follow-up dialog, if any, appears.
 */
using System.Diagnostics;
using AlriTra.Models;
using AlriTra.Core.Services.DTO.V2.Family;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace AlriTra.Views;

/// <summary>
///     Family management page for parents to manage family members and invitations.
/// </summary>
public sealed partial class FamilyManagementPage : Page
{
    private async void OnCreateFamilyClick(object sender, RoutedEventArgs e)
    {
        // Runs before the dialog opens, so whatever the view model prepares for it is in place
        // when it appears.
        ViewModel.PrepareCreateFamilyDialog();
        await CreateFamilyDialog.ShowAsync();
    }

    /// <summary>
    /// If the user is neither parent nor family admin, or has no family, the click does nothing and
    /// shows no message.
    /// </summary>
    private async void OnAddMemberClick(object sender, RoutedEventArgs e)
    {
        // Allow family administrators (and parents) to invite
        if ((ViewModel.IsParent || ViewModel.IsFamilyAdmin) && ViewModel.HasFamily)
        {
            await AddFamilyMemberDialog.ShowAsync();
        }
    }

    private async void OnCancelInviteClick(object sender, RoutedEventArgs e)
    {
        // The button's Tag must hold the row's InvitationDTO; any other sender or Tag makes the
        // click a no-op.
        if (sender is global::Microsoft.UI.Xaml.Controls.Button button && 
            button.Tag is InvitationDTO invitation)
        {
            // The close button is the default, so the default choice keeps the invitation.
            var dialog = new ContentDialog
            {
                Title = "Cancel Invitation",
                Content = $"Are you sure you want to cancel the invitation to {invitation.Email}?",
                PrimaryButtonText = "Yes, Cancel",
                CloseButtonText = "No",
                DefaultButton = ContentDialogButton.Close,
                XamlRoot = XamlRoot
            };

            var result = await dialog.ShowAsync();
            if (result == ContentDialogResult.Primary)
            {
                await ViewModel.CancelInvitationCommand.ExecuteAsync(invitation);
            }
        }
    }


    private async void OnRemoveMemberClick(object sender, RoutedEventArgs e)
    {
        // The handler acts only when the menu item's Tag is a FamilyMemberCard with a non-null
        // Member.
        if (sender is global::Microsoft.UI.Xaml.Controls.MenuFlyoutItem menuItem && 
            menuItem.Tag is FamilyMemberCard memberCard &&
            memberCard.Member is { } member)
        {
            // Check if trying to remove self
            if (member.UserId == ViewModel.CurrentUserId)
            {
                // Removing yourself is refused before any confirmation, and the return below stops
                // the handler there.
                var selfDialog = new ContentDialog
                {
                    Title = "Cannot Remove Self",
                    Content = "You cannot remove yourself from the family. Use 'Leave Family' instead.",
                    CloseButtonText = "OK",
                    XamlRoot = XamlRoot
                };
                await selfDialog.ShowAsync();
                return;
            }

            var dialog = new ContentDialog
            {
                Title = "Remove Family Member",
                Content = $"Are you sure you want to remove {member.Name} from the family? This action cannot be undone.",
                PrimaryButtonText = "Remove",
                CloseButtonText = "Cancel",
                DefaultButton = ContentDialogButton.Close,
                XamlRoot = XamlRoot
            };

            var result = await dialog.ShowAsync();
            if (result == ContentDialogResult.Primary)
            {
                // Reached only after the user confirms with the primary button.
                await ViewModel.RemoveMemberCommand.ExecuteAsync(member);
            }
        }
    }


    private async void OnDeleteFamilyClick(object sender, RoutedEventArgs e)
    {
        // Show confirmation dialog with warning
        var confirmDialog = new ContentDialog
        {
            Title = "Delete Family",
            Content = "⚠️ WARNING: This will permanently delete the family and all associated data for ALL members. This action cannot be undone.\n\nAre you absolutely sure?",
            PrimaryButtonText = "Delete Family",
            CloseButtonText = "Cancel",
            DefaultButton = ContentDialogButton.Close,
            XamlRoot = XamlRoot
        };

        // Deletion needs two primary-button confirmations in a row; choosing Cancel at either step
        // leaves the family untouched.
        var result = await confirmDialog.ShowAsync();
        if (result == ContentDialogResult.Primary)
        {
            // Show a second confirmation
            var finalConfirmDialog = new ContentDialog
            {
                Title = "Final Confirmation",
                Content = "This is your last chance. The family will be permanently deleted. Continue?",
                PrimaryButtonText = "Yes, Delete",
                CloseButtonText = "No, Cancel",
                DefaultButton = ContentDialogButton.Close,
                XamlRoot = XamlRoot
            };

            var finalResult = await finalConfirmDialog.ShowAsync();
            if (finalResult == ContentDialogResult.Primary)
            {
                // The command is given null as its parameter.
                await ViewModel.DeleteFamilyCommand.ExecuteAsync(null);
            }
        }
    }

    private async void OnAddFamilyMemberDialogPrimaryButtonClick(ContentDialog sender, ContentDialogButtonClickEventArgs args)
    {
        // Setting Cancel stops the dialog from closing on its own; the code then hides it itself
        // before running the command, so it is closed before any follow-up dialog is shown.
        args.Cancel = true;
        sender.Hide();
        await ViewModel.AddFamilyMemberCommand.ExecuteAsync(null);

        // A non-empty SubmitError after the command marks failure; IsEntitlementError decides
        // between the subscription-limit dialog and the generic error dialog.
        if (!string.IsNullOrEmpty(ViewModel.SubmitError))
        {
            if (ViewModel.IsEntitlementError)
            {
                // The message goes in a wrapping TextBlock so a long SubmitError wraps inside the
                // dialog, and View Plans is the default choice here.
                var dialog = new ContentDialog
                {
                    Title = "Subscription limit",
                    Content = new TextBlock
                    {
                        Text = ViewModel.SubmitError,
                        TextWrapping = TextWrapping.Wrap
                    },
                    PrimaryButtonText = "View Plans",
                    CloseButtonText = "OK",
                    DefaultButton = ContentDialogButton.Primary,
                    XamlRoot = this.XamlRoot
                };

                var result = await dialog.ShowAsync();
                if (result == ContentDialogResult.Primary)
                {
                    try
                    {
                        var url = "https://www.vendor-site.example/Home/Subscriptions";
                        // UseShellExecute hands the address to the shell, which opens it in the
                        // default browser; any exception from launching is discarded.
                        Process.Start(new ProcessStartInfo { FileName = url, UseShellExecute = true });
                    }
                    catch
                    {
                    }
                }
            }
            else
            {
                // All failures that are not entitlement errors show the page's ErrorDialog.
                await ErrorDialog.ShowAsync();
            }
        }
    }
}
