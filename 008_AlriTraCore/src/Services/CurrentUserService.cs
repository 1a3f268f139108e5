/*
 * Holds the signed-in user's identity and current family membership, resolving them from persisted
 * storage and remote family lookups. SetCurrentUser and ResolveFamilyMembershipAsync make sure a
 * user id exists, fetch the family, find the member whose user id matches, and record a Member,
 * NotMember or Unknown status. RefreshActiveFamilyAsync and SyncFamilyMemberFromDtoAsync use the
 * same matching step. When a member is matched, the family info and role are persisted, cache
 * partitions are invalidated if the family or role changed, usage limits are loaded for children,
 * and ActiveFamilyChanged is raised when the family switched. A short-lived record of each Unknown
 * result stops repeated lookups for the same account, and ClearInfo resets all of this state.
 */
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Client.Contracts;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Helpers;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Models.User;
using AlriTra.Core.Services.DTO.User;
using AlriTra.Core.Services.DTO.V2.Family;
using System.Net;

namespace AlriTra.Core.Services
{
    /// <summary>
    /// Role queries fall back to the persisted role string when no member is loaded in memory, so
    /// they can answer before a family lookup finishes.
    /// </summary>
    public class CurrentUserService : ICurrentUserService
    {
        private readonly IFamilyUserService _familyUserService;
        private readonly IUsageLimitsService _usageLimitsService;
        private readonly IHttpClientService _httpClientService;
        private readonly INetworkInformationService _networkInformationService;
        private readonly ILoggerService _logger;
        private readonly IUserInfoStorageService _userInfoStorageService;
        private readonly IFamilyServiceV2 _familyServiceV2;
        private readonly ICachePartitionService _cachePartitionService;
        /// <summary>
        /// An Unknown result is reused for this long for the same account. For example, a second
        /// resolution 1.5 s after an Unknown returns Unknown with no request, while one at 2.5 s
        /// performs a new lookup.
        /// </summary>
        private static readonly TimeSpan UnknownMembershipReuseWindow = TimeSpan.FromSeconds(2);

        public event Action RoleChanged;
        public event Action InfoCleared;

        /// <summary>
        /// Guards _unknownMembershipAccount and _unknownMembershipAt so they are always read and
        /// written as a pair; both null means there is no remembered Unknown result.
        /// </summary>
        private readonly object _membershipResolutionGate = new();
        private string _unknownMembershipAccount;
        private DateTimeOffset? _unknownMembershipAt;

        /// <summary>
        /// Stored as an int so Volatile.Read and Volatile.Write can publish it across threads. It
        /// reads NotMember until the first resolution writes a status.
        /// </summary>
        private int _lastMembershipStatus = (int)FamilyMembershipStatus.NotMember;

        /// <summary>Event fired when the active family switches.</summary>
        public event Action ActiveFamilyChanged;

        /// <summary>
        /// Becomes null after ClearInfo, which is why readers use null-conditional access;
        /// EnsureCurrentUserIdentityAsync replaces it.
        /// </summary>
        private UserData User { get; set; } = new();

        private FamilyUserData _currentFamilyMember;
        private FamilyUserData CurrentFamilyMember
        {
            get => _currentFamilyMember;
            // Persists the role whenever the assigned member has one. Assigning null persists
            // nothing, so GetFamilyRole then falls back to whatever role string storage still
            // holds.
            set
            {
                _currentFamilyMember = value;

                if (value?.Role is FamilyRole role)
                {
                    _userInfoStorageService.SaveFamilyRole(role.GetDescription());
                }
            }
        }

        private FamilyMemberUsageLimits UsageLimits { get; set; }

        public CurrentUserService(IFamilyUserService familyUserService, IUsageLimitsService usageLimitsService,
            IHttpClientService httpClientService, INetworkInformationService networkInformationService, ILoggerService logger, IUserInfoStorageService userInfoStorageService, IFamilyServiceV2 familyServiceV2, ICachePartitionService cachePartitionService)
        {
            _familyUserService = familyUserService;
            _usageLimitsService = usageLimitsService;
            _httpClientService = httpClientService;
            _networkInformationService = networkInformationService;
            _userInfoStorageService = userInfoStorageService;
            _familyServiceV2 = familyServiceV2;
            _cachePartitionService = cachePartitionService;
            _logger = logger;
        }

        public string GetFamilyUserId()
        {
            var familyUserData = CurrentFamilyMember ?? null;

            if (familyUserData == null)
            {
                return null;
            }

            return familyUserData.Id.ToString();
        }

        public string GetFamilyId()
        {
            return CurrentFamilyMember?.FamilyId;
        }

        public string GetUserId()
        {
            return User?.Id;
        }

        public string GetIdentityUserId()
        {
            return _userInfoStorageService.GetIdentityUserId();
        }

        public string GetOId()
        {
            return _userInfoStorageService.GetOId();
        }

        public string GetFamilyMemberUserId()
        {
            return CurrentFamilyMember?.UserId;
        }

        public string GetUserName()
        {
            // Returns an empty string rather than null when no user is loaded or the name is
            // missing.
            return User?.Name ?? string.Empty;
        }

        /// <summary>
        /// Updates only the in-memory user and member copies; nothing is written to storage here.
        /// </summary>
        public void UpdateUserName(string name)
        {
            if (User != null)
            {
                User.Name = name ?? string.Empty;
            }
            if (CurrentFamilyMember != null)
            {
                CurrentFamilyMember.Name = name ?? string.Empty;
            }
        }

        public FamilyRole GetFamilyRole()
        {
            // The in-memory member's role wins; otherwise the persisted string is parsed, and None
            // is returned when nothing is stored.
            return CurrentFamilyMember?.Role ?? GetPersistedFamilyRole();
        }

        private FamilyRole GetPersistedFamilyRole()
        {
            var roleString = _userInfoStorageService.GetFamilyRole();
            if (!string.IsNullOrEmpty(roleString))
            {
                return ParseRole(roleString);
            }
            return FamilyRole.None;
        }

        public bool IsParentOrFamilyAdmin()
        {
            return GetFamilyRole().Equals(FamilyRole.Parent) || GetFamilyRole().Equals(FamilyRole.FamilyAdmin);
        }

        public bool IsChild()
        {
            return GetFamilyRole().Equals(FamilyRole.Child);
        }

        public bool HasFamilyRole()
        {
            return !GetFamilyRole().Equals(FamilyRole.None);
        }

        /// <summary>
        /// Reports the last status written by SetMembershipStatus without starting a lookup.
        /// </summary>
        public FamilyMembershipStatus GetResolvedFamilyMembershipStatus()
        {
            return (FamilyMembershipStatus)Volatile.Read(ref _lastMembershipStatus);
        }

        public async Task SetCurrentUser()
        {
            // Any failure is logged and swallowed, so callers read the outcome through
            // GetResolvedFamilyMembershipStatus instead.
            try
            {
                await ResolveFamilyMembershipAsync();
            }
            catch (Exception ex)
            {
                _logger.LogException(ex);
            }
        }

        public async Task RefreshActiveFamilyAsync()
        {
            try
            {
                // Drops the remembered Unknown result and the family cache so GetFamilyAsync
                // fetches fresh data after a family switch.
                ClearUnknownMembershipResolution();

                _familyServiceV2.InvalidateGetFamilyCache();
                var familyV2 = await _familyServiceV2.GetFamilyAsync();
                var resolved = await TrySetCurrentFamilyMemberFromDtoAsync(familyV2);
                // Unknown rather than NotMember when the family loaded but no user id was
                // available or the user was not among its members.
                SetMembershipStatus(resolved ? FamilyMembershipStatus.Member : FamilyMembershipStatus.Unknown);
            }
            catch (RequestException ex) when (ex.HttpStatusCode == HttpStatusCode.NotFound)
            {
                // User has no family (404) - clear stale family data
                CurrentFamilyMember = null;
                UsageLimits = null;
                ClearUnknownMembershipResolution();
                SetMembershipStatus(FamilyMembershipStatus.NotMember);

                // Clear persisted familyId
                _userInfoStorageService.ClearFamilyId();

                // Notify subscribers that active family changed (user left family)
                ActiveFamilyChanged?.Invoke();
            }
            catch (Exception ex)
            {
                // Other failures are only logged; the member, limits and status keep their
                // previous values.
                _logger.LogException(new Exception("Failed to refresh active family after switch", ex));
            }
        }

        public async Task<FamilyMembershipStatus> ResolveFamilyMembershipAsync()
        {
            // A member already in memory short-circuits the lookup entirely and counts as Member.
            if (CurrentFamilyMember != null)
            {
                ClearUnknownMembershipResolution();
                SetMembershipStatus(FamilyMembershipStatus.Member);
                return FamilyMembershipStatus.Member;
            }

            // The Unknown record is checked before identity or network work, so bursts of calls
            // within the reuse window cost nothing.
            if (CanReuseUnknownMembershipResolution())
                return FamilyMembershipStatus.Unknown;

            try
            {
                // Member matching needs a user id, so without one the result is Unknown and the
                // time and account are remembered.
                if (!await EnsureCurrentUserIdentityAsync())
                    return RememberUnknownMembershipResolution();

                // Trace of retries: a failing attempt 1 waits 200 ms, attempt 2 waits 400 ms, and
                // a failing attempt 3 returns Unknown, so the added delay is at most 600 ms.
                const int maxAttempts = 3;

                for (var attempt = 1; attempt <= maxAttempts; attempt++)
                {
                    try
                    {
                        var familyV2 = await _familyServiceV2.GetFamilyAsync();

                        // A null family is handled like a 404: the user has no family, so the
                        // persisted family id is cleared.
                        if (familyV2 == null)
                        {
                            ClearUnknownMembershipResolution();
                            SetMembershipStatus(FamilyMembershipStatus.NotMember);
                            _userInfoStorageService.ClearFamilyId();
                            return FamilyMembershipStatus.NotMember;
                        }

                        if (await TrySetCurrentFamilyMemberFromDtoAsync(familyV2))
                        {
                            ClearUnknownMembershipResolution();
                            SetMembershipStatus(FamilyMembershipStatus.Member);
                            return FamilyMembershipStatus.Member;
                        }

                        // The family loaded but the user is not in it; this returns Unknown at
                        // once without retrying.
                        return RememberUnknownMembershipResolution();
                    }
                    catch (RequestException ex) when (ex.HttpStatusCode == HttpStatusCode.NotFound)
                    {
                        // A 404 is a definite answer that the user has no family, so it is not
                        // retried.
                        ClearUnknownMembershipResolution();
                        SetMembershipStatus(FamilyMembershipStatus.NotMember);
                        _userInfoStorageService.ClearFamilyId();
                        return FamilyMembershipStatus.NotMember;
                    }
                    catch (RequestException ex) when (IsTransientStatus(ex.HttpStatusCode))
                    {
                        // Only the listed gateway, timeout, throttling and server errors reach
                        // this branch. A RequestException with any other status falls through to
                        // the general catch below and is retried the same way.
                        _logger.LogException(new Exception($"Transient family membership lookup failure (attempt {attempt})", ex));

                        if (attempt == maxAttempts)
                            return RememberUnknownMembershipResolution();

                        await DelayBeforeRetryAsync(attempt);
                    }
                    catch (Exception ex)
                    {
                        _logger.LogException(new Exception($"Family membership lookup failure (attempt {attempt})", ex));

                        if (attempt == maxAttempts)
                            return RememberUnknownMembershipResolution();

                        await DelayBeforeRetryAsync(attempt);
                    }
                }

                return RememberUnknownMembershipResolution();
            }
            catch (Exception ex)
            {
                // Catches failures outside the retry loop, such as an exception thrown while
                // loading the user identity.
                _logger.LogException(ex);
                return RememberUnknownMembershipResolution();
            }
        }

        private bool CanReuseUnknownMembershipResolution()
        {
            // The account is read before taking the lock. The comparison ignores case, so a
            // different signed-in account always gets a fresh lookup.
            var account = _userInfoStorageService.GetUserId();

            lock (_membershipResolutionGate)
            {
                return _unknownMembershipAt.HasValue
                    && DateTimeOffset.UtcNow - _unknownMembershipAt.Value < UnknownMembershipReuseWindow
                    && string.Equals(_unknownMembershipAccount, account, StringComparison.OrdinalIgnoreCase);
            }
        }

        private FamilyMembershipStatus RememberUnknownMembershipResolution()
        {
            lock (_membershipResolutionGate)
            {
                // Records which account got the Unknown result and when, then publishes Unknown as
                // the current status.
                _unknownMembershipAccount = _userInfoStorageService.GetUserId();
                _unknownMembershipAt = DateTimeOffset.UtcNow;
            }

            SetMembershipStatus(FamilyMembershipStatus.Unknown);
            return FamilyMembershipStatus.Unknown;
        }

        private void SetMembershipStatus(FamilyMembershipStatus status)
        {
            Volatile.Write(ref _lastMembershipStatus, (int)status);
        }

        private void ClearUnknownMembershipResolution()
        {
            lock (_membershipResolutionGate)
            {
                _unknownMembershipAccount = null;
                _unknownMembershipAt = null;
            }
        }

        /// <summary>
        /// Tries the cheapest sources first: the in-memory user, then the persisted id with no
        /// network call, then, only when online, a request to User/me whose id and name are
        /// persisted for later calls. Returns false when offline, on a non-success response or on
        /// empty content.
        /// </summary>
        private async Task<bool> EnsureCurrentUserIdentityAsync()
        {
            if (!string.IsNullOrEmpty(User?.Id))
                return true;

            var persistedUserId = _userInfoStorageService.GetUserId();
            if (!string.IsNullOrWhiteSpace(persistedUserId))
            {
                User = new UserData
                {
                    Id = persistedUserId,
                    Name = _userInfoStorageService.GetUserName() ?? string.Empty
                };
                return true;
            }

            if (!_networkInformationService.IsInternetAvailable())
                return false;

            var userResponse = await _httpClientService.GetAsync<DTO.V2.User.UserDTO>("User/me");
            if (!userResponse.HttpResponseMessage.IsSuccessStatusCode || userResponse.Content == null)
                return false;

            User = new UserData
            {
                Id = userResponse.Content.Id,
                Name = userResponse.Content.UserName
            };
            _userInfoStorageService.SaveUserId(userResponse.Content.Id);
            _userInfoStorageService.SaveUserName(userResponse.Content.UserName);
            return true;
        }

        /// <summary>
        /// Hydrates <see cref="CurrentFamilyMember"/> from a family DTO that was already fetched.
        /// Use this only when you already have a
        /// <see cref="GetFamilyDTO"/> in hand — otherwise prefer <see cref="SetCurrentUser"/>, which fetches.
        /// </summary>
        public async Task SyncFamilyMemberFromDtoAsync(GetFamilyDTO familyDto)
        {
            // Unlike RefreshActiveFamilyAsync, this neither clears caches nor handles a missing
            // family; a null DTO simply yields Unknown.
            var resolved = await TrySetCurrentFamilyMemberFromDtoAsync(familyDto);
            SetMembershipStatus(resolved ? FamilyMembershipStatus.Member : FamilyMembershipStatus.Unknown);
        }

        private async Task<bool> TrySetCurrentFamilyMemberFromDtoAsync(GetFamilyDTO familyDto)
        {
            if (familyDto == null)
                return false;

            // The stored user id takes precedence over the in-memory one. Members are matched by
            // exact, case-sensitive string equality on UserId.
            var loggedInUserId = _userInfoStorageService.GetUserId() ?? User?.Id;
            if (string.IsNullOrEmpty(loggedInUserId))
                return false;

            var member = familyDto.Members?.FirstOrDefault(m => m.UserId == loggedInUserId);

            if (member == null)
                return false;

            // The previous family and role are captured before CurrentFamilyMember is overwritten,
            // so the cache and event checks below can detect a change.
            var previousFamilyId = CurrentFamilyMember?.FamilyId
                                   ?? _userInfoStorageService.GetFamilyId();
            var previousRole = CurrentFamilyMember?.Role ?? GetPersistedFamilyRole();

            CurrentFamilyMember = new FamilyUserData
            {
                Id = Guid.TryParse(member.Id, out var memberGuid) ? memberGuid : Guid.Empty,
                UserId = member.UserId,
                Name = member.Name,
                Email = member.Email,
                Role = ParseRole(member.Role),
                FamilyId = familyDto.Id,
                FamilyName = familyDto.FamilyName,
            };

            // Compares the old and new family and role and invalidates the matching cache
            // partitions when either differs.
            InvalidateCacheIfContextChanged(previousFamilyId, previousRole, CurrentFamilyMember.FamilyId, CurrentFamilyMember.Role);

            _userInfoStorageService.SaveFamilyInfo(CurrentFamilyMember.FamilyId, CurrentFamilyMember.Id.ToString(), CurrentFamilyMember.FamilyName ?? string.Empty);

            // Runs after the member is assigned because FetchUsageLimits reads the role and family
            // id from CurrentFamilyMember.
            await FetchUsageLimits();

            // Fire if active family actually switched (compare with previous context)
            if (!string.Equals(previousFamilyId, CurrentFamilyMember.FamilyId, StringComparison.OrdinalIgnoreCase))
            {
                ActiveFamilyChanged?.Invoke();
            }

            return true;
        }

        /// <summary>
        /// Loads the member only when none is in memory, trying the V2 family endpoint and then the
        /// V1 member endpoint. Unlike TrySetCurrentFamilyMemberFromDtoAsync, it does not persist
        /// family info, invalidate caches or raise ActiveFamilyChanged.
        /// </summary>
        private async Task SetFamilyUser()
        {
            if (CurrentFamilyMember == null)
            {
                try
                {
                    // Try V2 family endpoint first
                    var familyV2 = await _familyServiceV2.GetFamilyAsync();
                    if (familyV2 != null)
                    {
                        var loggedInUserId = _userInfoStorageService.GetUserId() ?? User?.Id;
                        var member = familyV2.Members?.FirstOrDefault(m => m.UserId == loggedInUserId);
                        if (member != null)
                        {
                            CurrentFamilyMember = new FamilyUserData
                            {
                                Id = Guid.TryParse(member.Id, out var memberGuid) ? memberGuid : Guid.Empty,
                                UserId = member.UserId,
                                Name = member.Name,
                                Email = member.Email,
                                Role = ParseRole(member.Role),
                                FamilyId = familyV2.Id,
                                FamilyName = familyV2.FamilyName,
                            };
                            if (CurrentFamilyMember != null)
                            {
                                await FetchUsageLimits();
                            }
                            return;
                        }
                    }
                }
                catch (Exception ex)
                {
                    // Any V2 failure is logged and the method falls through to V1; a V2 family
                    // without a matching member also reaches V1.
                    _logger.LogException(new Exception("Could not load family data from V2 endpoint, trying V1", ex));
                }

                // Fallback to V1 endpoint
                try
                {
                    CurrentFamilyMember = await _familyUserService.GetCurrentFamilyMember();
                    if (CurrentFamilyMember != null)
                    {
                        await FetchUsageLimits();
                    }
                }
                catch (Exception ex)
                {
                    _logger.LogException(new Exception("Could not load family user data from V1 endpoint", ex));
                }
            }
        }

        private FamilyRole ParseRole(string role)
        {
            // Matches exact, case-sensitive role names; any other string, including null, maps to
            // None.
            return role switch
            {
                "Child" => FamilyRole.Child,
                "Parent" => FamilyRole.Parent,
                "FamilyAdmin" => FamilyRole.FamilyAdmin,
                "None" => FamilyRole.None,
                _ => FamilyRole.None
            };
        }

        private static bool IsTransientStatus(HttpStatusCode? statusCode)
        {
            // Treats HTTP 408, 429, 500, 502, 503 and 504 as transient; a null status never counts
            // as transient.
            return statusCode is HttpStatusCode.RequestTimeout
                or HttpStatusCode.TooManyRequests
                or HttpStatusCode.InternalServerError
                or HttpStatusCode.BadGateway
                or HttpStatusCode.ServiceUnavailable
                or HttpStatusCode.GatewayTimeout;
        }

        private static async Task DelayBeforeRetryAsync(int attempt)
        {
            // Linear backoff of 200 ms times the attempt number.
            await Task.Delay(TimeSpan.FromMilliseconds(200 * attempt));
        }

        public async Task FetchUsageLimits()
        {
            // Limits are fetched only for a Child with a loaded family. A null result keeps the
            // previously fetched limits instead of clearing them.
            if (GetFamilyRole().Equals(FamilyRole.Child))
            {
                if (CurrentFamilyMember?.FamilyId != null)
                {
                    var fetchedUsageLimits = await _usageLimitsService.GetUsageLimitsAsync(GetFamilyUserId());
                    if (fetchedUsageLimits != null)
                    {
                        UsageLimits = fetchedUsageLimits;
                    }
                }
            }
        }

        public void ClearInfo()
        {
            // The status becomes Unknown rather than NotMember, because after sign-out nothing is
            // known about membership.
            User = null;
            CurrentFamilyMember = null;
            UsageLimits = null;
            ClearUnknownMembershipResolution();
            SetMembershipStatus(FamilyMembershipStatus.Unknown);
            _familyServiceV2.InvalidateGetFamilyCache();

            // Clear persisted familyId
            _userInfoStorageService.ClearFamilyId();

            // Each handler is invoked separately so that one throwing handler is logged and the
            // remaining handlers still run.
            var handlers = InfoCleared;
            if (handlers is null)
            {
                return;
            }

            foreach (var d in handlers?.GetInvocationList().Cast<Action>())
            {
                try
                {
                    d();
                }
                catch (Exception ex)
                {
                    _logger.LogException(ex);
                }
            }
        }

        public void NotifyRoleChanged()
        {
            RoleChanged?.Invoke();
        }

        /// <summary>
        /// Returns the tracking user ID based on role.
        /// Children track against their FamilyUserId (for family limits).
        /// Parents/FamilyAdmins track against their identity UserId.
        /// </summary>
        public string GetTrackingUserId()
        {
            // IsChild can be true from a persisted role while no member is loaded; in that case
            // GetFamilyUserId returns null.
            if (IsChild())
            {
                return GetFamilyUserId();
            }

            return GetUserId();
        }

        private void InvalidateCacheIfContextChanged(string previousFamilyId, FamilyRole? previousRole, string newFamilyId, FamilyRole newRole)
        {
            // Without an account key, no partition can be addressed, so nothing is invalidated.
            var accountKey = CachePartition.GetAccountKey(_userInfoStorageService);
            if (string.IsNullOrWhiteSpace(accountKey))
                return;

            // The old family partition is invalidated only when both ids are present and differ
            // regardless of case; a first resolution with no previous id invalidates nothing.
            if (!string.IsNullOrWhiteSpace(previousFamilyId) && !string.IsNullOrWhiteSpace(newFamilyId)
                && !string.Equals(previousFamilyId, newFamilyId, StringComparison.OrdinalIgnoreCase))
            {
                _cachePartitionService.InvalidateFamily(accountKey, previousFamilyId);
            }

            // The old role partition is dropped only when both roles are real and differ. For
            // example, Parent becoming Child in family F invalidates the Parent partition under F.
            if (previousRole.HasValue
                && previousRole.Value != FamilyRole.None
                && newRole != FamilyRole.None
                && previousRole.Value != newRole)
            {
                // Falls back to the previous family id, and then to the literal "none" when both
                // ids are null.
                var familyIdForRoleInvalidation = newFamilyId ?? previousFamilyId ?? "none";
                _cachePartitionService.InvalidateRole(accountKey, familyIdForRoleInvalidation, previousRole.Value.GetDescription());
            }
        }
    }
}
