/*
 * Fetches the v2 overview, optionally focused on one child, by building the request path and
 * passing the HTTP call through the post-request service.
 */
using AlriTra.Core.Client.Contracts;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Services.DTO.V2.Overview;
using System;
using System.Threading;
using System.Threading.Tasks;

namespace AlriTra.Core.Services.V2
{
    /// <summary>
    /// Overview Service V2 implementation.
    /// </summary>
    public sealed class OverviewServiceV2 : IOverviewServiceV2
    {
        const string Endpoint = "v2/overview";

        readonly IHttpClientService _httpClientService;
        readonly IPostRequestService _postRequestService;

        /// <summary>
        /// Initializes a new instance of the <see cref="OverviewServiceV2"/> class.
        /// </summary>
        /// <param name="httpClientService">The HTTP client service.</param>
        /// <param name="postRequestService">The post request service.</param>
        public OverviewServiceV2(IHttpClientService httpClientService, IPostRequestService postRequestService)
        {
            _httpClientService = httpClientService;
            _postRequestService = postRequestService;
        }

        /// <inheritdoc />
        public Task<OverviewResponseDTO> GetOverviewAsync(
            string selectedChildUserId = null,
            CancellationToken cancellationToken = default)
        {
            // A null or blank child id requests the plain endpoint; otherwise the id is trimmed
            // and escaped, so " abc 1 " becomes v2/overview?selectedChildUserId=abc%201.
            var path = string.IsNullOrWhiteSpace(selectedChildUserId)
                ? Endpoint
                : $"{Endpoint}?selectedChildUserId={Uri.EscapeDataString(selectedChildUserId.Trim())}";
            // The cancellation token is passed to the HTTP call itself.
            return Process(() => _httpClientService.GetAsync<OverviewResponseDTO>(path, cancellationToken));
        }

        /// <summary>
        /// Returns the post-request task directly instead of awaiting it, and passes the request
        /// factory rather than a call that has already started.
        /// </summary>
        Task<T> Process<T>(Func<Task<ResponseWrapper<T>>> request)
            => _postRequestService.ProcessAsync(request);
    }
}
