/*
 * Wraps the v2 family REST endpoints for the client. Each call builds a request on the shared HTTP
 * client service and hands it, as a factory, to the post-request service, which turns the wrapped
 * response into a result. Reads of the current family go through a 30-second cache with one shared
 * in-flight fetch, guarded by a lock and a generation counter. The calls that change family state
 * clear that cache on success, then ask the overview invalidator to drop the current family's
 * overview snapshots, so later reads fetch fresh data. Member pictures are uploaded as multipart
 * form data through the HTTP client manager rather than the post-request service.
 */
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Services.DTO.V2.Family;
using AlriTra.Core.Services.DTO.V2.User;
using System;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text.Json;
using System.Threading.Tasks;

namespace AlriTra.Core.Services.V2
{
    public class FamilyServiceV2 : IFamilyServiceV2
    {
        /// <summary>
        /// Base path for most family routes; the invitation routes further down spell out the same
        /// prefix as literals.
        /// </summary>
        private const string _endpoint = "v2/family";
        private readonly IHttpClientService _httpClientService;
        private readonly IPostRequestService _postRequestService;
        private readonly IUserServiceV2 _userService;
        private readonly IHttpClientManager _httpClientManager;
        private readonly IOverviewInvalidator _overviewInvalidator;

        /// <summary>
        /// How long a fetched family is served without a request: cached at time t, a call at t+29s
        /// gets the cached value and a call at t+31s fetches again.
        /// </summary>
        static readonly TimeSpan GetFamilyCacheTtl = TimeSpan.FromSeconds(30);

        /// <summary>
        /// Fetch shared by concurrent GetFamilyAsync callers; null when none is pending or after an
        /// invalidation.
        /// </summary>
        System.Threading.Tasks.Task<GetFamilyDTO> _getFamilyInFlight;
        GetFamilyDTO _cachedFamily;
        DateTimeOffset _cachedFamilyAt;
        /// <summary>
        /// Bumped by every invalidation; a fetch remembers the value it started with and only
        /// writes back while that value still matches.
        /// </summary>
        int _getFamilyGeneration;

        /// <summary>
        /// Guards the four fields above; every read and write of them takes this lock.
        /// </summary>
        readonly object _getFamilyGate = new();

        public FamilyServiceV2(
            IHttpClientService httpClientService,
            IPostRequestService postRequestService,
            IUserServiceV2 userService,
            IHttpClientManager httpClientManager,
            IOverviewInvalidator overviewInvalidator)
        {
            _httpClientService = httpClientService;
            _postRequestService = postRequestService;
            _userService = userService;
            _httpClientManager = httpClientManager;
            _overviewInvalidator = overviewInvalidator;
        }

        /// <inheritdoc />
        public Task<GetFamilyDTO> GetFamilyAsync()
        {
            Task<GetFamilyDTO> inFlight;
            int generation;
            lock (_getFamilyGate)
            {
                // A non-null snapshot younger than the TTL is returned without any network call.
                if (_cachedFamily != null
                    && (DateTimeOffset.UtcNow - _cachedFamilyAt) < GetFamilyCacheTtl)
                {
                    return Task.FromResult(_cachedFamily);
                }

                var existing = _getFamilyInFlight;
                // A pending fetch is shared, so concurrent callers cause one request and all see
                // the same result or exception.
                if (existing != null && !existing.IsCompleted)
                {
                    return _getFamilyInFlight;
                }

                generation = _getFamilyGeneration;
                // The async method runs synchronously up to its first pending await while this
                // lock is held; Monitor locks are re-entrant, so its own lock blocks do not
                // deadlock when it completes synchronously.
                inFlight = FetchFamilyAsync(generation);
                // Only a pending task is recorded, because a task that completed synchronously has
                // already passed the finally block that would clear the slot.
                if (!inFlight.IsCompleted)
                {
                    _getFamilyInFlight = inFlight;
                }
            }

            return inFlight;
        }

        /// <inheritdoc />
        public void InvalidateGetFamilyCache()
        {
            // Clearing the slot and bumping the generation together makes the next GetFamilyAsync
            // start a fresh request instead of joining one begun before the change, and that older
            // request can no longer refill the cache.
            lock (_getFamilyGate)
            {
                _cachedFamily = null;
                _getFamilyInFlight = null;
                _getFamilyGeneration++;
            }
        }

        /// <summary>
        /// Called after a mutation succeeds: first this service's own cache, then the overview
        /// snapshots for the current family.
        /// </summary>
        private void InvalidateFamilySnapshots()
        {
            InvalidateGetFamilyCache();
            _overviewInvalidator.InvalidateCurrentFamily();
        }

        private async Task<GetFamilyDTO> FetchFamilyAsync(int generation)
        {
            try
            {
                var result = await Process(() => _httpClientService.GetAsync<GetFamilyDTO>(_endpoint));
                lock (_getFamilyGate)
                {
                    // Example: a fetch begins at generation 3, a mutation bumps it to 4 and a new
                    // fetch starts; when the old one returns it sees 3 != 4 and does not cache its
                    // data, though its own callers still receive it.
                    if (generation == _getFamilyGeneration)
                    {
                        _cachedFamily = result;
                        _cachedFamilyAt = DateTimeOffset.UtcNow;
                    }
                }

                return result;
            }
            finally
            {
                // Runs on success and failure alike, so a failed request frees the slot and the
                // next call retries; the generation check keeps an older fetch from clearing a
                // newer fetch's slot.
                lock (_getFamilyGate)
                {
                    if (generation == _getFamilyGeneration)
                    {
                        _getFamilyInFlight = null;
                    }
                }
            }
        }

        /// <inheritdoc />
        public async Task<object> CreateFamilyAsync(CreateFamilyDTO family)
        {
            var result = await Process(() => _httpClientService.PostAsync<CreateFamilyDTO, object>(_endpoint, family));
            // Invalidation follows the awaited request, so a request that throws leaves the caches
            // as they were.
            InvalidateFamilySnapshots();
            return result;
        }

        /// <inheritdoc />
        public async Task UpdateFamilyAsync(UpdateFamilyDTO family)
        {
            await Process(() => _httpClientService.PutAsync<UpdateFamilyDTO, object>(_endpoint, family));
            InvalidateFamilySnapshots();
        }

        /// <inheritdoc />
        public async Task DeleteFamilyAsync(string familyId)
        {
            await Process(() => _httpClientService.DeleteAsync<object>($"{_endpoint}?familyId={familyId}"));
            InvalidateFamilySnapshots();
        }

        /// <inheritdoc />
        public async Task<GetMembersResponseDTO> GetMembersAsync(string familyId)
        {
            // Member lists are read straight from the server and invalidate nothing.
            return await Process(() => _httpClientService.GetAsync<GetMembersResponseDTO>($"{_endpoint}/{familyId}/members"));
        }

        /// <inheritdoc />
        public async Task RemoveMemberAsync(string familyId, string userId)
        {
            await Process(() => _httpClientService.DeleteAsync<object>($"{_endpoint}/{familyId}/member/{userId}"));
            InvalidateFamilySnapshots();
        }

        /// <inheritdoc />
        public async Task LeaveFamilyAsync(string familyId)
        {
            await Process(() => _httpClientService.PostAsync<object, object>($"{_endpoint}/{familyId}/leave", null));
            InvalidateFamilySnapshots();
        }

        /// <inheritdoc />
        public async Task<UserRoleDTO> UpdateMemberRoleAsync(string familyId, string userId, UpdateMemberRoleDTO role)
        {
            var result = await Process(() => _httpClientService.PutAsync<UpdateMemberRoleDTO, UserRoleDTO>(
                $"{_endpoint}/{familyId}/member/{userId}/role", role));
            InvalidateFamilySnapshots();
            return result;
        }

        /// <inheritdoc />
        public async Task TransferAdminAsync(string familyId, TransferAdminDTO transfer)
        {
            await Process(() => _httpClientService.PostAsync<TransferAdminDTO, object>(
                $"{_endpoint}/{familyId}/transfer-admin", transfer));
            InvalidateFamilySnapshots();
        }

        /// <inheritdoc />
        public async Task UpdateMemberNameAsync(string familyId, string userId, UpdateMemberNameDTO name)
        {
            await Process(() => _httpClientService.PutAsync<UpdateMemberNameDTO, object>(
                $"{_endpoint}/{familyId}/member/{userId}/name", name));
            InvalidateFamilySnapshots();
        }

        /// <inheritdoc />
        public async Task UpdateMemberProfileAsync(string familyId, string userId, UpdateMemberProfileDTO profile)
        {
            await Process(() => _httpClientService.PutAsync<UpdateMemberProfileDTO, object>(
                $"{_endpoint}/{familyId}/member/{userId}/profile", profile));
            InvalidateFamilySnapshots();
        }

        /// <inheritdoc />
        public async Task<UploadPictureResult> UploadMemberPictureAsync(string familyId, string userId, byte[] imageBytes, string fileName)
        {
            // Sent through the raw client instead of Process, so failures come back inside
            // UploadPictureResult rather than as exceptions.
            var content = new MultipartFormDataContent();
            var fileContent = new ByteArrayContent(imageBytes);

            var extension = Path.GetExtension(fileName).ToLowerInvariant();
            // The extension is lower-cased first, so .PNG counts as image/png; every other
            // extension, such as .gif, is sent as image/jpeg.
            var contentType = extension == ".png" ? "image/png" : "image/jpeg";
            fileContent.Headers.ContentType = new MediaTypeHeaderValue(contentType);

            // The form field is named file and carries the caller's file name.
            content.Add(fileContent, "file", fileName);

            try
            {
                var client = _httpClientManager.GetClient();
                var response = await client.PostAsync($"{_endpoint}/{familyId}/member/{userId}/picture", content);

                if (response.IsSuccessStatusCode)
                {
                    var responseContent = await response.Content.ReadAsStringAsync();
                    string pictureUrl = null;

                    // An empty success body, or one without a pictureUrl property, still counts as
                    // success, with a null URL.
                    if (!string.IsNullOrWhiteSpace(responseContent))
                    {
                        using var jsonDoc = JsonDocument.Parse(responseContent);
                        if (jsonDoc.RootElement.TryGetProperty("pictureUrl", out var urlElement))
                        {
                            pictureUrl = urlElement.GetString();
                        }
                    }

                    // Caches are invalidated only on a success status; an error status returns the
                    // response body text as the error.
                    InvalidateFamilySnapshots();
                    return new UploadPictureResult(true, pictureUrl, null);
                }

                var error = await response.Content.ReadAsStringAsync();
                return new UploadPictureResult(false, null, error);
            }
            catch (Exception ex)
            {
                // Any exception, including one thrown when a success body is not valid JSON,
                // becomes a failed result carrying the exception message, and no invalidation
                // happens.
                return new UploadPictureResult(false, null, ex.Message);
            }
        }

        /// <inheritdoc />
        public async Task RemoveMemberPictureAsync(string familyId, string userId)
        {
            await Process(() => _httpClientService.DeleteAsync<object>($"{_endpoint}/{familyId}/member/{userId}/picture"));
            InvalidateFamilySnapshots();
        }

        /// <inheritdoc />
        public async Task<object> InviteFamilyAsync(InviteFamilyDTO invite)
        {
            // Unlike accepting, sending or cancelling an invitation clears no caches.
            return await Process(() => _httpClientService.PostAsync<InviteFamilyDTO, object>("v2/family/invite", invite));
        }

        /// <inheritdoc />
        public async Task<GetPendingInvitationsResponseDTO> GetPendingInvitationsAsync(string familyId)
        {
            return await Process(() => _httpClientService.GetAsync<GetPendingInvitationsResponseDTO>($"v2/family/{familyId}/invitations"));
        }

        /// <inheritdoc />
        public async Task AcceptInvitationAsync(AcceptInvitationDTO accept)
        {
            await Process(() => _httpClientService.PostAsync<AcceptInvitationDTO, object>("v2/family/accept", accept));
            InvalidateFamilySnapshots();
        }

        /// <inheritdoc />
        public async Task CancelInvitationAsync(string familyId, string invitationId)
        {
            await Process(() => _httpClientService.DeleteAsync<object>($"{_endpoint}/{familyId}/invitations/{invitationId}"));
        }

        /// <inheritdoc />
        public async Task<System.Collections.Generic.List<FamilyInfoDTO>> GetUserFamiliesAsync()
        {
            // The family list comes from the user service, not from the family endpoint.
            var result = await _userService.GetMyFamiliesAsync();

            // An empty list is valid and skips the active-family check.
            if (result.Count == 0)
                return result;

            var activeCount = result.Count(f => f.IsActive);
            // A non-empty list must mark exactly one family active: three families with two
            // active, or with none active, throw a RequestException.
            if (activeCount != 1)
                throw new Exceptions.RequestException("Invalid family list response: expected exactly one active family.");

            return result;
        }

        /// <summary>
        /// Processes the HTTP request using the post request service.
        /// </summary>
        private async Task<T> Process<T>(Func<Task<Client.Contracts.ResponseWrapper<T>>> request)
            => await _postRequestService.ProcessAsync(request);
    }
}
