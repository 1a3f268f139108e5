using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.Family;
using AlriTra.Core.Services.DTO.FamilyUser;
using Microsoft.Extensions.Logging;

namespace AlriTra.Core.Services;

/// <summary>
/// Resolves the legacy single-family user record from the V1 API.
/// </summary>
public class FamilyUserService : IFamilyUserService
{
    private readonly IHttpClientService _httpClientService;
    private readonly ILogger<FamilyUserService> _logger;

    public FamilyUserService(IHttpClientService httpClientService, ILogger<FamilyUserService> logger)
    {
        _httpClientService = httpClientService;
        _logger = logger;
    }

    /// <summary>
    /// Fetches the FamilyUser record from the legacy V1 endpoint.
    /// Returns null if the endpoint is unavailable or the user has no legacy record.
    /// </summary>
    public async Task<FamilyUserData?> GetCurrentFamilyMember()
    {
        // Every failure is logged and turned into null, including a non-success status, an Id that
        // is not a valid Guid, or an unknown role value.
        try
        {
            var result = await _httpClientService.GetAsync<GetFamilyUserDTO>("FamilyUser/me");

            if (result.HttpResponseMessage.IsSuccessStatusCode)
            {
                var dto = result.Content;
                return new FamilyUserData
                {
                    Id = Guid.Parse(dto.Id),
                    UserId = dto.UserId,
                    Name = dto.Name,
                    Email = dto.Email,
                    Role = result.Content.Role.ToEnum<FamilyRole>(),
                    FamilyId = dto.FamilyId,
                    FamilyName = dto.FamilyName
                };
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Could not get family user from V1 endpoint: {Message}", ex.Message);
        }

        return null;
    }

    /// <summary>
    /// Verifies parent exit password against V1 endpoint.
    /// </summary>
    public async Task<VerifyParent> VerifyParentExitAsync(VerifyParentExitDTO body)
    {
        var response = await _httpClientService.PostAsync<VerifyParentExitDTO, bool>("FamilyUser/verifyParent/exit", body);
        return CreateVerifyParentFromResponse(response);
    }

    /// <summary>
    /// Verifies parent password against V1 endpoint.
    /// </summary>
    public async Task<VerifyParent> VerifyParentAsync(VerifyParentPasswordDTO body)
    {
        var response = await _httpClientService.PostAsync<VerifyParentPasswordDTO, bool>("FamilyUser/verifyParent", body);
        return CreateVerifyParentFromResponse(response);
    }

    private static VerifyParent CreateVerifyParentFromResponse(Client.Contracts.ResponseWrapper<bool> response)
    {
        return new VerifyParent
        {
            IsPasswordVerified = response.HttpResponseMessage.IsSuccessStatusCode && response.Content,
            StatusCode = response.HttpResponseMessage.StatusCode
        };
    }
}
