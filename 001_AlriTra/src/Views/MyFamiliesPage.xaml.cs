/*
 * Drives the families page: it takes its view model from the app's service container and makes it
 * the binding context, gives two visibility helpers for the loading, error and content states, and
 * handles the switch-request and cancel-request buttons. A switch request opens a confirmation
 * dialog, and the view model's command runs only if the user confirms.
 */
using System;
using System.Linq;
using Microsoft;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using Windows.Storage;
using Windows.UI;
using AlriTra.ViewModels;
using AlriTra.Views.Controls;

namespace AlriTra.Views
{
    public sealed partial class MyFamiliesPage : Page
    {
        public MyFamiliesViewModel ViewModel { get; }

        public MyFamiliesPage()
        {
            ViewModel = App.GetService<MyFamiliesViewModel>();
            InitializeComponent();
            DataContext = ViewModel;
        }

        /// <summary>
        /// Loading wins over errors: hasError true with isLoading true gives Collapsed.
        /// </summary>
        public Visibility ShowErrorState(bool hasError, bool isLoading) =>
            hasError && !isLoading ? Visibility.Visible : Visibility.Collapsed;

        /// <summary>
        /// Content is shown only when it is neither loading nor in error.
        /// </summary>
        public Visibility ShowContent(bool isLoading, bool hasError) =>
            isLoading || hasError ? Visibility.Collapsed : Visibility.Visible;

        /// <summary>
        /// Request a switch to a family. Shows the confirm dialog first; the
        /// dialog's primary button is the "send request" action.
        /// </summary>
        private async void RequestSwitch_Click(object sender, RoutedEventArgs e)
        {
            // Ignores buttons whose Tag is not a non-empty family id, and clicks made while a
            // request is still running.
            if (sender is not Button { Tag: string targetId } || string.IsNullOrEmpty(targetId) ||
                ViewModel.RequestSwitchCommand.IsRunning)
            {
                return;
            }

            // If either family is not found, the dialog still opens with placeholder names and
            // empty rule summaries.
            var current = ViewModel.Families.FirstOrDefault(f => f.IsActive);
            var target = ViewModel.Families.FirstOrDefault(f => f.FamilyId == targetId);

            var confirmed = await new Controls.ConfirmSwitchDialog(
                childName: string.Empty,
                currentFamilyName: current?.FamilyName ?? "Current family",
                targetFamilyName: target?.FamilyName ?? "Target family",
                currentRules: current?.RuleSummary ?? new Core.Models.Family.RuleSummary(),
                targetRules: target?.RuleSummary ?? new Core.Models.Family.RuleSummary(),
                isRequestMode: true)
            {
                XamlRoot = XamlRoot,
            }
            .ShowAsync();

            // Any result other than the primary button abandons the request.
            if (confirmed != ContentDialogResult.Primary) return;

            await ViewModel.RequestSwitchCommand.ExecuteAsync(targetId);
        }

        private async void CancelRequest_Click(object sender, RoutedEventArgs e)
        {
            if (ViewModel.CancelRequestCommand.IsRunning) return;
            await ViewModel.CancelRequestCommand.ExecuteAsync(null);
        }
    }
}
