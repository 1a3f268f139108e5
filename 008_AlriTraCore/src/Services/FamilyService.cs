/*
 * Wraps the V1 Family endpoints for adding members, creating a family and reading the current
 * family. AddMember posts the member and, on success, re-reads the family through GetFamily
 * instead of using the add response. Failures surface as exceptions carrying user-facing messages,
 * while GetFamily maps a 404 to null.
 */
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.Family;
using System.Net;

namespace AlriTra.Core.Services;

public class FamilyService : IFamilyService
{
    private readonly IHttpClientService _httpClientService;

    public FamilyService(IHttpClientService httpClientService)
    {
        _httpClientService = httpClientService;
    }

    public async Task<FamilyData> AddMember(AddMemberRequestDTO body)
    {
        var response = await _httpClientService.PostAsync<AddMemberRequestDTO, AddMemberResponseDTO>("Family/Add",body);

        // The add response body is ignored; the caller gets the family as re-fetched from the
        // Family endpoint.
        if (response.HttpResponseMessage.IsSuccessStatusCode)
        {
            return await GetFamily();
        }

        // Each handled status maps to a message meant for display, e.g. 409 Conflict gives the
        // already-registered text; any other status, such as 403 or 500, falls to the generic
        // message.
        string errorMessage = response.HttpResponseMessage.StatusCode switch
        {
            HttpStatusCode.BadRequest => "Invalid information provided. Please check the details and try again",
            HttpStatusCode.Unauthorized => "You don't have permission to add family members",
            HttpStatusCode.NotFound => "Unable to add family member. Please try again later",
            HttpStatusCode.Conflict => "This email is already registered with another family",
            _ => "An unexpected error occurred. Please try again later"
        };
        throw new Exception(errorMessage);
    }

    public async Task CreateFamily(CreateFamilyRequestDTO dto)
    {
        // A non-success status and any exception from the post, including the one thrown inside
        // this try, all end as a CreateFamilyException with the same message.
        try
        {
            var r = await _httpClientService.PostAsync("Family", dto);

            if (!r.HttpResponseMessage.IsSuccessStatusCode) throw new CreateFamilyException("Error while creating family");
        }
        catch (Exception _)
        {
            throw new CreateFamilyException("Error while creating family");
        }
    }

    public Task DeleteFamily()
    {
        throw new NotImplementedException();
    }

    public Task RemoveMember(string userId)
    {
        throw new NotImplementedException();
    }

    /// <summary>
    /// Resolves the family for the current JWT (V1 `Family` endpoint).
    /// </summary>
    public async Task<FamilyData?> GetFamily()
    {
        var result = await _httpClientService.GetAsync<GetFamilyResponseDTO>("Family");

        // Only 404 is mapped to null explicitly; for other statuses the result depends on whether
        // Content was deserialized, and ToFamily converts the DTO.
        return result.HttpResponseMessage.StatusCode == HttpStatusCode.NotFound
            ? null
            : result.Content?.ToFamily();
    }
}
