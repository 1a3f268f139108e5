/*
 * Handles the member context-menu actions and the deny button on pending-request cards for the
 * overview page. Each menu handler reads the card from the clicked item's Tag and builds a
 * ContentDialog in code. Only when the user confirms with the primary button does it pass the
 * member and the chosen value to the matching ViewModel async command. The deny handler skips the
 * dialog and instead guards against repeated clicks while its command runs.
 */
using System;
using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using AlriTra.Core.Contracts.Services;
using AlriTra.ViewModels;
using AlriTra.Models;
using AlriTra.Core.Models.Family;

namespace AlriTra.Views;

public sealed partial class OverviewPage : Page
{
    private async void RenameMenuItem_Click(object sender, RoutedEventArgs e)
    {
        // Any other sender, a Tag that is not a FamilyMemberCard, or a card with no FamilyMember
        // makes the click do nothing.
        if (sender is MenuFlyoutItem menuItem && menuItem.Tag is FamilyMemberCard card && card.Member is FamilyMember member)
        {
            // Prompt for new name using ContentDialog
            var textBox = new TextBox
            {
                Text = member.Name?.Replace(" (me)", "") ?? "",
                PlaceholderText = "Enter display name",
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Margin = new Thickness(0, 8, 0, 0)
            };
            var panel = new StackPanel();
            panel.Children.Add(new TextBlock
            {
                Text = $"Enter a new display name for {member.Name}:",
                TextWrapping = TextWrapping.Wrap
            });
            panel.Children.Add(textBox);
            // WinUI needs XamlRoot to know which window to show the dialog in, so it is taken from
            // this page.
            var dialog = new ContentDialog
            {
                Title = "Rename Member",
                Content = panel,
                PrimaryButtonText = "Save",
                CloseButtonText = "Cancel",
                DefaultButton = ContentDialogButton.Primary,
                XamlRoot = this.XamlRoot
            };
            var result = await dialog.ShowAsync();
            // Whitespace-only or empty input is treated the same as Cancel.
            if (result == ContentDialogResult.Primary && !string.IsNullOrWhiteSpace(textBox.Text))
            {
                var newName = textBox.Text.Trim();
                // The stored name can carry a " (me)" suffix, which is stripped both here and in
                // the prefilled text. For example, with "Sam (me)" stored and "Sam" submitted, the
                // names match and no rename is sent.
                var oldName = member.Name?.Replace(" (me)", "");
                if (newName != oldName)
                {
                    // Rename logic (calls backend)
                    await ViewModel.RenameMemberCommand.ExecuteAsync((member, newName));
                }
            }
        }
    }

    private async void RemoveMenuItem_Click(object sender, RoutedEventArgs e)
    {
        if (sender is MenuFlyoutItem menuItem && menuItem.Tag is FamilyMemberCard card && card.Member is FamilyMember member)
        {
            // Confirm removal using ContentDialog
            var dialog = new ContentDialog
            {
                Title = "Remove Family Member",
                Content = $"Are you sure you want to remove {member.Name} from the family? This action cannot be undone.",
                PrimaryButtonText = "Remove",
                CloseButtonText = "Cancel",
                DefaultButton = ContentDialogButton.Close,
                XamlRoot = this.XamlRoot
            };
            var result = await dialog.ShowAsync();
            if (result == ContentDialogResult.Primary)
            {
                // Remove logic (calls backend)
                await ViewModel.RemoveMemberCommand.ExecuteAsync(member);
            }
        }
    }

    private async void ChangeRoleMenuItem_Click(object sender, RoutedEventArgs e)
    {
        if (sender is MenuFlyoutItem menuItem && menuItem.Tag is FamilyMemberCard card && card.Member is FamilyMember member)
        {
            // Prompt for new role using ContentDialog
            var roleComboBox = new ComboBox
            {
                ItemsSource = new[] { Core.Models.Family.FamilyRole.Parent, Core.Models.Family.FamilyRole.Child },
                SelectedItem = member.Role == Core.Models.Family.FamilyRole.LimitedParent ? Core.Models.Family.FamilyRole.Parent : member.Role,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                Margin = new Thickness(0, 8, 0, 0)
            };
            var panel = new StackPanel();
            panel.Children.Add(new TextBlock
            {
                Text = $"Select a new role for {member.Name}:",
                TextWrapping = TextWrapping.Wrap
            });
            panel.Children.Add(roleComboBox);
            var dialog = new ContentDialog
            {
                Title = "Change Member Role",
                Content = panel,
                PrimaryButtonText = "Change Role",
                CloseButtonText = "Cancel",
                DefaultButton = ContentDialogButton.Primary,
                XamlRoot = this.XamlRoot
            };
            var result = await dialog.ShowAsync();
            // The command runs only if the role actually differs from the current one. A
            // LimitedParent member left on the preselected Parent still differs, so confirming
            // sends a change to Parent.
            if (result == ContentDialogResult.Primary && roleComboBox.SelectedItem is Core.Models.Family.FamilyRole newRole && newRole != member.Role)
            {
                // Call backend to change role
                await ViewModel.ChangeMemberRoleCommand.ExecuteAsync((member, newRole));
            }
        }
    }

    private async void MemberCard_DenyRequestButton_Click(object sender, RoutedEventArgs e)
    {
        if (sender is FrameworkElement fe && fe.Tag is PendingRequestCard card)
        {
            // Prevent double-click
            if (ViewModel.DenyRequestCommand.IsRunning) return;
            // A sender that is not a Button returns without denying, even though its Tag matched.
            if (sender is not Button btn) return;
            btn.IsEnabled = false;
            try
            {
                await ViewModel.DenyRequestCommand.ExecuteAsync(card);
            }
            finally
            {
                // This runs in finally so the button is re-enabled even when the command throws.
                btn.IsEnabled = true;
            }
        }
    }
}
