/*
 * Records and reads a family member's daily game and screen-time usage. Reads run in three layers:
 * one GetUsage fetches the limits, the next fetches the week's usage, and the last picks today's
 * entry and resolves the limits. Each layer rewraps any exception as GetUsageExceptions with the
 * user id. UpsertUsage posts usage and throws on a non-success status.
 */
using AlriTra.Core.Client.Contracts;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.Usage;

namespace AlriTra.Core.Services;

public class UsageService : IUsageService
{
    private readonly IUsageLimitsService _usageLimitsService;
    private readonly IHttpClientService _httpClientService;

    public UsageService(IHttpClientService httpClientService, IUsageLimitsService usageLimitsService)
    {
        _httpClientService = httpClientService;
        _usageLimitsService = usageLimitsService;
    }

    public async Task UpsertUsage(UpsertUsageDTO upsertUsageDTO)
    {
        var response = await _httpClientService.PostAsync("usage", upsertUsageDTO);
        var responseIsSuccess = response.HttpResponseMessage.IsSuccessStatusCode;
        // Any non-2xx status becomes an UpsertUsageExceptions carrying the user id.
        if (!responseIsSuccess)
            throw new UpsertUsageExceptions("Failed to upsert usage weeklyData", upsertUsageDTO.FamilyUserId);
    }

    public async Task<GetCurrentUsageDTO> GetUsage(string familyUserId)
    {
        try
        {
            // A null result here, from a 404 or 400 at the limits endpoint, is allowed and means
            // the default limits apply further down.
            var familyMemberUsageLimits = await _usageLimitsService.GetUsageLimitsAsync(familyUserId);
            return await GetUsage(familyUserId, familyMemberUsageLimits);
        }
        catch (Exception ex)
        {
            // Exceptions already wrapped by the inner overloads are wrapped again, keeping only
            // their message.
            throw new GetUsageExceptions(ex.Message, familyUserId);
        }
    }

    public async Task<GetCurrentUsageDTO> GetUsage(string familyUserId, FamilyMemberUsageLimits? usageLimits)
    {
        try
        {
            // A null weekly result, which comes from a non-success status, is passed on and yields
            // zero usage.
            var weeklyData = await GetWeeklyUsage(familyUserId);
            return GetUsage(familyUserId, usageLimits, weeklyData);
        }
        catch (Exception ex)
        {
            throw new GetUsageExceptions(ex.Message, familyUserId);
        }
    }
    
    public GetCurrentUsageDTO GetUsage(string familyUserId, FamilyMemberUsageLimits? usageLimits, GetWeeklyUsageDTOs weeklyData)
    {
        try
        {
            // Defaults are in minutes: 240 for games (4 hours) and 360 for screen time (6 hours).
            // They apply when there are no limits or none for today.
            var gameLimit = 240.0;
            var screenLimit = 360.0;
            // The local calendar date as yyyy-MM-dd text, matched by exact string equality against
            // each entry's Date.
            var todaysDate = DateTime.Now.Date.ToString("yyyy-MM-dd");

            if (usageLimits is null)
            {
                gameLimit = 240;
                screenLimit = 360;
            }
            else
            {
                // TotalMinutes turns a limit's TimeSpan into minutes, so a 1h30m limit gives 90. A
                // missing limit for today keeps the default.
                gameLimit = usageLimits.GetTodaysGameLimit()?.TimeLimit.TotalMinutes ?? gameLimit;
                screenLimit = usageLimits.GetTodaysScreenTimeLimit()?.TimeLimit.TotalMinutes ?? screenLimit;
            }

            // With no data or an empty week, zero game and screen time are reported against
            // today's limits.
            if (weeklyData == null || weeklyData.Usage.Count == 0)
                return new GetCurrentUsageDTO(familyUserId, 0, 0, todaysDate, gameLimit, screenLimit);

            // Takes the first entry whose Date equals today's string. A week without today also
            // reports zeros.
            var usage = weeklyData.Usage.Find(x => x.Date == todaysDate);
            if (usage == null)
                return new GetCurrentUsageDTO(familyUserId, 0, 0, todaysDate, gameLimit, screenLimit);

            return new GetCurrentUsageDTO(familyUserId, usage.GameTime, usage.ScreenTime, usage.Date, gameLimit,
                screenLimit);
        }
        catch (Exception ex)
        {
            throw new GetUsageExceptions(ex.Message, familyUserId);
        }
    }

    public async Task<GetWeeklyUsageDTOs?> GetWeeklyUsage(string familyUserId)
    {
        try
        {
            var response = await _httpClientService.GetAsync<GetWeeklyUsageDTOs>($"usage/week/{familyUserId}");
            // A non-success status gives null instead of throwing. Only exceptions from the client
            // service reach the catch.
            if (response.HttpResponseMessage.IsSuccessStatusCode)
                return response.Content;

            return null;
        }
        catch (Exception ex)
        {
            throw new GetUsageExceptions(ex.Message, familyUserId);
        }
    }
}
