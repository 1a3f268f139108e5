/*
 * Backs a registration screen. Setting Email, Password or ConfirmPassword runs validators that
 * update error messages, validity flags and IsSubmitButtonEnabled. The Register command registers
 * and then logs in through the auth service with the same credentials before navigating onward.
 * The three validation methods share the IsValidEmail, IsValidPassword and DoPasswordsMatch flags,
 * and ValidateEverything combines them. Progress and error text for the view is sent through
 * StatusMessage.
 */
using System.Linq;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using FluentValidation.Results;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Helpers.Validators;
using AlriTra.Helpers;

namespace AlriTra.ViewModels;

public partial class RegistrationViewModel : ObservableObject, INavigationAware
{
    private string _email = string.Empty;
    private readonly INavigationService _navigationService;
    private readonly IAuthService _authService;
    private readonly EmailValidator _emailValidator = new();
    private readonly PasswordValidator _passwordValidator = new();

    [ObservableProperty]
    private bool _isValidEmail;
    [ObservableProperty]
    private string _emailValidationMessage = string.Empty;
    private string _password = string.Empty;
    [ObservableProperty]
    private string _passwordErrorMessage = string.Empty;
    private string _confirmPassword = string.Empty;
    [ObservableProperty]
    private bool _isValidPassword;
    [ObservableProperty]
    private bool _doPasswordsMatch;
    [ObservableProperty]
    private bool _showPassword;
    [ObservableProperty]
    private string _statusMessage = string.Empty;

    [ObservableProperty]
    private bool _isLoading;
    [ObservableProperty]
    private bool _isSubmitButtonEnabled;

    public RegistrationViewModel(INavigationService navigationService, IAuthService authService)
    {
        _navigationService = navigationService;
        _authService = authService;
    }

    public string Email
    {
        get => _email;
        set
        {
            // SetProperty returns false when the value is unchanged, so validation runs only on a
            // real change.
            if (SetProperty(ref _email, value))
            {
                ValidateEmail();
                OnPropertyChanged(nameof(EmailValidationMessage));
            }
        }
    }

    public string Password
    {
        get => _password;
        set
        {
            if (SetProperty(ref _password, value))
            {
                // The password is validated before the confirmation because
                // ValidateConfirmPassword reads the IsValidPassword value that this call
                // refreshes.
                ValidatePassword();
                ValidateConfirmPassword();
                OnPropertyChanged(nameof(PasswordErrorMessage));
            }
        }
    }

    public string ConfirmPassword
    {
        get => _confirmPassword;
        set
        {
            if (SetProperty(ref _confirmPassword, value))
            {
                ValidateConfirmPassword();
                OnPropertyChanged(nameof(PasswordErrorMessage));
            }
        }
    }

    [RelayCommand]
    private void TogglePasswordVisibility()
    {
        ShowPassword = !ShowPassword;
    }

    [RelayCommand]
    private async Task Register()
    {
        // CanRegister accepts any non-empty fields whose passwords match; it does not consult
        // IsValidEmail or IsValidPassword.
        if (CanRegister())
        {
            IsLoading = true;
            UpdateText(string.Empty);

            try
            {
                UpdateText("Registering your account...");
                // An exception from either Register or Login falls into the catch below, so the
                // user sees one combined message for both steps.
                await _authService.Register(Email, Password);

                await Task.Delay(1000); // Small delay for better UX
                UpdateText("Registration successful! Logging in to your new account...");

                await _authService.Login(Email, Password);

                // Navigate to family management after successful login
                await _navigationService.NavigateToFamilyManagementViewModelAsync();
            }
            catch
            {
                await Task.Delay(1000); // Small delay for better UX
                UpdateText("An error occurred during registration or login. Please try again.");
            }
            finally
            {
                // This runs on success and on failure, so the loading state never stays on after
                // an attempt.
                IsLoading = false;
            }
        }
        else
        {
            UpdateText("Please fill in all fields correctly.");
        }
    }

    private void UpdateText(string statusMessage)
    {
        StatusMessage = statusMessage;
        OnPropertyChanged(nameof(StatusMessage));
    }

    [RelayCommand]
    private void Login()
    {
        UpdateText("Registration successful! Logging in to your new account...");
        IsLoading = true;
        // The login view is located by its view model's full type name.
        _navigationService.NavigateTo(typeof(LoginViewModel).FullName!);
        IsLoading = false;
    }

    private bool CanRegister()
    {
        ValidatePassword();
        return !string.IsNullOrEmpty(Email) &&
               !string.IsNullOrEmpty(Password) &&
               !string.IsNullOrEmpty(ConfirmPassword) &&
               Password == ConfirmPassword;
    }

    public void OnNavigatedTo(object parameter)
    {
    }

    public void OnNavigatedFrom()
    {
        IsLoading = true;
        StatusMessage = string.Empty;
    }

    private void ValidateEmail()
    {
        ValidationResult result = _emailValidator.Validate(Email);
        // Only the first failure is shown; for example, two broken rules produce just the first
        // rule's message.
        string errorMessage = result.IsValid ? string.Empty : result.Errors.FirstOrDefault()?.ErrorMessage;

        EmailValidationMessage = errorMessage ?? string.Empty;
        IsValidEmail = result.IsValid;

        ValidateEverything();
    }

    private void ValidatePassword()
    {
        ValidationResult result = _passwordValidator.Validate(Password);
        // This sets IsValidPassword together with the message and then recomputes the submit flag,
        // which keeps the flags consistent for ValidateConfirmPassword.
        PasswordErrorMessage = !result.IsValid
            ? result.Errors.FirstOrDefault()?.ErrorMessage ?? string.Empty
            : string.Empty;

        IsValidPassword = result.IsValid;

        ValidateEverything();
    }

    private void ValidateConfirmPassword()
    {
        // The equality check is ordinal and case-sensitive, so "Abc" against "abc" leaves the flag
        // false.
        DoPasswordsMatch = Password.Equals(ConfirmPassword);

        // When the password is invalid, its validator message is kept instead of being replaced by
        // a mismatch message. The submit flag is already false from ValidatePassword, so skipping
        // the recompute changes nothing.
        if (!IsValidPassword)
        {
            return;
        }

        // An empty confirmation clears the message, so no warning shows before the user types.
        // DoPasswordsMatch is still false, so submit stays disabled.
        if (string.IsNullOrEmpty(ConfirmPassword))
        {
            PasswordErrorMessage = string.Empty;
        }
        else if (!DoPasswordsMatch)
        {
            PasswordErrorMessage = "Passwords do not match. Please check!";
        }
        else
        {
            PasswordErrorMessage = string.Empty;
        }

        ValidateEverything();
    }

    private void ValidateEverything()
    {
        // Submit is enabled only when all three flags hold. For example, a valid email with a
        // valid password and an empty confirmation gives false.
        IsSubmitButtonEnabled = IsValidEmail && IsValidPassword && DoPasswordsMatch;
    }
}
