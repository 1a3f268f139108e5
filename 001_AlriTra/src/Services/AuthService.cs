using ApplicationInsights.Core.Interfaces;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Services.DTO.Auth;
using B2C.Contracts.DTOs;
using B2C.Contracts.Services;

namespace AlriTra.Services;

/// <summary>
/// Signs the user in and out. Sign-in, registration and password reset go through B2C; the tokens
/// it issues are stored, put on the API client's headers and later rotated by the token service.
/// </summary>
public class AuthService : IAuthService
{
    private const string ResendConfirmationEmailPath = "Auth/resendConfirmationEmail";

    private readonly IB2CService _b2cService;
    private readonly ITokenService _tokenService;
    private readonly ITokenStorageService _tokenStorageService;
    private readonly IUserInfoStorageService _userInfoStorageService;
    private readonly ICurrentUserService _currentUserService;
    private readonly IHttpClientService _httpClientService;
    private readonly IClientPresenceApiClient _clientPresenceApiClient;
    private readonly ILoggerService _logger;

    /// <summary>
    /// Set by InvokekAuthentication and cleared by Logout, so it tells whether this session has been
    /// signed in, while IsAuthenticated only tells whether the stored access token is still valid.
    /// </summary>
    private volatile bool _isUserAuthenticated;

    public event Action AuthStatusChanged;

    public AuthService(
        IB2CService b2cService,
        ITokenService tokenService,
        ITokenStorageService tokenStorageService,
        IUserInfoStorageService userInfoStorageService,
        ICurrentUserService currentUserService,
        IHttpClientService httpClientService,
        IClientPresenceApiClient clientPresenceApiClient,
        ILoggerService logger)
    {
        _b2cService = b2cService;
        _tokenService = tokenService;
        _tokenStorageService = tokenStorageService;
        _userInfoStorageService = userInfoStorageService;
        _currentUserService = currentUserService;
        _httpClientService = httpClientService;
        _clientPresenceApiClient = clientPresenceApiClient;
        _logger = logger;
    }

    public bool GetIsUserAuthenticated() => _isUserAuthenticated;

    public bool IsAuthenticated() => _tokenService.IsCurrentTokenValid();

    public async Task Login(string username, string password)
    {
        B2CToken token;
        try
        {
            token = await _b2cService.Authenticate(username, password);
        }
        catch (HttpRequestException ex)
        {
            // A refused sign-in carries the service's error text, which the caller reads to pick
            // out an unconfirmed account.
            throw new UserRegistrationException(ex.Message, ex);
        }
        catch (Exception ex)
        {
            throw new UserAuthenticationException("Sign-in failed for " + username, ex);
        }

        // The object id names the user's token entries, so it is saved before the tokens.
        var userInfo = _tokenService.GetJwtUserInformation(token.Access_Token);
        if (!string.IsNullOrEmpty(userInfo?.Odi))
        {
            _userInfoStorageService.SaveOidUserInfo(userInfo.Odi, userInfo.Email ?? username);
        }

        _tokenStorageService.StoreTokens(new Tokens(token.Access_Token, token.Refresh_Token));
        await InvokekAuthentication();

        // The activation service is resolved here rather than injected: its tracking services
        // depend on this service. A child whose protection cannot start gets
        // ChildEnforcementInitializationException while already signed in.
        var activationService = App.GetService<IActivationService>();
        activationService.ReactivateAfterLogout();
        await activationService.InitializeMyInformation();
    }

    public Task InvokekAuthentication()
    {
        var accessToken = _tokenStorageService.RetrieveAccessToken();
        if (!string.IsNullOrEmpty(accessToken))
        {
            _httpClientService.UpdateAuthenticationHeaders(accessToken);
        }

        _isUserAuthenticated = true;
        _clientPresenceApiClient.ResumeHeartbeats();
        AuthStatusChanged?.Invoke();
        return Task.CompletedTask;
    }

    public async Task Logout(LogoutReason reason)
    {
        _logger.LogEvent("Logout", new Dictionary<string, string>
        {
            { "trigger", reason.Trigger.ToString() },
            { "cause", reason.Cause ?? string.Empty }
        });

        // Heartbeats stop before the tokens go, so the background loop cannot flood 401s.
        _clientPresenceApiClient.SuppressHeartbeats();

        try
        {
            // Cancels a child's enforcement start-up that may still be running.
            await App.GetService<IActivationService>().DeactivateAsync();
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }

        // Tokens are removed while the object id that names them is still stored.
        _tokenStorageService.RemoveTokens();
        _httpClientService.RemoveAuthenticationHeaders();
        _currentUserService.ClearInfo();
        _userInfoStorageService.ClearUserInfo();

        // The shell answers the change by going to the login page.
        _isUserAuthenticated = false;
        AuthStatusChanged?.Invoke();
    }

    /// <summary>
    /// The parent's credentials go to the server with the request that stops availability
    /// monitoring for this child. The local sign-out follows either way; false tells the caller
    /// that monitoring could not be stopped.
    /// </summary>
    public async Task<bool> LogoutAuthorized(string parentUserId, string parentPassword)
    {
        var monitoringDisabled = false;
        try
        {
            monitoringDisabled = await _clientPresenceApiClient.DisableMonitoringAsync(parentUserId, parentPassword, CancellationToken.None);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }

        await Logout(new LogoutReason(LogoutTrigger.ParentAuthorized));
        return monitoringDisabled;
    }

    public async Task Register(string username, string password)
    {
        try
        {
            await _b2cService.CreateAsync(new CreateB2CUserDTO(username, password));
        }
        catch (Exception ex)
        {
            throw new UserRegistrationException(ex.Message, ex);
        }
    }

    /// <summary>
    /// Opens the B2C password reset page in the browser.
    /// </summary>
    public async Task InitiatePasswordResetAsync(string email)
    {
        try
        {
            await _b2cService.TriggerPasswordResetFlow(email);
        }
        catch (Exception ex)
        {
            throw new PasswordResetException("Could not open the password reset page.", ex);
        }
    }

    public async Task ResendConfirmationEmailAsync(string email)
    {
        var response = await _httpClientService.PostOnlineOnlyAsync(
            ResendConfirmationEmailPath,
            new { email },
            CancellationToken.None,
            isAnonymousRequest: true);

        if (!response.HttpResponseMessage.IsSuccessStatusCode)
        {
            throw new HttpRequestException(
                "Failed to resend confirmation email: " + response.HttpResponseMessage.StatusCode,
                null,
                response.HttpResponseMessage.StatusCode);
        }
    }

    public void RepairVaultLookupFromBearerToken()
    {
        try
        {
            var accessToken = _tokenStorageService.RetrieveAccessToken();
            if (string.IsNullOrEmpty(accessToken))
            {
                return;
            }

            var userInfo = _tokenService.GetJwtUserInformation(accessToken);
            if (!string.IsNullOrEmpty(userInfo?.Odi))
            {
                _userInfoStorageService.SaveOId(userInfo.Odi);
            }

            if (!string.IsNullOrEmpty(userInfo?.Email))
            {
                _userInfoStorageService.SaveVaultLookupEmail(userInfo.Email);
            }
        }
        catch (ArgumentException ex)
        {
            // The stored token could not be read; the lookup stays as it was.
            _logger.LogException(ex);
        }
    }
}
