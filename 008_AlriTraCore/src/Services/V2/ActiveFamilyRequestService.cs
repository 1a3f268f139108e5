/*
 * Wraps the server's active-family switch requests for one child user: asking to move the child to
 * another family, cancelling, approving or denying an existing request, and listing pending or
 * filtered requests. Each public method first checks its identifiers with ValidateNotEmpty. It
 * then builds a path under v2/user/{childUserId}/active-family-requests and passes a delegate for
 * the HTTP call to Process, which hands it to the post-request service. Because the call is
 * wrapped in a lambda, the request does not start until that delegate is invoked.
 */
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Services.DTO.V2.Family;

namespace AlriTra.Core.Services.V2
{
    public class ActiveFamilyRequestService : IActiveFamilyRequestService
    {
        private const string _baseEndpoint = "v2/user";

        private readonly IHttpClientService _httpClientService;
        private readonly IPostRequestService _postRequestService;

        public ActiveFamilyRequestService(
            IHttpClientService httpClientService,
            IPostRequestService postRequestService)
        {
            _httpClientService = httpClientService;
            _postRequestService = postRequestService;
        }

        public async Task<SwitchRequestDTO> CreateAsync(string childUserId, string toFamilyId)
        {
            // Both checks run before any path is built, so an empty or whitespace id throws
            // ArgumentException without a network call.
            ValidateNotEmpty(childUserId, nameof(childUserId));
            ValidateNotEmpty(toFamilyId, nameof(toFamilyId));

            var path = $"{_baseEndpoint}/{childUserId}/active-family-requests";
            // Creating a request is the only action that sends a body, and the body carries just
            // the target family id.
            var body = new CreateSwitchRequestDTO { ToFamilyId = toFamilyId };
            return await Process(() => _httpClientService.PostAsync<CreateSwitchRequestDTO, SwitchRequestDTO>(path, body));
        }

        public async Task<SwitchRequestDTO> CancelAsync(string childUserId, string requestId)
        {
            ValidateNotEmpty(childUserId, nameof(childUserId));
            ValidateNotEmpty(requestId, nameof(requestId));

            var path = $"{_baseEndpoint}/{childUserId}/active-family-requests/{requestId}/cancel";
            // Cancel, approve and deny post a null body, so the action is chosen only by the last
            // path segment.
            return await Process(() => _httpClientService.PostAsync<object?, SwitchRequestDTO>(path, null));
        }

        public async Task<SwitchRequestDTO> ApproveAsync(string childUserId, string requestId)
        {
            ValidateNotEmpty(childUserId, nameof(childUserId));
            ValidateNotEmpty(requestId, nameof(requestId));

            var path = $"{_baseEndpoint}/{childUserId}/active-family-requests/{requestId}/approve";
            return await Process(() => _httpClientService.PostAsync<object?, SwitchRequestDTO>(path, null));
        }

        public async Task<SwitchRequestDTO> DenyAsync(string childUserId, string requestId)
        {
            ValidateNotEmpty(childUserId, nameof(childUserId));
            ValidateNotEmpty(requestId, nameof(requestId));

            var path = $"{_baseEndpoint}/{childUserId}/active-family-requests/{requestId}/deny";
            return await Process(() => _httpClientService.PostAsync<object?, SwitchRequestDTO>(path, null));
        }

        public async Task<List<SwitchRequestDTO>> GetPendingAsync(string childUserId)
        {
            ValidateNotEmpty(childUserId, nameof(childUserId));

            var path = $"{_baseEndpoint}/{childUserId}/active-family-requests/pending";
            var result = await Process(
                () => _httpClientService.GetAsync<List<SwitchRequestDTO>>(path));

            // A null result from the service is replaced by an empty list, so this method returns
            // a list whenever it does not throw.
            return result ?? new List<SwitchRequestDTO>();
        }

        public async Task<List<SwitchRequestDTO>> GetRequestsAsync(
            string childUserId,
            SwitchRequestStatus? status = null,
            int take = 200)
        {
            ValidateNotEmpty(childUserId, nameof(childUserId));

            // take is passed through unchecked. With the defaults the path ends in
            // active-family-requests?take=200, and a status adds &status= followed by its escaped
            // ToString text.
            var query = $"take={take}";
            if (status.HasValue)
                query += $"&status={Uri.EscapeDataString(status.Value.ToString())}";

            var path = $"{_baseEndpoint}/{childUserId}/active-family-requests?{query}";
            var result = await Process(
                () => _httpClientService.GetAsync<List<SwitchRequestDTO>>(path));

            return result ?? new List<SwitchRequestDTO>();
        }

        private static void ValidateNotEmpty(string value, string paramName)
        {
            // Null, empty and whitespace-only values are all rejected, and the exception names the
            // offending parameter.
            if (string.IsNullOrWhiteSpace(value))
                throw new ArgumentException($"{paramName} cannot be empty.", paramName);
        }

        /// <summary>
        /// Takes a delegate rather than a started task, so the post-request service decides when
        /// the request runs.
        /// </summary>
        private async Task<T> Process<T>(Func<Task<Client.Contracts.ResponseWrapper<T>>> request)
        {
            return await _postRequestService.ProcessAsync(request);
        }
    }
}
