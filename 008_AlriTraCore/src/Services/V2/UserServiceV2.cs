/*
 * Client for the v2 user endpoints, covering profile, roles, family membership and active family,
 * preferences, parent verification and profile pictures. Most calls wrap an _httpClientService
 * request in a lambda and hand it to Process, which passes it to _postRequestService.ProcessAsync
 * to produce the result. The parent-verification calls instead keep the raw response wrapper so
 * they can report the status code. The picture upload posts multipart content on a client taken
 * from _httpClientManager and turns any exception into a result object instead of throwing.
 */
using AlriTra.Core.Client.Contracts;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Helpers;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.V2.Family;
using AlriTra.Core.Services.DTO.V2.User;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;

namespace AlriTra.Core.Services.V2;

public class UserServiceV2 : IUserServiceV2
{
    private readonly IHttpClientService _httpClientService;
    private readonly IPostRequestService _postRequestService;
    private readonly IHttpClientManager _httpClientManager;
    /// <summary>
    /// Base path for every request, to which each method appends its own route; for example, family
    /// id 42 gives v2/user/role/family/42.
    /// </summary>
    private const string _endpoint = "v2/user";

    public UserServiceV2(
        IHttpClientService httpClientService,
        IPostRequestService postRequestService,
        IHttpClientManager httpClientManager)
    {
        _httpClientService = httpClientService;
        _postRequestService = postRequestService;
        _httpClientManager = httpClientManager;
    }

    /// <inheritdoc />
    public async Task<UserDTO> GetProfileAsync()
    {
        return await Process(() =>
            _httpClientService.GetAsync<UserDTO>($"{_endpoint}/profile"));
    }

    /// <inheritdoc />
    public async Task<UserDTO> UpdateProfileAsync(UpdateDetailsDTO details)
    {
        return await Process(() =>
            _httpClientService.PutAsync<UpdateDetailsDTO, UserDTO>($"{_endpoint}/profile", details));
    }

    /// <inheritdoc />
    public async Task DeleteAccountAsync()
    {
        // The response body is discarded, so the type argument is just object.
        await Process(() =>
            _httpClientService.DeleteAsync<object>($"{_endpoint}/profile"));
    }

    /// <inheritdoc />
    public async Task<UserRoleDTO> GetRoleAsync()
    {
        return await Process(() =>
            _httpClientService.GetAsync<UserRoleDTO>($"{_endpoint}/role"));
    }

    /// <inheritdoc />
    public async Task<UserRoleDTO> GetRoleInActiveFamilyAsync()
    {
        return await Process(() =>
            _httpClientService.GetAsync<UserRoleDTO>($"{_endpoint}/role/active-family"));
    }

    /// <inheritdoc />
    public async Task<UserRoleDTO> GetRoleInFamilyAsync(string familyId)
    {
        return await Process(() =>
            _httpClientService.GetAsync<UserRoleDTO>($"{_endpoint}/role/family/{familyId}"));
    }

    /// <inheritdoc />
    public async Task<List<FamilyInfoDTO>> GetMyFamiliesAsync()
    {
        var response = await Process(() =>
            _httpClientService.GetAsync<FamilyListResponseDTO>($"{_endpoint}/families"));
        // A null response or a null Families list becomes an empty list, so this method never
        // returns null.
        return response?.Families ?? new List<FamilyInfoDTO>();
    }

    /// <inheritdoc />
    public async Task<List<FamilyInfoDTO>> GetChildFamiliesAsync(string childUserId)
    {
        // Ids are checked before any request is made, and an empty or whitespace id throws
        // ArgumentException. The id is inserted into the path as given, with no escaping.
        if (string.IsNullOrWhiteSpace(childUserId))
            throw new ArgumentException("Child user ID must not be empty.", nameof(childUserId));

        var response = await Process(() =>
            _httpClientService.GetAsync<FamilyListResponseDTO>($"{_endpoint}/{childUserId}/families"));
        return response?.Families ?? new List<FamilyInfoDTO>();
    }

    /// <inheritdoc />
    public async Task SetActiveFamilyAsync(string familyId)
    {
        if (string.IsNullOrWhiteSpace(familyId))
            throw new ArgumentException("Family ID cannot be empty.", nameof(familyId));
        // The family is identified by the URL alone, so the body is null.
        await Process(() =>
            _httpClientService.PostAsync<object, object>($"{_endpoint}/active-family/{familyId}", null));
    }

    /// <inheritdoc />
    public async Task SetChildActiveFamilyAsync(string childUserId, string familyId)
    {
        if (string.IsNullOrWhiteSpace(childUserId))
            throw new ArgumentException("Child user ID cannot be empty.", nameof(childUserId));
        if (string.IsNullOrWhiteSpace(familyId))
            throw new ArgumentException("Family ID cannot be empty.", nameof(familyId));

        await Process(() =>
            _httpClientService.PostAsync<object, object>($"{_endpoint}/{childUserId}/active-family/{familyId}", null));
    }

    /// <inheritdoc />
    public async Task<UserPreferencesDTO> GetPreferencesAsync()
    {
        return await Process(() =>
            _httpClientService.GetAsync<UserPreferencesDTO>($"{_endpoint}/preferences"));
    }

    /// <inheritdoc />
    public async Task<UserPreferencesDTO> UpdatePreferencesAsync(UpdateUserPreferencesDTO preferences)
    {
        return await Process(() =>
            _httpClientService.PutAsync<UpdateUserPreferencesDTO, UserPreferencesDTO>($"{_endpoint}/preferences", preferences));
    }

    /// <summary>
    /// This calls _httpClientService directly rather than Process and passes the whole wrapper on,
    /// because CreateVerifyParentFromResponse needs its HTTP status code.
    /// </summary>
    public async Task<VerifyParent> VerifyParentExitAsync(VerifyParentExitDTO body)
    {
        var response = await _httpClientService.PostAsync<VerifyParentExitDTO, bool>($"{_endpoint}/verifyParent/exit", body);
        return CreateVerifyParentFromResponse(response); 
    }
    
    public async Task<VerifyParent> VerifyParentPasswordAsync(VerifyParentPasswordDTO body)
    {
        var response = await _httpClientService.PostAsync<VerifyParentPasswordDTO, bool>($"{_endpoint}/verifyParent", body);
        return CreateVerifyParentFromResponse(response);
    }



    /// <summary>
    /// Builds a multipart form with a single part named file that carries the bytes and the given
    /// file name.
    /// </summary>
    public async Task<UploadPictureResult> UploadProfilePictureAsync(byte[] imageBytes, string fileName)
    {
        var formData = new MultipartFormDataContent();
        var fileContent = new ByteArrayContent(imageBytes);

        var extension = System.IO.Path.GetExtension(fileName).ToLowerInvariant();
        // Only a .png extension, in any letter case, gives image/png. For example, photo.PNG
        // lowers to .png, while photo.gif or a name with no extension is sent as image/jpeg.
        fileContent.Headers.ContentType = new MediaTypeHeaderValue(
            extension == ".png" ? "image/png" : "image/jpeg");

        formData.Add(fileContent, "file", fileName);

        try
        {
            // Posts on the HttpClient from _httpClientManager rather than through Process. A
            // non-success status returns a failed result whose error is the response body text.
            var client = _httpClientManager.GetClient();
            var response = await client.PostAsync($"{_endpoint}/profile/picture", formData);

            if (response.IsSuccessStatusCode)
            {
                var json = await response.Content.ReadAsStringAsync();
                string? url = null;
                // An empty body, or one without a pictureUrl property, still counts as success
                // with a null URL. Malformed JSON throws and ends up in the catch.
                if (!string.IsNullOrWhiteSpace(json))
                {
                    using var doc = JsonDocument.Parse(json);
                    if (doc.RootElement.TryGetProperty("pictureUrl", out var urlElement))
                        url = urlElement.GetString();
                }
                return new UploadPictureResult(true, url, null);
            }

            var errorMessage = await response.Content.ReadAsStringAsync();
            return new UploadPictureResult(false, null, errorMessage);
        }
        catch (Exception ex)
        {
            // Any exception from sending, reading or parsing becomes a failed result carrying the
            // exception message.
            return new UploadPictureResult(false, null, ex.Message);
        }
    }

    /// <summary>
    /// Verification holds only when the HTTP status is a success and the body is true. For example,
    /// 200 with false or a 401 both give IsPasswordVerified false, and the kept status code lets
    /// callers tell those cases apart.
    /// </summary>
    private static VerifyParent CreateVerifyParentFromResponse(ResponseWrapper<bool> response)
    {
        return new VerifyParent()
        {
            IsPasswordVerified = response.HttpResponseMessage.IsSuccessStatusCode == true && response.Content == true,
            StatusCode = response.HttpResponseMessage.StatusCode
        };
    }
    
    public async Task RemovePictureAsync()
    {
        await Process(() =>
            _httpClientService.DeleteAsync<object>($"{_endpoint}/profile/picture"));
    }

    /// <summary>
    /// Single path for most calls. The request is passed as a factory rather than started here, and
    /// ProcessAsync returns the T it produces from the ResponseWrapper.
    /// </summary>
    private async Task<T> Process<T>(Func<Task<ResponseWrapper<T>>> request)
    {
        return await _postRequestService.ProcessAsync(request);
    }
}
