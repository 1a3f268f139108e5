/*
 * Client for the v2/ChoreRewards endpoints: it reads a child's chores and quest progress within a
 * family, and creates, completes, approves, rejects, updates and deletes chores. Reads go straight
 * through Process to the post-request service. Every write goes through ProcessMutation, or
 * repeats its steps inline for deletion. Once a write call returns, the current family's overview
 * cache is invalidated; if the call throws, the invalidation is skipped and the cache stays as it
 * was.
 */
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Services.DTO.V2.ChoreRewards;

namespace AlriTra.Core.Services.V2
{
    public class ChoreRewardsService : IChoreRewardsService
    {
        private const string _endpoint = "v2/ChoreRewards";

        private readonly IHttpClientService _httpClientService;
        private readonly IPostRequestService _postRequestService;
        private readonly IOverviewInvalidator _overviewInvalidator;

        public ChoreRewardsService(
            IHttpClientService httpClientService,
            IPostRequestService postRequestService,
            IOverviewInvalidator overviewInvalidator)
        {
            _httpClientService = httpClientService;
            _postRequestService = postRequestService;
            _overviewInvalidator = overviewInvalidator;
        }

        // ==================== queries (read-only, no overview invalidation) ====================

        public async Task<List<ChoreRewardDTO>> GetChoresAsync(string childUserId, string familyId, string status = null)
        {
            // familyId is always escaped, and Uri.EscapeDataString throws on null, so a family is
            // required. An empty or whitespace status adds no filter; for example, familyId f1
            // with status Done gives v2/ChoreRewards/{childUserId}?familyId=f1&status=Done.
            var query = $"familyId={Uri.EscapeDataString(familyId)}";
            if (!string.IsNullOrWhiteSpace(status)) query += $"&status={Uri.EscapeDataString(status)}";
            var path = $"{_endpoint}/{childUserId}?{query}";
            var result = await Process(() => _httpClientService.GetAsync<List<ChoreRewardDTO>>(path));
            // A null list from the service is returned as an empty list.
            return result ?? new List<ChoreRewardDTO>();
        }

        public async Task<QuestProgressDTO> GetProgressAsync(string childUserId, string familyId)
        {
            var path = $"{_endpoint}/{childUserId}/progress?familyId={Uri.EscapeDataString(familyId)}";
            // Unlike the chore list, a null progress result is passed back to the caller
            // unchanged.
            return await Process(() => _httpClientService.GetAsync<QuestProgressDTO>(path));
        }

        // ==================== mutations (invalidate overview cache on success) ====================

        public async Task<ChoreRewardDTO> CreateChoreAsync(string childUserId, CreateChoreRewardRequestDTO dto)
        {
            // Create and update carry no familyId query parameter, unlike the other chore writes.
            var path = $"{_endpoint}/{childUserId}";
            return await ProcessMutation(() => _httpClientService.PostAsync<CreateChoreRewardRequestDTO, ChoreRewardDTO>(path, dto));
        }

        public async Task<ChoreRewardDTO> MarkDoneAsync(string childUserId, string choreId, string familyId)
        {
            var path = $"{_endpoint}/{childUserId}/{choreId}/complete?familyId={Uri.EscapeDataString(familyId)}";
            // Marking a chore done sends no body; the family is given only in the query string.
            return await ProcessMutation(() => _httpClientService.PostAsync<object?, ChoreRewardDTO>(path, null));
        }

        public async Task<ChoreRewardDTO> ApproveAsync(string childUserId, string choreId, string familyId, ApproveChoreRewardRequestDTO dto = null)
        {
            var path = $"{_endpoint}/{childUserId}/{choreId}/approve?familyId={Uri.EscapeDataString(familyId)}";
            // The approve and reject bodies default to null and are posted as given.
            return await ProcessMutation(() => _httpClientService.PostAsync<ApproveChoreRewardRequestDTO, ChoreRewardDTO>(path, dto));
        }

        public async Task<ChoreRewardDTO> RejectAsync(string childUserId, string choreId, string familyId, RejectChoreRewardRequestDTO dto = null)
        {
            var path = $"{_endpoint}/{childUserId}/{choreId}/reject?familyId={Uri.EscapeDataString(familyId)}";
            return await ProcessMutation(() => _httpClientService.PostAsync<RejectChoreRewardRequestDTO, ChoreRewardDTO>(path, dto));
        }

        public async Task<ChoreRewardDTO> UpdateChoreAsync(string childUserId, string choreId, UpdateChoreRewardRequestDTO dto)
        {
            var path = $"{_endpoint}/{childUserId}/{choreId}";
            return await ProcessMutation(() => _httpClientService.PutAsync<UpdateChoreRewardRequestDTO, ChoreRewardDTO>(path, dto));
        }

        public async Task DeleteChoreAsync(string childUserId, string choreId, string familyId)
        {
            var path = $"{_endpoint}/{childUserId}/{choreId}?familyId={Uri.EscapeDataString(familyId)}";
            // Delete has no result to return, so it repeats ProcessMutation's steps by hand. The
            // response is discarded, and the invalidation runs only after the call completes
            // without throwing.
            await Process(async () => await _httpClientService.DeleteAsync<object>(path));
            _overviewInvalidator.InvalidateCurrentFamily();
        }

        /// <summary>
        /// Reads use this path directly, so they never touch the overview cache.
        /// </summary>
        private async Task<T> Process<T>(Func<Task<Client.Contracts.ResponseWrapper<T>>> request)
            => await _postRequestService.ProcessAsync(request);

        /// <summary>
        /// Runs the request and, on success, evicts the parent's overview cache for the current family.
        /// </summary>
        private async Task<T> ProcessMutation<T>(Func<Task<Client.Contracts.ResponseWrapper<T>>> request)
        {
            var result = await Process(request);
            // Invalidation follows the awaited request, so a request that throws leaves the cache
            // untouched. The result itself is returned unchanged.
            _overviewInvalidator.InvalidateCurrentFamily();
            return result;
        }
    }
}
