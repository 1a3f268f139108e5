/*
 * Gates leaving the app behind a password check. The bound Password goes to the user service, and
 * a verified result shows a farewell, pauses one second and asks the application service to exit.
 * After the call returns, the result's HTTP status code picks the message shown in Text.
 * ValidatePassword checks only the password's length and does not call the service.
 */
using System;
using System.Net;
using System.Threading.Tasks;

using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;

using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.V2.User;

namespace AlriTra.ViewModels;
public partial class ExitViewModel : ObservableObject
{
    public IApplicationService _applicationService { get; }
    private readonly IUserServiceV2 _userServiceV2;
    private readonly IFullTrustService _fullTrustService;

    /// <summary>
    /// Text starts as DefaultText and is replaced by one of the other two messages after each
    /// verification attempt.
    /// </summary>
    readonly string DefaultText = "Please enter your password to exit the app.";
    readonly string PasswordIncorrectText = "Whoops... Incorrect Password!";
    readonly string NotPermittedText = "You are not permitted to exit the app.";

    [ObservableProperty]
    private string _password = string.Empty;

    [ObservableProperty]
    private bool _isPasswordFormatValid;

    [ObservableProperty]
    private bool _isNotPermitted;

    [ObservableProperty]
    private string _text = string.Empty;

    public ExitViewModel(IUserServiceV2 userServiceV2, IApplicationService applicationService, IFullTrustService fullTrustService)
    {
        _userServiceV2 = userServiceV2;
        _applicationService = applicationService;
        _fullTrustService = fullTrustService;

        Text = DefaultText;
    }

    [RelayCommand] async Task VerifyAndExit()
    {
        VerifyParent result = await _userServiceV2.VerifyParentExitAsync(new VerifyParentExitDTO(Password));
        // On success the one-second delay lets the farewell text show before the exit request is
        // made.
        if (result.IsPasswordVerified)
        {
            Text = "Goodbye!";
            await Task.Delay(1000);

            _applicationService.ExitApplicationAuthorized();
        }

        // Runs after every attempt, including a verified one once the exit call returns, and
        // overwrites Text from the returned status code.
        UpdateUIByHttpsStatusCode(result.StatusCode);
    }

    private void UpdateUIByHttpsStatusCode(HttpStatusCode statusCode)
    {
        // Forbidden maps to the not-permitted message, while OK and every other code, such as 401
        // or 500, show the incorrect-password message.
        Text = statusCode switch
        {
            HttpStatusCode.OK => PasswordIncorrectText,
            HttpStatusCode.Forbidden => NotPermittedText,
            _ => PasswordIncorrectText
        };
    }

    public void ValidatePassword()
    {
        // For example, "abc12" gives false and "abc123" gives true.
        IsPasswordFormatValid = Password.Length >= 6;
    }
}
