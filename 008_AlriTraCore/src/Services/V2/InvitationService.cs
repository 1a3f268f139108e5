/*
 * Calls the v2 invitation endpoints for the signed-in user: it lists their invitations, accepts or
 * declines one by id, and checks which invitations exist for an email address. Every call builds
 * its request on the HTTP client service and hands it to the post-request service. Nothing here
 * caches data or clears the family or overview caches that FamilyServiceV2 keeps.
 */
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Services.DTO.V2.Invitation;
using System.Threading.Tasks;

namespace AlriTra.Core.Services.V2
{
    /// <summary>
    /// Invitation Service V2 implementation for managing family invitations
    /// </summary>
    public class InvitationService : IInvitationService
    {
        private const string _endpoint = "v2/invitations";
        private readonly IHttpClientService _httpClientService;
        private readonly IPostRequestService _postRequestService;

        /// <summary>
        /// Initializes a new instance of the <see cref="InvitationService"/> class.
        /// </summary>
        /// <param name="httpClientService">The HTTP client service</param>
        /// <param name="postRequestService">The post request service</param>
        public InvitationService(IHttpClientService httpClientService, IPostRequestService postRequestService)
        {
            _httpClientService = httpClientService;
            _postRequestService = postRequestService;
        }

        /// <inheritdoc />
        public async Task<GetUserInvitationsResponseDTO> GetMyInvitationsAsync()
        {
            return await Process(() => _httpClientService.GetAsync<GetUserInvitationsResponseDTO>("v2/invitations/me"));
        }

        /// <inheritdoc />
        public async Task AcceptInvitationAsync(string invitationId)
        {
            // A null id throws ArgumentNullException and an empty or whitespace id throws
            // ArgumentException, both before any request is sent.
            System.ArgumentException.ThrowIfNullOrWhiteSpace(invitationId);
            // Accept posts no body; the id in the route selects the invitation.
            await Process(() => _httpClientService.PostAsync<object, object>($"v2/invitations/{invitationId}/accept", null));
        }

        /// <inheritdoc />
        public async Task DeclineInvitationAsync(string invitationId)
        {
            // The same guard as accept, so an invalid id never reaches the server.
            System.ArgumentException.ThrowIfNullOrWhiteSpace(invitationId);
            await Process(() => _httpClientService.PostAsync<object, object>($"v2/invitations/{invitationId}/decline", null));
        }

        /// <inheritdoc />
        public async Task<CheckInvitationsResponseDTO> CheckEmailInvitationsAsync(string email)
        {
            System.ArgumentException.ThrowIfNullOrWhiteSpace(email);
            // The email goes in the request body rather than in the URL.
            var request = new CheckInvitationsDTO { Email = email };
            return await Process(() => _httpClientService.PostAsync<CheckInvitationsDTO, CheckInvitationsResponseDTO>($"v2/invitations/check", request));
        }

        /// <summary>
        /// Processes the HTTP request using the post request service.
        /// </summary>
        private async Task<T> Process<T>(System.Func<Task<Client.Contracts.ResponseWrapper<T>>> request)
            => await _postRequestService.ProcessAsync(request);
    }
}
