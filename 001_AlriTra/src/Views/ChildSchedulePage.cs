/*
 * Asks the user to confirm removing a scheduled break, and deletes it through the view model's
 * command only after they confirm. The prompt quotes the rule's title when it has one.
 */
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using WinRT;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using System;
using AlriTra.Core.Services.DTO.V2.Settings;
namespace AlriTra.Views
{
    public sealed partial class ChildSchedulePage : Microsoft.UI.Xaml.Controls.Page, Microsoft.UI.Xaml.Markup.IComponentConnector
    {
        private async Task ConfirmDeleteScheduledInterruptionAsync(HouseRuleDTO rule)
        {
            // A null or whitespace title falls back to generic wording. Setting XamlRoot places
            // the dialog in this page's window, and the Close default makes Enter cancel rather
            // than delete.
            ContentDialog dialog = new ContentDialog
            {
                Title = "Delete this break?",
                Content = string.IsNullOrWhiteSpace(rule.Title)
                    ? "The break will be removed from the schedule."
                    : "\"" + rule.Title + "\" will be removed from the schedule.",
                PrimaryButtonText = "Delete",
                CloseButtonText = "Cancel",
                DefaultButton = ContentDialogButton.Close,
                XamlRoot = XamlRoot
            };

            // Only the Delete button returns Primary. Cancel or Escape leaves the rule untouched.
            if (await dialog.ShowAsync() == ContentDialogResult.Primary)
            {
                // Awaiting the command means this method's task completes only after the deletion
                // finishes.
                await ViewModel.DeleteScheduledInterruptionCommand.ExecuteAsync(rule);
            }
        }
    }
}
