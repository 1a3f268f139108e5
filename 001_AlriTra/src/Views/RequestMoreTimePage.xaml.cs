/*
 * Code-behind for a page that submits time-extension requests and approves or denies them. It
 * resolves its view model from the app's service container and sets it as DataContext. Each click
 * handler reads input from sibling controls in the button's StackPanel and passes it to an async
 * command on the view model.
 */
using AlriTra.Models;
using AlriTra.ViewModels;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System;
using System.Collections.Generic;

namespace AlriTra.Views;

public sealed partial class RequestMoreTimePage : Page
{
    public RequestMoreTimeViewModel ViewModel { get; }
    public List<string> LimitTypeOptions { get; } = new List<string> { "ScreenTime", "GameTime" };

    public RequestMoreTimePage()
    {
        ViewModel = App.GetService<RequestMoreTimeViewModel>();
        InitializeComponent();
        DataContext = ViewModel;
    }

    private async void SubmitRequest_Click(object sender, RoutedEventArgs e)
    {
        // An empty NumberBox reports NaN, and NaN < 1 is false, so without the IsNaN check a blank
        // box would pass.
        if (MinutesNumberBox.Value < 1 || double.IsNaN(MinutesNumberBox.Value))
        {
            ViewModel.ErrorMessage = "Please enter at least 1 minute.";
            return;
        }
        await ViewModel.CreateRequestCommand.ExecuteAsync(null);
    }

    private async void ApproveRequest_Click(object sender, RoutedEventArgs e)
    {
        if ((sender as Button)?.Tag is not TimeExtensionRequestItem item)
        {
            return;
        }

        // Stays null unless a sibling NumberBox holds at least 1; a value of 2.7 becomes 2.
        int? approvedMinutes = null;
        if (sender is Button approveButton && approveButton.Parent is StackPanel stackPanel)
        {
            foreach (var child in stackPanel.Children)
            {
                if (child is NumberBox numberBox && !double.IsNaN(numberBox.Value) && numberBox.Value >= 1)
                {
                    approvedMinutes = (int)numberBox.Value;
                    break;
                }
            }
        }

        await ViewModel.ApproveRequestCommand.ExecuteAsync((item, approvedMinutes));
    }

    private async void DenyRequest_Click(object sender, RoutedEventArgs e)
    {
        if (sender is not Button button)
        {
            return;
        }

        // Deny reads the request from DataContext, while Approve reads it from Tag.
        if (button.DataContext is not TimeExtensionRequestItem item)
        {
            return;
        }

        string? reply = null;
        if (button.Parent is StackPanel panel)
        {
            foreach (var child in panel.Children)
            {
                if (child is TextBox textBox)
                {
                    // Whitespace-only text becomes a null reply, and the box is cleared before the
                    // command runs.
                    reply = string.IsNullOrWhiteSpace(textBox.Text) ? null : textBox.Text.Trim();
                    textBox.Text = string.Empty;
                    break;
                }
            }
        }

        await ViewModel.DenyRequestCommand.ExecuteAsync((item, reply));
    }

    private void ClearChildFilter_Click(object sender, RoutedEventArgs e)
    {
        // Only the selected child is reset here; no other state changes.
        ViewModel.SelectedChild = null;
    }
}
