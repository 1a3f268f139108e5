/*
 * Code-behind for an onboarding page: it takes its view model from the app's service container and
 * wires UI events to that view model's properties and commands. A three-second timer clears the
 * status message after it becomes non-empty. Accept and decline buttons pass the invitation held
 * in their Tag to view-model commands. A create-family dialog is built in code; it pushes the
 * typed name and chosen time zone into the view model, and view-model change notifications drive
 * its error text, progress ring and Create button. Dialog handlers are removed when the dialog
 * finishes, and page handlers and the timer are released on unload.
 */
using System;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Core.Services.DTO.V2.Invitation;
using AlriTra.ViewModels;
using Microsoft.UI;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Automation.Peers;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using WinRT;

namespace AlriTra.Views;

/// <summary>
///     One-time onboarding page for new users to create or join a family.
/// </summary>
public sealed partial class OnboardingPage : Page
{
    /// <summary>
    /// Restarted each time a non-empty status message arrives; set to null on unload, so later ?.
    /// calls on it do nothing.
    /// </summary>
    private DispatcherTimer? _statusMessageTimer;
    /// <summary>
    /// Kept so the same delegate added in the constructor can be removed on unload.
    /// </summary>
    private PropertyChangedEventHandler? _viewModelPropertyChangedHandler;

    public OnboardingPage()
    {
        // The property is get-only, so it can only be set here, and it is set before markup
        // initialisation runs.
        ViewModel = App.GetService<OnboardingViewModel>();
        InitializeComponent();

        _statusMessageTimer = new DispatcherTimer { Interval = TimeSpan.FromSeconds(3) };
        _statusMessageTimer.Tick += StatusMessageTimer_Tick;

        _viewModelPropertyChangedHandler = ViewModel_PropertyChanged;
        ViewModel.PropertyChanged += _viewModelPropertyChangedHandler;

        Unloaded += OnboardingPage_Unloaded;
    }

    public OnboardingViewModel ViewModel { get; }

    /// <summary>
    /// Detaches the timer and the view-model handler, then unsubscribes itself, so this cleanup
    /// runs at most once per page instance.
    /// </summary>
    private void OnboardingPage_Unloaded(object sender, RoutedEventArgs e)
    {
        if (_statusMessageTimer != null)
        {
            _statusMessageTimer.Stop();
            _statusMessageTimer.Tick -= StatusMessageTimer_Tick;
            _statusMessageTimer = null;
        }

        if (_viewModelPropertyChangedHandler != null && ViewModel != null)
        {
            ViewModel.PropertyChanged -= _viewModelPropertyChangedHandler;
            _viewModelPropertyChangedHandler = null;
        }

        Unloaded -= OnboardingPage_Unloaded;
    }

    /// <summary>
    /// Stop followed by Start restarts the countdown, so each new message gets the full three
    /// seconds. For example, a message at t=0 and another at t=2 are cleared at t=5. An empty
    /// message only stops the timer.
    /// </summary>
    private void ViewModel_PropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(OnboardingViewModel.StatusMessage))
            if (!string.IsNullOrEmpty(ViewModel.StatusMessage))
            {
                _statusMessageTimer?.Stop();
                _statusMessageTimer?.Start();
            }
            else
            {
                _statusMessageTimer?.Stop();
            }
    }

    /// <summary>
    /// DispatcherTimer repeats, so it is stopped first. Clearing StatusMessage raises
    /// PropertyChanged again, which takes the empty branch above and stops the already stopped
    /// timer.
    /// </summary>
    private void StatusMessageTimer_Tick(object? sender, object e)
    {
        _statusMessageTimer?.Stop();
        ViewModel.StatusMessage = string.Empty;
    }

    /// <summary>
    /// Clears the view model's error when the user dismisses the bar.
    /// </summary>
    private void ErrorInfoBar_Closed(InfoBar sender, InfoBarClosedEventArgs args)
    {
        ViewModel.ErrorMessage = string.Empty;
    }

    /// <summary>
    /// Clicks are ignored unless the sender is a Button whose Tag holds an InvitationDetailDTO.
    /// </summary>
    private async void AcceptInvitation_Click(object sender, RoutedEventArgs e)
    {
        if (sender is Button button && button.Tag is InvitationDetailDTO invitation)
            await ViewModel.AcceptInvitationCommand.ExecuteAsync(invitation);
    }

    private async void DeclineInvitation_Click(object sender, RoutedEventArgs e)
    {
        if (sender is Button button && button.Tag is InvitationDetailDTO invitation)
            await ViewModel.DeclineInvitationCommand.ExecuteAsync(invitation);
    }

    /// <summary>
    /// Resets the name, error and validity so a previous attempt's state doesn't show in the new
    /// dialog.
    /// </summary>
    private async void CreateFamilyButton_Click(object sender, RoutedEventArgs e)
    {
        ViewModel.FamilyName = string.Empty;
        ViewModel.FamilyNameError = string.Empty;
        ViewModel.IsFamilyNameValid = false;

        var dialog = new ContentDialog
        {
            Title = "Create Your Family",
            PrimaryButtonText = "Create",
            CloseButtonText = "Cancel",
            XamlRoot = XamlRoot,
            DefaultButton = ContentDialogButton.Primary
        };

        var contentPanel = new StackPanel { Spacing = 12 };

        var instructionText = new TextBlock
        {
            Text = "Enter a name for your family. This will be visible to all family members.",
            TextWrapping = TextWrapping.Wrap,
            Margin = new Thickness(0, 0, 0, 8)
        };

        var timeZoneHeading = new TextBlock
        {
            Text = "Family timezone",
            FontWeight = FontWeights.SemiBold
        };

        // Starts on the view model's current zone; the handler below writes back only non-null
        // preset selections.
        var timeZoneCombo = new ComboBox
        {
            ItemsSource = ViewModel.TimeZonePresets,
            DisplayMemberPath = nameof(Core.Helpers.Time.TimeZonePresetOption.DisplayName),
            SelectedItem = ViewModel.SelectedFamilyTimeZone,
            HorizontalAlignment = HorizontalAlignment.Stretch,
            IsTextSearchEnabled = true,
            Margin = new Thickness(0, 0, 0, 4)
        };

        timeZoneCombo.SelectionChanged += (_, _) =>
        {
            if (timeZoneCombo.SelectedItem is Core.Helpers.Time.TimeZonePresetOption preset)
                ViewModel.SelectedFamilyTimeZone = preset;
        };

        var timeZoneHintText = new TextBlock
        {
            Text = "We picked this from this PC. Change it if your family lives in another timezone.",
            TextWrapping = TextWrapping.Wrap,
            Opacity = 0.85,
            FontSize = 12,
            Margin = new Thickness(0, 0, 0, 8)
        };

        var familyNameTextBox = new TextBox
        {
            PlaceholderText = "e.g., The Smith Family",
            MaxLength = 50,
            TabIndex = 0
        };

        AutomationProperties.SetName(familyNameTextBox, "Family name");
        AutomationProperties.SetHelpText(familyNameTextBox, "Enter a name for your family. Maximum 50 characters.");
        AutomationProperties.SetLiveSetting(familyNameTextBox, AutomationLiveSetting.Polite);

        // Each keystroke copies the text into the view model, revalidates it and recomputes the
        // Create button directly. The property-change handlers below may recompute it again.
        familyNameTextBox.TextChanged += (s, args) =>
        {
            ViewModel.FamilyName = familyNameTextBox.Text;
            ViewModel.ValidateFamilyName();
            dialog.IsPrimaryButtonEnabled = ViewModel.IsFamilyNameValid && !ViewModel.IsCreatingFamily;
        };

        var errorTextBlock = new TextBlock
        {
            TextWrapping = TextWrapping.Wrap,
            Visibility = Visibility.Collapsed,
            Foreground = Application.Current.Resources["SystemFillColorCriticalBrush"] as Brush
                         ?? new SolidColorBrush(Colors.Red)
        };

        AutomationProperties.SetName(errorTextBlock, "Validation error");
        AutomationProperties.SetLiveSetting(errorTextBlock, AutomationLiveSetting.Assertive);

        // Declared as null first so the finally block can test them before removing them.
        PropertyChangedEventHandler? viewModelPropertyChanged = null;
        PropertyChangedEventHandler? viewModelCreatingFamilyChanged = null;

        // Shows the validation error text only while FamilyNameError is non-empty, and re-enables
        // Create only when the name is valid and no creation is running.
        viewModelPropertyChanged = (s, args) =>
        {
            if (args.PropertyName == nameof(OnboardingViewModel.FamilyNameError))
            {
                errorTextBlock.Text = ViewModel.FamilyNameError;
                errorTextBlock.Visibility = string.IsNullOrEmpty(ViewModel.FamilyNameError)
                    ? Visibility.Collapsed
                    : Visibility.Visible;
            }
            else if (args.PropertyName == nameof(OnboardingViewModel.IsFamilyNameValid) ||
                     args.PropertyName == nameof(OnboardingViewModel.IsCreatingFamily))
            {
                dialog.IsPrimaryButtonEnabled = ViewModel.IsFamilyNameValid && !ViewModel.IsCreatingFamily;
            }
        };

        var loadingRing = new ProgressRing
        {
            IsActive = false,
            Width = 24,
            Height = 24,
            Visibility = Visibility.Collapsed
        };

        AutomationProperties.SetName(loadingRing, "Creating family");
        AutomationProperties.SetLiveSetting(loadingRing, AutomationLiveSetting.Polite);

        // While creation is in progress, shows the spinning ring and keeps Create disabled.
        viewModelCreatingFamilyChanged = (s, args) =>
        {
            if (args.PropertyName == nameof(OnboardingViewModel.IsCreatingFamily))
            {
                loadingRing.IsActive = ViewModel.IsCreatingFamily;
                loadingRing.Visibility = ViewModel.IsCreatingFamily
                    ? Visibility.Visible
                    : Visibility.Collapsed;
                dialog.IsPrimaryButtonEnabled = ViewModel.IsFamilyNameValid && !ViewModel.IsCreatingFamily;
            }
        };

        ViewModel.PropertyChanged += viewModelPropertyChanged;
        ViewModel.PropertyChanged += viewModelCreatingFamilyChanged;

        // Enter submits from inside the open dialog, so the ring is visible during creation. The
        // dialog is hidden only if the command leaves ErrorMessage empty; otherwise it stays open
        // for correction. Hide makes ShowAsync return None rather than Primary, so the create
        // command is not run a second time below.
        familyNameTextBox.KeyDown += async (s, args) =>
        {
            if (args.Key == Windows.System.VirtualKey.Enter && dialog.IsPrimaryButtonEnabled)
            {
                args.Handled = true;
                await ViewModel.CreateFamilyCommand.ExecuteAsync(null);
                if (string.IsNullOrEmpty(ViewModel.ErrorMessage)) dialog.Hide();
            }
        };

        contentPanel.Children.Add(instructionText);
        contentPanel.Children.Add(timeZoneHeading);
        contentPanel.Children.Add(timeZoneCombo);
        contentPanel.Children.Add(timeZoneHintText);
        contentPanel.Children.Add(familyNameTextBox);
        contentPanel.Children.Add(errorTextBlock);
        contentPanel.Children.Add(loadingRing);

        dialog.Content = contentPanel;
        // Create stays disabled until validation first succeeds.
        dialog.IsPrimaryButtonEnabled = false;

        try
        {
            // When Create is clicked, the dialog has already closed by the time the command runs,
            // so the ring and error text inside it are not seen on that path.
            var result = await dialog.ShowAsync();
            if (result == ContentDialogResult.Primary) await ViewModel.CreateFamilyCommand.ExecuteAsync(null);
        }
        finally
        {
            // Runs even if ShowAsync or the command throws, so these handlers do not keep updating
            // a discarded dialog.
            if (viewModelPropertyChanged != null) ViewModel.PropertyChanged -= viewModelPropertyChanged;
            if (viewModelCreatingFamilyChanged != null)
                ViewModel.PropertyChanged -= viewModelCreatingFamilyChanged;
        }
    }
}
