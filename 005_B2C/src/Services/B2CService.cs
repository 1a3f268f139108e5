/*
 * Signs users in to Azure AD B2C with email and password, refreshes their tokens, and manages B2C
 * user accounts (create, delete, password change, email change, lookup by email). Sign-in and
 * refresh post form fields to the token endpoint. Every account operation first fetches a new
 * app-level token through GetClientCredentialTokenAsync and sends it with a request built from the
 * configuration service's URLs. VerifyUserAsync and Authenticate share AuthenticateAsync: the
 * first turns a non-2xx reply into false, the second into an HttpRequestException. Each public
 * method passes a listed set of exception types to the logger unchanged and wraps anything else in
 * an exception carrying a context message.
 */
using B2C.Contracts.DTOs;
using B2C.Contracts.Http;
using B2C.Contracts.Services;
using B2C.Exceptions;
using B2C.Helpers;
using Configurations;
using static B2C.Contracts.DTOs.Extentions;
using static B2C.Contracts.DTOs.Validator;

namespace B2C.Services;

public class B2CService : IB2CService
{
    /// <summary>
    /// Performs the HTTP calls and hands back Response wrappers holding the success flag, the
    /// deserialized body and the raw response message.
    /// </summary>
    private readonly IHttpB2CService _client;
    /// <summary>
    /// Supplies the endpoint URLs and the form field sets for the password, refresh-token,
    /// client-credential and password-reset requests.
    /// </summary>
    private readonly IB2C_ConfigureService _configService;
    private readonly ApplicationInsights.Core.Interfaces.ILoggerService _logger;

    public B2CService(IHttpB2CService client,
        IB2C_ConfigureService b2C_ConfigurationService,
        ApplicationInsights.Core.Interfaces.ILoggerService logger)
    {
        _client = client;
        _configService = b2C_ConfigurationService;
        _logger = logger;
    }

    /// <summary>
    /// Verifies the provided user credentials using the B2C authentication endpoint.
    /// </summary>
    /// <param name="email">The user's email address (case-insensitive).</param>
    /// <param name="password">The user's password.</param>
    /// <returns>
    /// Returns <c>true</c> if authentication succeeds (HTTP 2xx),
    /// otherwise <c>false</c>.
    /// </returns>
    /// <exception cref="AzureAdTokenException">
    /// Thrown when obtaining or validating the Azure AD B2C access token fails.
    /// </exception>
    /// <exception cref="EmailNullException">
    /// Thrown when the provided email is null.
    /// </exception>
    /// <exception cref="EmailException">
    /// Thrown when the provided email is invalid.
    /// </exception>
    /// <exception cref="PasswordNullException">
    /// Thrown when the provided password is null.
    /// </exception>
    /// <exception cref="PasswordException">
    /// Thrown when the provided password is invalid.
    /// </exception>
    /// <exception cref="B2CRequestException">
    /// Thrown when the request to Azure AD B2C fails unexpectedly.
    /// </exception>
    /// <exception cref="HttpRequestException">
    /// Thrown when an HTTP communication error occurs.
    /// </exception>
    /// <exception cref="Exception">
    /// Represents any unexpected runtime error during the verification process.
    /// </exception>
    public async Task<bool> VerifyUserAsync(string email, string password)
    {
        // A sign-in that comes back with a non-2xx status yields false instead of throwing, so
        // callers can treat bad credentials as a plain answer. Validation and transport failures
        // still throw.
        try
        {
            var response = await AuthenticateAsync(email, password);
            if (!response.IsSuccessStatusCode) return false;
            return true;
        }
        catch (Exception e)
        when
           (e is AzureAdTokenException
            || e is EmailNullException
            || e is EmailException
            || e is PasswordNullException
            || e is PasswordException
            || e is B2CRequestException
            || e is HttpRequestException)
        {
            // Listed types go through the logger, and the exception it returns is thrown, so
            // callers can still catch them by type.
            throw _logger.LogAndReturnException(e);
        }
        catch (Exception e)
        {
            // Any other failure is wrapped with the email in the message, keeping the cause as the
            // inner exception.
            throw _logger.LogAndReturnException(new Exception("While login in user " + email, e));
        }
    }


    /// <summary>
    /// this method will authenticate the user and return the token
    /// </summary>
    /// <returns>
    /// b2c Response
    /// </returns>
    /// <exception cref="AzureAdTokenException"></exception>
    /// <exception cref="EmailNullException"></exception>
    /// <exception cref="EmailException"></exception>
    /// <exception cref="PasswordNullException"></exception>
    /// <exception cref="PasswordException"></exception>
    /// <exception cref="B2CRequestException"></exception>
    /// <exception cref="HttpRequestException"></exception>
    /// <exception cref="Exception"></exception>
    public async Task<B2CToken> Authenticate(string email, string password)
    {
        try
        {
            var response = await AuthenticateAsync(email, password);
            // A non-2xx reply becomes an HttpRequestException whose message B2CErrorHandler builds
            // from the response. That type is in the filter below, so it is logged and rethrown as
            // is rather than wrapped.
            if (!response.IsSuccessStatusCode)
                throw new HttpRequestException(await B2CErrorHandler.HandleRequestMessageError(response.ResponseMessage));

            return response.Content;
        }
        catch (Exception e)
        when
           (e is AzureAdTokenException
            || e is EmailNullException
            || e is EmailException
            || e is PasswordNullException
            || e is PasswordException
            || e is B2CRequestException
            || e is HttpRequestException)
        {
            throw _logger.LogAndReturnException(e);
        }
        catch (Exception e)
        {
            throw _logger.LogAndReturnException(new Exception("While login in user " + email, e));
        }
    }

    /// <exception cref="AzureAdTokenException"></exception>
    /// <exception cref="B2CRequestException"></exception>
    /// <exception cref="HttpRequestException"></exception>
    /// <exception cref="Exception"></exception>
    public async Task<B2CToken> RefreshTokenAsync(string refreshToken)
    {
        try
        {
            // Records only whether a refresh token was given and its length (or "0" when null),
            // never the token itself.
            _logger.LogEvent("RefreshTokenRequest", new Dictionary<string, string>
            {
                { "hasRefreshToken", (!string.IsNullOrEmpty(refreshToken)).ToString() },
                { "refreshTokenLength", refreshToken?.Length.ToString() ?? "0" }
            });

            // Refresh uses the same token endpoint as password sign-in; only the form fields from
            // GetUserRefreshTokenCredentialsHeaders differ.
            var tokenEndpoint = _configService.GetB2CAuthEndpoint();
            var requestContent = new FormUrlEncodedContent(
                _configService.GetUserRefreshTokenCredentialsHeaders(refreshToken));

            var response = await _client.PostAsync<B2CToken>(tokenEndpoint, requestContent);

            // A failure is logged with its status and endpoint before the exception is thrown. The
            // exception message then combines the status with the error text parsed from the
            // response.
            if (!response.IsSuccessStatusCode)
            {
                _logger.LogEvent("RefreshTokenFailure", new Dictionary<string, string>
                {
                    { "statusCode", response.ResponseMessage.StatusCode.ToString() },
                    { "endpoint", tokenEndpoint }
                });

                var error = await B2CErrorHandler.HandleRequestMessageError(response.ResponseMessage);
                throw new HttpRequestException(
                    $"Refresh token failed with status {response.ResponseMessage.StatusCode}: {error}");
            }

            // The success event records only whether an access token and a refresh token came
            // back.
            _logger.LogEvent("RefreshTokenSuccess", new Dictionary<string, string>
            {
                { "hasAccessToken", (!string.IsNullOrEmpty(response.Content?.Access_Token)).ToString() },
                { "hasRefreshToken", (!string.IsNullOrEmpty(response.Content?.Refresh_Token)).ToString() }
            });

            return response.Content;
        }
        catch (Exception e)
        when
           (e is AzureAdTokenException
            || e is B2CRequestException
            || e is HttpRequestException)
        {
            throw _logger.LogAndReturnException(e);
        }
        catch (Exception e)
        {
            throw _logger.LogAndReturnException(new Exception("Error refreshing token.", e));
        }
    }

    /// <summary>
    /// Create a new user in Azure AD B2C.
    /// </summary>
    /// <param name="dto">The user details including email, password etc.</param>
    /// <returns>The unique identifier of the created user.</returns>
    /// <exception cref="AzureAdTokenException"></exception>
    /// <exception cref="EmailNullException"></exception>
    /// <exception cref="EmailException"></exception>
    /// <exception cref="PasswordNullException"></exception>
    /// <exception cref="PasswordException"></exception>
    /// <exception cref="B2CRequestException"></exception>
    /// <exception cref="Exception"></exception>
    public async Task<string> CreateAsync(CreateB2CUserDTO dto)
    {
        try
        {
            // The body comes from the DTO's Email and Pswrd. GetUserEndpoint(null) gives the user
            // endpoint with no specific user id, and a new client-credential token is fetched for
            // this single call.
            var request = new RequestModel<B2CUser>
            {
                Content = new B2CUser(dto.Email, dto.Pswrd),
                Url = _configService.GetUserEndpoint(null),
                AuthorizationToken = await GetClientCredentialTokenAsync()
            };

            var response =
                await _client.PostAsync<B2CUser, IdentityId>(request);

            // A non-2xx reply becomes CreateUserAsyncException, which the typed filter below
            // passes on without wrapping.
            if (!response.IsSuccessStatusCode)
                throw new CreateUserAsyncException(await B2CErrorHandler.HandleRequestMessageError(response.ResponseMessage));

            // The new account's id is read from the IdentityId body of the reply.
            return response.Content.Id;
        }
        catch (Exception e)
        when
           (e is AzureAdTokenException
            || e is EmailNullException
            || e is EmailException
            || e is PasswordNullException
            || e is PasswordException
            || e is B2CRequestException
            || e is CreateUserAsyncException)
        {
            throw _logger.LogAndReturnException(e);
        }
        catch (Exception e)
        {
            // Unexpected failures are also wrapped in CreateUserAsyncException, so callers of
            // creation see that one type for every failure that is not in the filter list.
            throw _logger.LogAndReturnException(new CreateUserAsyncException("Error creating user", e));
        }
    }

    /// <exception cref="Exception"></exception>
    public async Task DeleteAsync(string identityId)
    {
        try
        {
            // The URL targets the single user identified by identityId, and the same URL serves
            // both as the request URL and as the DELETE message's URI.
            var url = _configService.GetUserEndpoint(identityId);

            var request = new RequestModel<HttpRequestMessage>
            {
                Content = new HttpRequestMessage(HttpMethod.Delete, url),
                Url = url,
                AuthorizationToken = await GetClientCredentialTokenAsync()
            };

            var response =
                await _client.DeleteAsync(request);

            if (!response.IsSuccessStatusCode)
            {
                await response.ResponseMessage.Content.ReadAsStringAsync();

                // A non-2xx delete throws DeleteUserAsyncException carrying the id. It is in the
                // filter list, so it reaches the caller without wrapping.
                throw new DeleteUserAsyncException(identityId);
            }
        }
        catch (Exception e)
        when
           (e is AzureAdTokenException
            || e is UserIdNullException
            || e is B2CRequestException
            || e is DeleteUserAsyncException)
        {
            throw _logger.LogAndReturnException(e);
        }
        catch (Exception e)
        {
            throw _logger.LogAndReturnException(new Exception("Error deleting user", e));
        }
    }

    /// <exception cref="Exception"></exception>
    public async Task ResetPasswordAsync(string userId, string newPassword)
    {
        try
        {
            // Validation runs before any token is requested, so a rejected password fails without
            // contacting B2C.
            ValidatePassword(newPassword);

            // The password is sent inside a passwordProfile wrapper. ForceChangePasswordNextSignIn
            // is false, so the user is not asked to change it again at the next sign-in.
            var request = new RequestModel<B2CPasswordProfileWrapper>
            {
                Content = new B2CPasswordProfileWrapper
                {
                    PasswordProfile = new B2CPasswordProfile
                    {
                        Password = newPassword,
                        ForceChangePasswordNextSignIn = false
                    }
                },
                Url = _configService.GetUserEndpoint(userId),
                AuthorizationToken = await GetClientCredentialTokenAsync()
            };

            var response =
                await _client.PatchAsync<B2CPasswordProfileWrapper, Response>(request);

            // On a non-2xx reply the raw response body text goes into the HttpRequestException
            // message.
            if (!response.IsSuccessStatusCode)
            {

                var errorContent = await response.ResponseMessage.Content.ReadAsStringAsync();
                throw new HttpRequestException($"Error resetting password: {errorContent}");
            }
        }
        catch (Exception e)
        when
           (e is AzureAdTokenException
            || e is UserIdNullException
            || e is B2CRequestException
            || e is PasswordNullException
            || e is PasswordException
            || e is HttpRequestException)
        {
            throw _logger.LogAndReturnException(e);
        }
        catch (Exception e)
        {
            throw _logger.LogAndReturnException(new Exception("Error resetting password", e));
        }
    }

    /// <exception cref="Exception"></exception>
    public async Task TriggerPasswordResetFlow(string email)
    {
        try
        {

            // The reset request is not sent from here. Its fields are form-encoded into a query
            // string and appended to the reset endpoint, and the resulting URL is opened. Every
            // failure in this method is wrapped in a generic exception, with no typed
            // pass-through.
            var tokenEndpoint = _configService.GetB2CPasswordResetEndpoint();

            var headers = _configService.GetPasswordResetPolicyHeaders(email);

            var requestContent = new FormUrlEncodedContent(headers);

            // Reading the form content gives the encoded pairs joined with '&'; for example,
            // fields a=1 and b="x y" give "a=1&b=x+y".
            var queryString = await requestContent.ReadAsStringAsync();
            var url = $"{tokenEndpoint}?{queryString}";

            // With UseShellExecute true, the operating system opens the URL with its default
            // handler on the machine running this code.
            System.Diagnostics.Process.Start(new System.Diagnostics.ProcessStartInfo
            {
                FileName = url,
                UseShellExecute = true
            });
        }
        catch (Exception e)
        {
            throw _logger.LogAndReturnException(new Exception("Error initiating password reset", e));
        }
    }

    /// <exception cref="Exception"></exception>
    public async Task UpdateUserEmailAsync(string userId, string newEmail)
    {
        try
        {
            // The email is validated before the token request, so a malformed address fails before
            // B2C is contacted.
            ValidateEmail(newEmail);

            // The patch sets signInNames to a single emailAddress entry holding the new email.
            var request = new RequestModel<B2CEmailWrapper>
            {
                Content = new B2CEmailWrapper
                {
                    SignInNames = new List<SignInName>(1)
                    {
                        new SignInName
                        {
                            Type = "emailAddress",
                            Value = newEmail
                        }
                    }
                },
                Url = _configService.GetUserEndpoint(userId),
                AuthorizationToken = await GetClientCredentialTokenAsync()
            };

            var response =
                await _client.PatchAsync<B2CEmailWrapper, Response>(request);

            // On a non-2xx reply the raw body text goes into the HttpRequestException message.
            if (!response.IsSuccessStatusCode)
            {
                var errorContent = await response.ResponseMessage.Content.ReadAsStringAsync();
                throw new HttpRequestException($"Error updating email: {errorContent}");
            }
        }
        catch (Exception e)
        when
           (e is AzureAdTokenException
            || e is UserIdNullException
            || e is B2CRequestException
            || e is EmailException
            || e is HttpRequestException)
        {
            throw _logger.LogAndReturnException(e);
        }
        catch (Exception e)
        {
            throw _logger.LogAndReturnException(new Exception("Error updating email", e));
        }
    }

    /// <exception cref="AzureAdTokenException"></exception>
    /// <exception cref="EmailNullException"></exception>
    /// <exception cref="EmailException"></exception>
    /// <exception cref="B2CRequestException"></exception>
    /// <exception cref="Exception"></exception>
    public async Task<AzureAdDUser?> GetUserByEmailAsync(string email)
    {
        try
        {
            // A GET with no body; GetUserByEmailEndpoint builds the URL, presumably including the
            // email in it.
            var request = new RequestModel
            {
                Url = _configService.GetUserByEmailEndpoint(email),
                AuthorizationToken = await GetClientCredentialTokenAsync()
            };

            var response =
                await _client.GetAsync<AzureAdDUserResponse>(request);

            // A failed lookup returns null instead of throwing, the same result as finding no
            // matching user.
            if (!response.IsSuccessStatusCode)
                return null;

            // Only the first entry of the returned list is used. A missing body or list, or an
            // empty list, gives null.
            var user =
                response
                    .Content?
                    .Value?
                    .FirstOrDefault();

            if (user == null)
                return user;

            // Mail is filled with the searched email only when the reply left it null; a value
            // already returned is kept.
            user.Mail ??= email;
            return user;
        }
        catch (Exception e)
        when
           (e is AzureAdTokenException
            || e is EmailNullException
            || e is EmailException
            || e is B2CRequestException)
        {
            throw _logger.LogAndReturnException(e);
        }
        catch (Exception e)
        {
            throw _logger.LogAndReturnException(new Exception("Error getting user by email", e));
        }
    }

    /// <summary>
    /// this method will authenticate the user and return the token
    /// </summary>
    /// <returns>
    /// Response
    /// </returns>
    /// <exception cref="AzureAdTokenException"></exception>
    /// <exception cref="EmailNullException"></exception>
    /// <exception cref="EmailException"></exception>
    /// <exception cref="PasswordNullException"></exception>
    /// <exception cref="PasswordException"></exception>
    /// <exception cref="B2CRequestException"></exception>
    /// <exception cref="HttpRequestException"></exception>
    /// <exception cref="Exception"></exception>
    private async Task<Response<B2CToken>> AuthenticateAsync(string email, string password)
    {
        try
        {
            var tokenEndpoint = _configService.GetB2CAuthEndpoint();

            // The password-grant form fields come from the configuration service, which may itself
            // reject the email or password.
            var headers = _configService.GetUserCredentialsHeaders(email, password);

            var requestContent = new FormUrlEncodedContent(headers);

            // The response is returned without a status check, so each caller decides what a
            // non-2xx reply means.
            return await _client.PostAsync<B2CToken>(tokenEndpoint, requestContent);
        }
        catch (Exception e)
        when
           (e is AzureAdTokenException
            || e is EmailNullException
            || e is EmailException
            || e is PasswordNullException
            || e is PasswordException
            || e is B2CRequestException
            || e is HttpRequestException)
        {
            // Typed failures, including validation errors from the configuration service, pass
            // through unchanged for the public callers' typed filters to log and rethrow.
            throw;
        }
        catch (Exception e)
        {
            // Any other failure is wrapped in a plain Exception here.
            throw _logger.LogAndReturnException(new Exception("While login in user " + email, e));
        }
    }

    /// <exception cref="AzureAdTokenException"></exception>
    /// <exception cref="Exception"></exception>
    private async Task<string> GetClientCredentialTokenAsync()
    {
        // Nothing is cached: every account operation requests a new token here first, so each such
        // operation makes two HTTP calls.
        try
        {
            var tokenEndpoint = _configService.GetAzureAdTokenEndpoint();

            var headers = _configService.GetClientCredentialsHeaders();

            // The form content is disposed when the method exits, after the post has finished.
            using var requestContent =
                new FormUrlEncodedContent(headers);

            var response = await _client.PostAsync<B2CToken>(tokenEndpoint, requestContent);

            if (!response.IsSuccessStatusCode)
            {
                await response.ResponseMessage.Content.ReadAsStringAsync();

                // A non-2xx token reply throws an AzureAdTokenException carrying the status code.
                throw new AzureAdTokenException($"Request faild with status code:{response.ResponseMessage.StatusCode}");
            }

            // Only the access token is returned; the rest of the token reply is discarded.
            return response.Content.Access_Token;
        }
        catch (Exception e)
        {
            // Every failure here, including the AzureAdTokenException thrown above, is wrapped in
            // a new AzureAdTokenException. Callers therefore see only that type from this method,
            // with the original as the inner exception.
            throw _logger.LogAndReturnException(new AzureAdTokenException("Error fetching token", e));
        }
    }

    private void HandleAndRethrow(Exception e)
    {
        _logger.LogException(e);
        throw e;
    }
}
