/*
 * Drives a forgot-password screen. The reset command shows a status message and the loading flag
 * while the auth service starts the reset, then waits two seconds and navigates back to login. If
 * the call fails, an error message is shown instead. Both navigation hooks clear the message and
 * flag, so each visit starts blank.
 */
using System;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;

namespace AlriTra.ViewModels;

public partial class ForgotPasswordViewModel : ObservableObject, INavigationAware
{
    private readonly INavigationService _navigationService;
    private readonly IAuthService _authService;

    [ObservableProperty]
    private string _statusMessage = string.Empty;

    [ObservableProperty]
    private bool _isLoading;

    public ForgotPasswordViewModel(
        INavigationService navigationService,
        IAuthService authService)
    {
        _navigationService = navigationService;
        _authService = authService;
    }

    [RelayCommand]
    private async Task ResetPassword()
    {
        // IsLoading is cleared in the finally block on both success and failure, so the busy state
        // cannot stay set.
        IsLoading = true;
        StatusMessage = "Opening password reset page in your browser...";

        try
        {
            // Opens the browser to the password reset page
            await _authService.InitiatePasswordResetAsync(string.Empty);

            // Short pause, then go back to the login page
            await Task.Delay(2000);
            BackToLogin();
        }
        catch (Exception)
        {
            // The exception's details are discarded; only this generic text reaches the view.
            StatusMessage = "Failed to open password reset page. Please try again.";
        }
        finally
        {
            IsLoading = false;
        }
    }

    [RelayCommand]
    private void BackToLogin()
    {
        _navigationService.NavigateTo(typeof(LoginViewModel).FullName!, null, true);
    }

    public void OnNavigatedTo(object parameter)
    {
        // Resetting on arrival keeps a message from an earlier visit from showing again.
        StatusMessage = string.Empty;
        IsLoading = false;
    }

    public void OnNavigatedFrom()
    {
        IsLoading = false;
        StatusMessage = string.Empty;
    }
}
