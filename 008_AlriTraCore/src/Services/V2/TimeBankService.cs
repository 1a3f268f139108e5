/*
 * Wraps the time-bank HTTP endpoints for one child in one family: two reads (balances and
 * availability), three writes (add minutes, pause, resume) and a filtered history read. Each
 * method builds a relative path with its query string, passes a delegate that performs the HTTP
 * call to the post-request service through Process, and returns the unwrapped value. The class
 * holds no state of its own beyond the two injected services.
 */
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Services.DTO.V2.Usage;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace AlriTra.Core.Services.V2;

public class TimeBankService : ITimeBankService
{
    /// <summary>
    /// Base route for the GET methods; the POST methods write the same "v2/usage/time-bank/" prefix
    /// inline instead.
    /// </summary>
    private const string _endpoint = "v2/usage";

    private readonly IHttpClientService _httpClientService;
    private readonly IPostRequestService _postRequestService;

    public TimeBankService(
        IHttpClientService httpClientService,
        IPostRequestService postRequestService)
    {
        _httpClientService = httpClientService;
        _postRequestService = postRequestService;
    }

    public async Task<TimeBankBalancesDTO> GetBalancesAsync(string childUserId, string familyId)
    {
        // Query values are escaped with Uri.EscapeDataString, while childUserId goes into the path
        // segment as given.
        var path = $"{_endpoint}/time-bank/{childUserId}/balances?familyId={Uri.EscapeDataString(familyId)}";
        // The HTTP call is passed as a delegate, so it starts only when the post-request service
        // invokes it.
        return await Process<TimeBankBalancesDTO>(() => _httpClientService.GetAsync<TimeBankBalancesDTO>(path));
    }

    public async Task<TimeBankAvailabilityDTO> GetAvailabilityAsync(string childUserId, string familyId, string limitType)
    {
        var path = $"{_endpoint}/time-bank/{childUserId}/availability?familyId={Uri.EscapeDataString(familyId)}&limitType={Uri.EscapeDataString(limitType)}";
        return await Process<TimeBankAvailabilityDTO>(() => _httpClientService.GetAsync<TimeBankAvailabilityDTO>(path));
    }

    public async Task<int> AddMinutesAsync(string childUserId, string familyId, string limitType, int minutes, string? reason = null)
    {
        var path = "v2/usage/time-bank/" + childUserId + "/add";
        var body = new AddTimeBankMinutesRequestDTO
        {
            FamilyId = familyId,
            LimitType = limitType,
            Minutes = minutes,
            Reason = reason
        };
        var result = await Process<AddTimeBankMinutesResponseDTO>(() =>
            _httpClientService.PostAsync<AddTimeBankMinutesRequestDTO, AddTimeBankMinutesResponseDTO>(path, body));
        // Of the whole response, only the balance after the addition reaches the caller.
        return result.UpdatedBalanceMinutes;
    }

    public async Task PauseAsync(string childUserId, string familyId, DateOnly? pausedThroughDate)
    {
        var path = "v2/usage/time-bank/" + childUserId + "/pause";
        var body = new PauseTimeBankRequestDTO
        {
            FamilyId = familyId,
            PausedThroughDate = pausedThroughDate
        };
        // The response is deserialized as TimeBankPauseResponseDTO but discarded; resume below
        // expects the same response type.
        await Process<TimeBankPauseResponseDTO>(() =>
            _httpClientService.PostAsync<PauseTimeBankRequestDTO, TimeBankPauseResponseDTO>(path, body));
    }

    public async Task ResumeAsync(string childUserId, string familyId)
    {
        var path = "v2/usage/time-bank/" + childUserId + "/resume";
        var body = new ResumeTimeBankRequestDTO { FamilyId = familyId };
        await Process<TimeBankPauseResponseDTO>(() =>
            _httpClientService.PostAsync<ResumeTimeBankRequestDTO, TimeBankPauseResponseDTO>(path, body));
    }

    public async Task<IReadOnlyList<TimeBankHistoryItemDTO>> GetHistoryAsync(
        string childUserId,
        string familyId,
        string? limitType = null,
        string? transactionType = null,
        DateTime? fromUtc = null,
        DateTime? toUtc = null,
        int take = 200)
    {
        // familyId is always the first parameter, optional filters follow only when set, and take
        // is always last; limitType "GameTime" with defaults gives
        // "familyId=...&limitType=GameTime&take=200".
        var query = new List<string> { $"familyId={Uri.EscapeDataString(familyId)}" };
        // An empty or whitespace-only filter counts as absent and is left out of the query.
        if (!string.IsNullOrWhiteSpace(limitType))
        {
            query.Add($"limitType={Uri.EscapeDataString(limitType!)}");
        }
        if (!string.IsNullOrWhiteSpace(transactionType))
        {
            query.Add($"transactionType={Uri.EscapeDataString(transactionType!)}");
        }
        if (fromUtc.HasValue)
        {
            // "O" writes the round-trip ISO 8601 form, and Uri.EscapeDataString percent-encodes
            // its colons.
            query.Add($"fromUtc={Uri.EscapeDataString(fromUtc.Value.ToString("O"))}");
        }
        if (toUtc.HasValue)
        {
            query.Add($"toUtc={Uri.EscapeDataString(toUtc.Value.ToString("O"))}");
        }
        query.Add($"take={take}");
        var path = $"{_endpoint}/time-bank/{childUserId}/history?{string.Join("&", query)}";
        var result = await Process<List<TimeBankHistoryItemDTO>>(() => _httpClientService.GetAsync<List<TimeBankHistoryItemDTO>>(path));
        // A null result becomes an empty list, so callers can always iterate the result.
        return result ?? new List<TimeBankHistoryItemDTO>();
    }

    /// <summary>
    /// The single unwrap step for every call here; whatever ProcessAsync returns or throws passes
    /// straight through.
    /// </summary>
    private async Task<T> Process<T>(Func<Task<Client.Contracts.ResponseWrapper<T>>> request)
    {
        return await _postRequestService.ProcessAsync(request);
    }
}
