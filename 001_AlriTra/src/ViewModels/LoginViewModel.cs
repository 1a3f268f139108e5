/*
 * Backs the sign-in screen. The constructor starts reading a remembered email from local settings.
 * The login command checks that both fields are filled, calls the auth service, stores or clears
 * the remembered email, and then navigates to family management. Failures become user-facing
 * messages; a UserRegistrationException whose text mentions email confirmation also switches on
 * the resend-confirmation path. IsLoading is written by hand so that setting it also raises change
 * notifications for LoaderVisibility and IsNotLoading.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Exceptions;
using AlriTra.Helpers;
using AlriTra.Models;
using Microsoft.UI.Xaml;

namespace AlriTra.ViewModels;

public partial class LoginViewModel : ObservableObject, INavigationAware
{
    private readonly INavigationService _navigationService;
    private readonly IAuthService _authService;
    private readonly ILocalSettingsService _localSettingsService;
    [ObservableProperty]
    private string _username = "";

    [ObservableProperty]
    private string _password = "";

    [ObservableProperty]
    private string _errorMessage = "";

    [ObservableProperty]
    private bool _isErrorMessageVisible;

    [ObservableProperty]
    private string _text = string.Empty;

    [ObservableProperty]
    private bool _showPassword;

    [ObservableProperty]
    private bool _rememberMe;

    [ObservableProperty]
    private bool _isEmailConfirmationNeeded;

    [ObservableProperty]
    private bool _isResendingConfirmation;

    [ObservableProperty]
    private string _resendConfirmationMessage = "";

    [ObservableProperty]
    private bool _isResendMessageVisible;
    /// <summary>
    /// Backing field for the hand-written IsLoading property below, because its setter must also
    /// notify the two derived properties.
    /// </summary>
    private bool _isLoading;

    public LoginViewModel(
        INavigationService navigationService,
        IAuthService authService,
        ILocalSettingsService localSettingsService)
    {
        _navigationService = navigationService;
        _authService = authService;
        _localSettingsService = localSettingsService;

        // This call is not awaited, so the constructor returns before the saved email is read, and
        // Username and RememberMe may be filled in after the view has bound.
        LoadSavedCredentials();
    }

    public bool IsLoading
    {
        get => _isLoading;
        // Raises notifications even when the value is unchanged, so LoaderVisibility and
        // IsNotLoading are re-read after every assignment.
        set
        {
            _isLoading = value;
            OnPropertyChanged(nameof(IsLoading));
            OnPropertyChanged(nameof(LoaderVisibility));
            OnPropertyChanged(nameof(IsNotLoading));
        }
    }

    public Visibility LoaderVisibility => IsLoading ? Visibility.Visible : Visibility.Collapsed;
    public bool IsNotLoading => !IsLoading;

    private async void LoadSavedCredentials()
    {
        // Any failure while reading is swallowed, leaving Username empty and RememberMe false.
        try
        {
            string? savedEmail = await _localSettingsService.ReadSettingAsync<string>("RememberedUsername");
            // SaveCredentials clears the setting by writing an empty string, and this check treats
            // that the same as no saved value.
            if (!string.IsNullOrEmpty(savedEmail))
            {
                Username = savedEmail;
                RememberMe = true;
            }
        }
        catch
        {
            // Ignore errors loading saved credentials
        }
    }

    private async Task SaveCredentials()
    {
        // Writes an empty value instead of removing the key; LoadSavedCredentials reads that back
        // as nothing remembered.
        if (RememberMe && !string.IsNullOrEmpty(Username))
        {
            await _localSettingsService.SaveSettingAsync("RememberedUsername", Username);
        }
        else
        {
            // Clear saved credentials if remember me is unchecked
            await _localSettingsService.SaveSettingAsync("RememberedUsername", string.Empty);
        }
    }

    [RelayCommand]
    private async Task Login()
    {
        // Clears all error and resend state first, so leftovers from an earlier attempt don't show
        // beside the new result.
        ErrorMessage = string.Empty;
        IsErrorMessageVisible = false;
        IsEmailConfirmationNeeded = false;
        IsResendMessageVisible = false;

        if (CanLogin())
        {
            IsLoading = true;

            try
            {
                Text = "Logging in...";
                // The credentials are saved and navigation happens only if Login returns without
                // throwing; any exception skips both.
                await _authService.Login(Username, Password);

                // Save credentials after successful login if Remember Me is checked
                await SaveCredentials();
                await Task.CompletedTask;
                await _navigationService.NavigateToFamilyManagementViewModelAsync(null);
            }
            catch (ChildEnforcementInitializationException)
            {
                ErrorMessage = "You are signed in, but required child protection could not start. Please retry or restart AlriTra.";
                IsErrorMessageVisible = true;
            }
            catch (UserRegistrationException ex)
            {
                // The check ignores case. For example, "Email not confirmed" becomes "email not
                // confirmed", which passes the second test, so the resend option is shown instead
                // of the raw message.
                var message = ex.Message.ToLowerInvariant();
                if ((message.Contains("confirm") && message.Contains("email")) ||
                    (message.Contains("email") && message.Contains("not confirmed")) ||
                    message.Contains("needs email confirmation"))
                {
                    ErrorMessage = "Your email address has not been confirmed. Please check your inbox for a confirmation link or request a new one.";
                    IsEmailConfirmationNeeded = true;
                }
                else
                {
                    // Other registration errors show the exception's own message unchanged.
                    ErrorMessage = ex.Message;
                }

                IsErrorMessageVisible = true;
            }
            catch (Exception)
            {
                ErrorMessage = "Login failed. Please check your details and try again.";
                IsErrorMessageVisible = true;
            }
            finally
            {
                // Runs on every path through the try block, including after navigation.
                IsLoading = false;
            }
        }
        else
        {
            ErrorMessage = "Please enter both email and password.";
            IsErrorMessageVisible = true;
        }
    }

    [RelayCommand]
    private async Task ResendConfirmationEmail()
    {
        // Username also serves as the email address for resending.
        if (string.IsNullOrEmpty(Username))
        {
            ResendConfirmationMessage = "Please enter your email address first.";
            IsResendMessageVisible = true;
            return;
        }

        IsResendingConfirmation = true;
        ResendConfirmationMessage = string.Empty;
        IsResendMessageVisible = false;

        try
        {
            await _authService.ResendConfirmationEmailAsync(Username);
            ResendConfirmationMessage = "Confirmation email sent successfully. Please check your inbox.";
            IsResendMessageVisible = true;

            // After success, IsResendingConfirmation stays true for five more seconds before the
            // finally block clears it, so the busy flag remains set while the success message is
            // shown.
            await Task.Delay(5000);
        }
        catch (Exception ex)
        {
            // A message that already carries the service's failure prefix is shown as it is; any
            // other error is replaced by a generic message.
            ResendConfirmationMessage = ex.Message.Contains("Failed to resend confirmation email:")
                ? ex.Message
                : "Failed to resend confirmation email. Please try again later.";
            IsResendMessageVisible = true;
        }
        finally
        {
            IsResendingConfirmation = false;
        }
    }
    [RelayCommand]
    private void ForgotPassword()
    {
        // Passes false as the third argument, where Register and the forgot-password page's back
        // navigation pass true.
        _navigationService.NavigateTo(typeof(ForgotPasswordViewModel).FullName!, null, false);
    }

    private bool CanLogin()
    {
        // Only null or empty values are rejected; input made only of whitespace passes.
        return !string.IsNullOrEmpty(Username) && !string.IsNullOrEmpty(Password);
    }

    [RelayCommand]
    private void Register()
    {
        _navigationService.NavigateTo(typeof(RegistrationViewModel).FullName!, null, true);
    }

    [RelayCommand]
    private void TogglePasswordVisibility()
    {
        ShowPassword = !ShowPassword;
    }

    public void OnNavigatedTo(object parameter)
    {
    }

    public void OnNavigatedFrom()
    {
    }
}
