/*
 * Drives the app shell's signed-in state. It listens to navigation, auth, role, badge, offline and
 * update events and turns them into bindable properties, the role-dependent navigation list, the
 * account header and the family-invitation flyout. Sign-in, role changes, page navigation and
 * reconnects all lead to one shared post-auth initialization task, deduplicated under
 * _initializationGate and keyed by account, family and role class. Each sign-out, key change or
 * Dispose bumps a generation counter, and every asynchronous step checks its captured generation
 * before it writes results, so work begun for an earlier user or role is discarded. Handlers that
 * may run off the UI thread go through EnqueueOnUiThread, which queues to a dispatcher when one is
 * found and otherwise runs inline.
 */
using System.Diagnostics.CodeAnalysis;
using System.Collections.ObjectModel;
using System.Runtime.InteropServices;
using ApplicationInsights.Core.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.User;
using AlriTra.Core.Services.DTO.V2.User;
using AlriTra.Core.Services.DTO.V2.Invitation;
using AlriTra.Core.Services.DTO.V2.Subscription;
using Microsoft.UI.Xaml;
using WinUIEx;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using AlriTra.Core.Exceptions;
using AlriTra.Models;
using AlriTra.Messages;
using AlriTra.Core.Contracts.Services.V2;
using Microsoft.UI.Dispatching;
using Windows.System;
using System.Runtime.CompilerServices;
using DispatcherQueue = Microsoft.UI.Dispatching.DispatcherQueue;
using DispatcherQueueHandler = Microsoft.UI.Dispatching.DispatcherQueueHandler;

namespace AlriTra.ViewModels;

public partial class ShellViewModel : ObservableRecipient, IDisposable
{
    /// <summary>
    /// Opened with the system launcher by ManageSubscription, and only for a signed-in parent or
    /// family admin.
    /// </summary>
    private const string SubscriptionManagerUrl = "https://subscriptions.example/SubscriptionManager/ManageSubscription";

    private readonly INavigationService _navigationService;
    private readonly INavigationViewService _navigationViewService;
    private readonly ICurrentUserService _currentUserService;
    private readonly IAuthService _authService;
    private readonly IApplicationService _applicationService;
    private readonly IInvitationBadgeService _invitationBadgeService;
    private readonly IInvitationService _invitationService;
    private readonly INotificationBadgeService _notificationBadgeService;
    private readonly ApplicationInsights.Core.Interfaces.ILoggerService _logger;
    private readonly AlriTra.Contracts.Services.IQuestInboxCounter? _questInboxCounter;
    private readonly IOfflineStatusService _offlineStatusService;
    private readonly IUpdateService _updateService;
    private readonly IUserServiceV2 _userServiceV2;
    private readonly ISubscriptionStatusService _subscriptionStatusService;
    /// <summary>
    /// Queue of the thread that constructed the view model, or null when that thread has none;
    /// ResolveDispatcherQueue falls back to the main window's queue in that case.
    /// </summary>
    private readonly DispatcherQueue? _dispatcherQueue;
    /// <summary>
    /// Guards the generation counter, the key, the cached tasks and the flags below, because
    /// background continuations and UI-thread handlers both read and write them.
    /// </summary>
    private readonly object _initializationGate = new();

    /// <summary>
    /// Bumped by AdvanceGenerationLocked on sign-out, key change and Dispose. Async work captures
    /// the value when it starts and writes results only while the value still matches.
    /// </summary>
    private long _initializationGeneration;
    /// <summary>
    /// Account, family and role class that the current generation was started for. It is null right
    /// after a generation change, so the next GetOrStart call stores a fresh key without advancing
    /// a second time.
    /// </summary>
    private ShellInitializationKey? _initializationKey;
    /// <summary>
    /// Shared by every caller within a generation, so concurrent navigations and auth events await
    /// one initialization. It is cleared when it fails, when it is cancelled, or when the
    /// generation advances.
    /// </summary>
    private Task? _postAuthInitializationTask;
    /// <summary>
    /// Holds one invitation-count refresh per generation. It is not cleared on completion, so later
    /// calls in the same generation get the finished task.
    /// </summary>
    private Task? _invitationRefreshTask;
    /// <summary>
    /// In-flight update check. It is cleared in its own finally block, so a check that threw can be
    /// started again.
    /// </summary>
    private Task? _updateCheckTask;
    /// <summary>
    /// Becomes true on the first post-auth initialization and is set back to false by a sign-out.
    /// GetOrStartInvitationRefresh requires it, and IsGenerationCurrentLocked checks it.
    /// </summary>
    private bool _isAuthenticatedContext;
    private bool _disposed;
    /// <summary>
    /// Set once an update check returns without throwing and never reset, so a successful check is
    /// not repeated while this view model lives.
    /// </summary>
    private bool _updateCheckCompleted;
    /// <summary>
    /// Reset by every generation change, so badge polling is started again after a new sign-in or
    /// key change.
    /// </summary>
    private bool _badgePollingStarted;

    [ObservableProperty]
    private bool isBackEnabled;

    [ObservableProperty]
    private bool isChild = false;

    [ObservableProperty]
    private ObservableCollection<NavigationItemModel> navigationItems = [];

    [ObservableProperty]
    private bool _isAuthenticated;

    [ObservableProperty]
    private bool _isExitButtonEnabled;

    [ObservableProperty]
    private bool _isProgressEnabled;

    [ObservableProperty]
    private bool _isOverviewEnabled;

    /// <summary>
    /// Mirrors the invitation badge service's count and is copied into the Family Members
    /// navigation item whenever the list is rebuilt.
    /// </summary>
    [ObservableProperty]
    private int _familyManagementBadgeCount;

    [ObservableProperty]
    private bool _hasFamily;

    [ObservableProperty]
    private bool _timeBankEnabled;

    [ObservableProperty]
    private bool _choreRewardsEnabled;

    [ObservableProperty]
    private bool _requestMoreTimeEnabled;

    [ObservableProperty]
    private bool _isOffline;

    [ObservableProperty]
    private int _pendingQueueCount;

    [ObservableProperty]
    private int _notificationUnreadCount;

    [ObservableProperty]
    private int _familyInvitationCount;

    [ObservableProperty]
    private bool _hasFamilyInvitations;

    [ObservableProperty]
    private bool _showInvitationsEmptyState;

    [ObservableProperty]
    private bool _isInvitationsLoading;

    [ObservableProperty]
    private string _invitationStatusMessage = string.Empty;

    [ObservableProperty]
    private bool _isProcessingInvitation;

    [ObservableProperty]
    private bool _isParentOrFamilyAdmin;

    [ObservableProperty]
    private string _accountDisplayName = string.Empty;

    [ObservableProperty]
    private string _accountInitials = string.Empty;

    [ObservableProperty]
    private string _accountEmail = string.Empty;

    [ObservableProperty]
    private string _accountPlanDisplayName = string.Empty;

    [ObservableProperty]
    private string _accountSubscriptionStatusLabel = string.Empty;

    /// <summary>
    /// Starts true, so the header shows the status as unavailable until a fetch proves otherwise.
    /// </summary>
    [ObservableProperty]
    private bool _isAccountSubscriptionStatusUnavailable = true;

    [ObservableProperty]
    private string _accountPictureUrl = string.Empty;

    [ObservableProperty]
    private bool _isUpdateAvailable;

    [ObservableProperty]
    private string _updateLatestVersion = string.Empty;

    [ObservableProperty]
    private string _updateDownloadUrl = string.Empty;

    /// <summary>
    /// Family id taken from the last applied account header; cleared on sign-out.
    /// </summary>
    private string _accountFamilyId = string.Empty;

    /// <summary>
    /// Non-expired invitations shown in the flyout. LoadFamilyInvitations fills the list, and it
    /// shrinks as invitations are accepted or declined.
    /// </summary>
    public ObservableCollection<InvitationDetailDTO> FamilyInvitations { get; } = [];

    /// <summary>
    /// Subscribes to each service event and messenger message the shell reacts to, and Dispose
    /// removes each subscription. The dispatcher queue is captured first, so constructing on the UI
    /// thread lets later handlers queue there without relying on the main-window fallback.
    /// </summary>
    public ShellViewModel(
        INavigationService navigationService,
        INavigationViewService navigationViewService,
        IAuthService authService,
        ICurrentUserService currentUserService,
        IApplicationService applicationService,
        IInvitationBadgeService invitationBadgeService,
        IInvitationService invitationService,
        INotificationBadgeService notificationBadgeService,
        IOfflineStatusService offlineStatusService,
        IUpdateService updateService,
        IUserServiceV2 userServiceV2,
        ISubscriptionStatusService subscriptionStatusService,
        ApplicationInsights.Core.Interfaces.ILoggerService logger,
        AlriTra.Contracts.Services.IQuestInboxCounter? questInboxCounter = null
        )
    {
        _dispatcherQueue = TryGetDispatcherQueue();
        _navigationService = navigationService;
        _navigationService.Navigated += OnNavigated;
        _navigationViewService = navigationViewService;
        _authService = authService;
        _authService.AuthStatusChanged += OnAuthChanged;
        _currentUserService = currentUserService;
        _currentUserService.RoleChanged += OnRoleChanged;
        _applicationService = applicationService;
        _invitationBadgeService = invitationBadgeService;
        _invitationBadgeService.BadgeCountChanged += OnBadgeCountChanged;
        _invitationService = invitationService;
        _questInboxCounter = questInboxCounter;
        if (_questInboxCounter != null)
        {
            _questInboxCounter.CountChanged += OnQuestInboxCountChanged;
        }
        _notificationBadgeService = notificationBadgeService;
        _notificationBadgeService.UnreadCountChanged += OnNotificationCountChanged;
        // The static lambdas get the view model as the recipient argument instead of capturing it.
        // The weak messenger's reference is therefore the only link, and the view model can still
        // be collected.
        WeakReferenceMessenger.Default.Register<NotificationCountChangedMessage>(this, static (recipient, message) =>
        {
            var vm = (ShellViewModel)recipient;
            vm.EnqueueOnUiThread(() =>
            {
                vm.NotificationUnreadCount = message.Value;
            });
        });

        // Only parents and family admins refresh the unread count for a new time request. The task
        // is fire-and-forget, and the Safe wrapper logs any failure.
        WeakReferenceMessenger.Default.Register<TimeRequestCreatedMessage>(this, static (recipient, message) =>
        {
            var vm = (ShellViewModel)recipient;
            if (vm.IsParentOrFamilyAdmin)
            {
                _ = vm.RefreshNotificationBadgeCountSafeAsync();
            }
        });

        // Updates the header name and initials as soon as a profile edit is announced, without
        // waiting for a full re-initialization.
        WeakReferenceMessenger.Default.Register<ProfileUpdatedMessage>(this, static (recipient, message) =>
        {
            var vm = (ShellViewModel)recipient;
            vm.EnqueueOnUiThread(() =>
            {
                vm.AccountDisplayName = message.Value;
                vm.AccountInitials = BuildInitials(message.Value);
            });
        });
        _offlineStatusService = offlineStatusService;
        // Writes the backing fields directly, so the initial offline values are present before any
        // binding attaches and no change notification is raised.
        _isOffline = _offlineStatusService.IsOffline;
        _pendingQueueCount = _offlineStatusService.PendingQueueCount;
        _offlineStatusService.OfflineStatusChanged += OnOfflineStatusChanged;
        _offlineStatusService.PendingCountChanged += OnPendingCountChanged;
        _updateService = updateService;
        _userServiceV2 = userServiceV2;
        _subscriptionStatusService = subscriptionStatusService;
        _logger = logger;
    }

    /// <summary>
    /// Runs after every page change. Because it is async void, it catches and logs everything,
    /// since no caller could observe an escaping exception. When signed in, it joins the shared
    /// initialization and the invitation refresh, and marks the active item only after both finish.
    /// </summary>
    private async void OnNavigated(object sender, NavigationEventArgs e)
    {
        // Back-button state follows the navigation service on every page change, whether or not
        // the user is signed in.
        IsBackEnabled = _navigationService.CanGoBack;
        try
        {

            // Check if user has been authenticated to enable navigation items
            if (_authService.GetIsUserAuthenticated())
            {
                IsAuthenticated = true;
                var postAuthInitialization = GetOrStartPostAuthInitialization();
                var invitationRefresh = GetOrStartInvitationRefresh();
                StartDeferredShellWork();
                await Task.WhenAll(postAuthInitialization, invitationRefresh);
            }
            UpdateActiveItem(e.SourcePageType);
            SetIsExitButtonEnabled();
        }
        catch (Exception exception)
        {
            _logger.LogException(new Exception("Failed to handle shell navigation.", exception));
        }
    }

    private void SetIsExitButtonEnabled()
    {
        // If User is authenticated, set button to false only if the User is a child
        // If User is not authenticated, exit button will always be enabled
        IsExitButtonEnabled = !IsAuthenticated || !IsChild;
    }

    /// <summary>
    /// Logs out only while the auth service still reports a session, so reaching here after an
    /// automatic sign-out does not log out a second time. It then always navigates to the login
    /// page.
    /// </summary>
    private async Task GoToLogin()
    {
        if (_authService.GetIsUserAuthenticated())
        {
            await _authService.Logout(new LogoutReason(LogoutTrigger.ShellNavigatedToLogin));
        }

        // Then navigate to the login page
        _navigationService.NavigateTo(typeof(LoginViewModel).FullName!, "", true);
        return;
    }

    /// <summary>
    /// Auth status events may arrive on any thread, so the work is queued for the UI thread. Its
    /// exceptions are logged here because nothing awaits the queued delegate.
    /// </summary>
    private void OnAuthChanged()
    {
        EnqueueOnUiThread(async () =>
        {
            try
            {
                await OnAuthChangedAsync();
            }
            catch (Exception exception)
            {
                _logger.LogException(new Exception("Failed to handle auth status change.", exception));
            }
        });
    }

    /// <summary>
    /// On sign-in it joins the shared initialization. On sign-out it first invalidates the
    /// generation so in-flight work drops its results, then stops badge polling, navigates to login
    /// and clears every user-derived property. IsAccountSubscriptionStatusUnavailable is set back
    /// to its initial true. Both paths end by rebuilding navigation, which yields an empty list
    /// when signed out.
    /// </summary>
    private async Task OnAuthChangedAsync()
    {
        IsAuthenticated = _authService.GetIsUserAuthenticated();
        if (IsAuthenticated)
        {
            var postAuthInitialization = GetOrStartPostAuthInitialization();
            var invitationRefresh = GetOrStartInvitationRefresh();
            StartDeferredShellWork();
            await Task.WhenAll(postAuthInitialization, invitationRefresh);
        }
        else
        {
            // Must run before the resets below. Otherwise a still-running initialization could
            // pass its generation check and reapply the previous user's header after the fields
            // are cleared.
            InvalidateInitialization(authenticated: false);
            _notificationBadgeService.StopPolling();
            await GoToLogin();
            IsProgressEnabled = false;
            IsOverviewEnabled = false;
            HasFamily = false;
            TimeBankEnabled = false;
            ChoreRewardsEnabled = false;
            RequestMoreTimeEnabled = false;
            FamilyManagementBadgeCount = 0;
            FamilyInvitationCount = 0;
            NotificationUnreadCount = 0;
            FamilyInvitations.Clear();
            HasFamilyInvitations = false;
            ShowInvitationsEmptyState = false;
            InvitationStatusMessage = string.Empty;
            AccountDisplayName = string.Empty;
            AccountInitials = string.Empty;
            AccountEmail = string.Empty;
            AccountPictureUrl = string.Empty;
            AccountPlanDisplayName = string.Empty;
            AccountSubscriptionStatusLabel = string.Empty;
            IsAccountSubscriptionStatusUnavailable = true;
            IsParentOrFamilyAdmin = false;
            IsChild = false;
            _accountFamilyId = string.Empty;
        }

        BuildNavigationItems();
        RefreshActiveItemFromCurrentFrame();
        SetIsExitButtonEnabled();
    }

    // Initializes the current user through the shared post-auth initialization.
    private Task EnsureUserIsSet()
    {
        return GetOrStartPostAuthInitialization();
    }

    /// <summary>
    /// Returns the shared initialization task for the current user and starts one only when none is
    /// cached. A signed-out or disposed caller gets a completed task. Entering the authenticated
    /// context, or finding a key that differs from the stored one, advances the generation, which
    /// drops the cached task so a new one starts. A cached task that failed or was cancelled is
    /// discarded so the call retries, and a successful one is returned again.
    /// </summary>
    private Task GetOrStartPostAuthInitialization()
    {
        ShellInitializationKey currentKey;
        lock (_initializationGate)
        {
            if (_disposed || !_authService.GetIsUserAuthenticated())
            {
                return Task.CompletedTask;
            }

            currentKey = CaptureInitializationKey();
            if (!_isAuthenticatedContext)
            {
                _isAuthenticatedContext = true;
                AdvanceGenerationLocked();
            }
            else if (_initializationKey.HasValue && _initializationKey.Value != currentKey)
            {
                // For example, a stored key (A, F1, ParentAdmin) against a current key (A, F2,
                // ParentAdmin) after joining another family starts a new generation. A switch from
                // Parent to FamilyAdmin keeps the same key.
                AdvanceGenerationLocked();
            }

            // Stored even when unchanged. This is needed after an advance, because
            // AdvanceGenerationLocked sets the key to null.
            _initializationKey = currentKey;
            if (_postAuthInitializationTask is { IsCompleted: true, IsCompletedSuccessfully: false })
            {
                _postAuthInitializationTask = null;
            }

            return _postAuthInitializationTask ??= RunPostAuthInitializationAsync(currentKey, _initializationGeneration);
        }
    }

    /// <summary>
    /// Loads user info if needed, fetches the account header, and applies everything to bound
    /// properties only if its generation is still current. The outcome label records Success,
    /// Superseded, Cancelled or Failed for telemetry, and exceptions are rethrown to whoever awaits
    /// the shared task.
    /// </summary>
    private async Task RunPostAuthInitializationAsync(ShellInitializationKey key, long generation)
    {
        var stopwatch = System.Diagnostics.Stopwatch.StartNew();
        var roleClass = key.RoleClass;
        var outcome = "Success";
        try
        {
            // An empty account means the user service has no identity yet, so the user is loaded
            // and the key recaptured. The recaptured key replaces the stored one only if no newer
            // generation has begun, and the generation is not advanced for it.
            if (string.IsNullOrEmpty(key.Account))
            {
                await _currentUserService.SetCurrentUser();
                key = CaptureInitializationKey();
                roleClass = key.RoleClass;
                lock (_initializationGate)
                {
                    if (IsGenerationCurrentLocked(generation))
                    {
                        _initializationKey = key;
                    }
                }
            }

            // Role flags are read before the fetch. The generation check after the fetch discards
            // them if the user, family or role has changed since.
            var isChild = _currentUserService.IsChild();
            var hasFamily = _currentUserService.HasFamilyRole();
            var isParentAdmin = _currentUserService.IsParentOrFamilyAdmin();
            roleClass = GetRoleClass(_currentUserService.GetFamilyRole());
            var accountHeader = await FetchAccountHeaderAsync(hasFamily);
            // Checked after the await in this method. A sign-out, key change or Dispose during the
            // fetch ends the run without touching any property.
            if (!IsGenerationCurrent(generation))
            {
                outcome = "Superseded";
                return;
            }

            ApplyAccountHeader(accountHeader);
            var isAuthenticated = _authService.GetIsUserAuthenticated();
            IsAuthenticated = isAuthenticated;
            IsChild = isChild;
            HasFamily = hasFamily;
            IsParentOrFamilyAdmin = isParentAdmin;
            // A child gets the progress page and anyone else gets the overview. Both stay off if
            // the auth service no longer reports a session.
            IsProgressEnabled = isChild && isAuthenticated;
            IsOverviewEnabled = !isChild && isAuthenticated;
            TimeBankEnabled = hasFamily;
            ChoreRewardsEnabled = hasFamily;
            RequestMoreTimeEnabled = hasFamily;
            BuildNavigationItems();
            RefreshActiveItemFromCurrentFrame();
            SetIsExitButtonEnabled();

            // Refreshes the quest inbox count for parents or admins in a family. It is
            // fire-and-forget and skipped when no counter was injected.
            if (isParentAdmin && hasFamily)
            {
                _ = _questInboxCounter?.RefreshAsync();
            }
        }
        catch (OperationCanceledException)
        {
            // Cancellation and failure are reported as Superseded when the generation has moved
            // on, because their results would have been discarded anyway.
            outcome = IsGenerationCurrent(generation) ? "Cancelled" : "Superseded";
            throw;
        }
        catch
        {
            outcome = IsGenerationCurrent(generation) ? "Failed" : "Superseded";
            throw;
        }
        finally
        {
            stopwatch.Stop();
            // A run that finished its body but whose generation has changed by this point is also
            // logged as Superseded.
            if (outcome is "Success" && !IsGenerationCurrent(generation))
            {
                outcome = "Superseded";
            }

            // Only failed or cancelled runs clear the cached task, so the next GetOrStart call
            // retries instead of returning the faulted task. The raw counter is compared so a
            // newer generation's task is never cleared.
            if (outcome is "Failed" or "Cancelled")
            {
                lock (_initializationGate)
                {
                    if (generation == _initializationGeneration)
                    {
                        _postAuthInitializationTask = null;
                    }
                }
            }

            LogShellInitialization(roleClass, outcome, stopwatch.Elapsed.TotalMilliseconds);
        }
    }

    /// <summary>
    /// Builds the header from the local user name, then overrides it with profile data and the
    /// family's subscription status. An auth or request error on the profile returns early with the
    /// status marked unavailable, while any other profile error only blanks the email and
    /// continues. With no family, or no family id from either the user service or the profile, the
    /// plan reads No family linked and the status is not marked unavailable.
    /// </summary>
    private async Task<AccountHeaderSnapshot> FetchAccountHeaderAsync(bool hasFamily)
    {
        var snapshot = new AccountHeaderSnapshot
        {
            DisplayName = _currentUserService.GetUserName(),
            Initials = BuildInitials(_currentUserService.GetUserName())
        };

        try
        {
            var profile = await _userServiceV2.GetProfileAsync();
            var displayName = profile?.UserName ?? string.Empty;
            // A blank profile name keeps the local name and leaves UpdateCurrentUserName false, so
            // ApplyAccountHeader does not overwrite the service's name with nothing.
            if (!string.IsNullOrWhiteSpace(displayName))
            {
                snapshot.DisplayName = displayName;
                snapshot.Initials = BuildInitials(displayName);
                snapshot.UpdateCurrentUserName = true;
            }

            snapshot.Email = profile?.Email ?? string.Empty;
            snapshot.PictureUrl = profile?.ProfilePictureUrl ?? string.Empty;
            snapshot.FamilyId = profile?.FamilyDetails?.FamilyId ?? string.Empty;
        }
        catch (UnauthorizedException)
        {
            snapshot.SubscriptionStatusLabel = "Status unavailable";
            return snapshot;
        }
        catch (RequestException)
        {
            snapshot.SubscriptionStatusLabel = "Status unavailable";
            return snapshot;
        }
        catch
        {
            snapshot.Email = string.Empty;
        }

        if (!hasFamily)
        {
            snapshot.IsSubscriptionUnavailable = false;
            snapshot.PlanDisplayName = "No family linked";
            return snapshot;
        }

        // The user service's family id takes precedence, and the profile's id is used only when
        // the service has none.
        var familyId = _currentUserService.GetFamilyId();
        if (string.IsNullOrWhiteSpace(familyId))
        {
            familyId = snapshot.FamilyId;
        }

        if (string.IsNullOrWhiteSpace(familyId))
        {
            snapshot.IsSubscriptionUnavailable = false;
            snapshot.PlanDisplayName = "No family linked";
            return snapshot;
        }

        try
        {
            var subscriptionStatus = await _subscriptionStatusService.GetSubscriptionStatusAsync(familyId);
            // A null status, like the exceptions caught below, leaves IsSubscriptionUnavailable at
            // true. Every other path from here marks the status as available.
            if (subscriptionStatus is null)
            {
                snapshot.SubscriptionStatusLabel = "Status unavailable";
                return snapshot;
            }

            snapshot.IsSubscriptionUnavailable = false;

            if (!subscriptionStatus.HasSubscription)
            {
                snapshot.PlanDisplayName = "Free";
                snapshot.SubscriptionStatusLabel = "Free Plan";
                return snapshot;
            }

            // For example, a status of Trialing shows the label Trial next to the effective plan
            // name from the service.
            snapshot.PlanDisplayName = subscriptionStatus.EffectivePlanDisplayName;
            snapshot.SubscriptionStatusLabel = MapStatusLabel(subscriptionStatus.Status);
        }
        catch (UnauthorizedException)
        {
            snapshot.SubscriptionStatusLabel = "Status unavailable";
        }
        catch (RequestException)
        {
            snapshot.SubscriptionStatusLabel = "Status unavailable";
        }

        return snapshot;
    }

    /// <summary>
    /// Copies a snapshot into the bound properties in one pass. It runs only after the generation
    /// check and pushes a fetched profile name back to the user service so other readers see it.
    /// </summary>
    private void ApplyAccountHeader(AccountHeaderSnapshot snapshot)
    {
        AccountDisplayName = snapshot.DisplayName;
        AccountInitials = snapshot.Initials;
        AccountEmail = snapshot.Email;
        AccountPictureUrl = snapshot.PictureUrl;
        _accountFamilyId = snapshot.FamilyId;
        AccountPlanDisplayName = snapshot.PlanDisplayName;
        AccountSubscriptionStatusLabel = snapshot.SubscriptionStatusLabel;
        IsAccountSubscriptionStatusUnavailable = snapshot.IsSubscriptionUnavailable;
        if (snapshot.UpdateCurrentUserName)
        {
            _currentUserService.UpdateUserName(snapshot.DisplayName);
        }
    }

    /// <summary>
    /// Receives the window's activation state. Polling runs while the window is active and stops
    /// when it loses activation, and nothing happens while signed out.
    /// </summary>
    public void HandleWindowActivation(bool isActivated)
    {
        if (!IsAuthenticated)
        {
            return;
        }

        try
        {
            if (isActivated)
            {
                _notificationBadgeService.StartPolling();
            }
            else
            {
                _notificationBadgeService.StopPolling();
            }
        }
        catch (ObjectDisposedException)
        {
            // Services may already be released during logout or shutdown.
        }
        catch (Exception exception)
        {
            _logger.LogException(new Exception("Failed to handle window activation for notification badge.", exception));
        }
    }

    /// <summary>
    /// Starts work that must not delay initialization. The lock decides whether badge polling
    /// starts, so two concurrent callers cannot both start it, and it starts at most once per
    /// generation. The update check goes to StartUpdateCheckDeferred, which deduplicates itself.
    /// </summary>
    private void StartDeferredShellWork()
    {
        long generation;
        var startBadgePolling = false;
        lock (_initializationGate)
        {
            generation = _initializationGeneration;
            if (!_badgePollingStarted)
            {
                _badgePollingStarted = true;
                startBadgePolling = true;
            }
        }

        if (startBadgePolling)
        {
            _ = RefreshNotificationBadgeDeferredAsync(generation);
        }

        _ = StartUpdateCheckDeferred();
    }

    /// <summary>
    /// Skips polling if the caller's captured generation is no longer current, for example after a
    /// sign-out raced the call. Errors are logged rather than thrown because callers discard the
    /// returned task.
    /// </summary>
    private Task RefreshNotificationBadgeDeferredAsync(long generation)
    {
        if (!IsGenerationCurrent(generation))
        {
            return Task.CompletedTask;
        }

        try
        {
            _notificationBadgeService.StartPolling();
        }
        catch (Exception exception)
        {
            _logger.LogException(new Exception("Failed to start notification badge refresh.", exception));
        }

        return Task.CompletedTask;
    }

    /// <summary>
    /// Returns the running check if there is one and starts one otherwise. It does nothing after
    /// Dispose or once a check has succeeded.
    /// </summary>
    private Task StartUpdateCheckDeferred()
    {
        lock (_initializationGate)
        {
            if (_disposed || _updateCheckCompleted)
            {
                return Task.CompletedTask;
            }

            return _updateCheckTask ??= CheckForUpdateDeferredAsync();
        }
    }

    /// <summary>
    /// Any exception is logged and leaves _updateCheckCompleted false, so a later navigation or
    /// auth event tries again. The finally block clears the task so that retry can start a fresh
    /// one.
    /// </summary>
    private async Task CheckForUpdateDeferredAsync()
    {
        try
        {
            var result = await _updateService.CheckForUpdateAsync();
            lock (_initializationGate)
            {
                if (!_disposed)
                {
                    _updateCheckCompleted = true;
                }
            }

            // _disposed is read again because Dispose may have run during the await, and the
            // queued delegate checks it once more before it shows the banner.
            if (!result.IsUpdateAvailable || _disposed)
            {
                return;
            }

            EnqueueOnUiThread(() =>
            {
                if (_disposed) return;
                UpdateLatestVersion = result.LatestVersion;
                UpdateDownloadUrl = result.DownloadUrl;
                IsUpdateAvailable = true;
            });
        }
        catch (Exception exception)
        {
            _logger.LogException(new Exception("Failed to check for application updates.", exception));
        }
        finally
        {
            lock (_initializationGate)
            {
                _updateCheckTask = null;
            }
        }
    }

    /// <summary>
    /// Prefers the identity user id and falls back to the user id. Each part is trimmed and
    /// upper-cased, so case or spacing differences do not count as a new user. For example, " ab12
    /// " and "AB12" both become "AB12", and a missing family id becomes an empty string.
    /// </summary>
    private ShellInitializationKey CaptureInitializationKey()
    {
        var account = _currentUserService.GetIdentityUserId();
        if (string.IsNullOrWhiteSpace(account))
        {
            account = _currentUserService.GetUserId();
        }

        return new ShellInitializationKey(
            NormalizeKeyPart(account),
            NormalizeKeyPart(_currentUserService.GetFamilyId()),
            GetRoleClass(_currentUserService.GetFamilyRole()));
    }

    private static string NormalizeKeyPart(string? value) =>
        string.IsNullOrWhiteSpace(value) ? string.Empty : value.Trim().ToUpperInvariant();

    /// <summary>
    /// Parent and FamilyAdmin share one class, so a change between them does not restart
    /// initialization.
    /// </summary>
    private static string GetRoleClass(FamilyRole role) => role switch
    {
        FamilyRole.Child => "Child",
        FamilyRole.FamilyAdmin or FamilyRole.Parent => "ParentAdmin",
        _ => "None"
    };

    /// <summary>
    /// On sign-out this is called with false, so IsGenerationCurrent fails for all in-flight work
    /// until a later sign-in sets the context again.
    /// </summary>
    private void InvalidateInitialization(bool authenticated)
    {
        lock (_initializationGate)
        {
            _isAuthenticatedContext = authenticated;
            AdvanceGenerationLocked();
        }
    }

    /// <summary>
    /// The caller must hold _initializationGate. Clearing both cached tasks and the polling flag
    /// makes the next request start fresh work for the new generation. Work already running keeps
    /// its old number and discards its own results.
    /// </summary>
    private void AdvanceGenerationLocked()
    {
        _initializationGeneration++;
        _initializationKey = null;
        _postAuthInitializationTask = null;
        _invitationRefreshTask = null;
        _badgePollingStarted = false;
    }

    private bool IsGenerationCurrent(long generation)
    {
        lock (_initializationGate)
        {
            return IsGenerationCurrentLocked(generation);
        }
    }

    /// <summary>
    /// A generation is current only while the view model is not disposed, the authenticated context
    /// is set, the user is still signed in and the counter matches. If any condition fails, results
    /// are dropped.
    /// </summary>
    private bool IsGenerationCurrentLocked(long generation) =>
        !_disposed && _isAuthenticatedContext && _authService.GetIsUserAuthenticated() &&
        generation == _initializationGeneration;

    /// <summary>
    /// Emits one event and one duration metric per run, with the role class in the metric name, for
    /// example ShellPostAuth.DurationMs.Child. It is called from a finally block, and its own
    /// failures are swallowed so they cannot replace the run's exception.
    /// </summary>
    private void LogShellInitialization(string roleClass, string outcome, double elapsedMilliseconds)
    {
        try
        {
            _logger.LogEvent("ShellPostAuthCompleted", new Dictionary<string, string>
            {
                ["RoleClass"] = roleClass,
                ["Outcome"] = outcome
            });
            _logger.LogMetric($"ShellPostAuth.DurationMs.{roleClass}", elapsedMilliseconds);
        }
        catch
        {
            // Diagnostics are intentionally non-blocking.
        }
    }

    /// <summary>
    /// Maps service status codes to display labels by case-sensitive match. Any code not listed
    /// becomes Unknown.
    /// </summary>
    private static string MapStatusLabel(string status)
    {
        return status switch
        {
            "Active" => "Active",
            "Trialing" => "Trial",
            "PastDue" => "Past Due",
            "Canceling" => "Canceling",
            "Downgrading" => "Downgrading",
            "Canceled" => "Canceled",
            "Expired" => "Expired",
            _ => "Unknown"
        };
    }

    /// <summary>
    /// Mutable result of FetchAccountHeaderAsync, filled in step by step. Its defaults are what the
    /// header shows for any part the fetch could not reach.
    /// </summary>
    private sealed class AccountHeaderSnapshot
    {
        public bool UpdateCurrentUserName { get; set; }
        public string DisplayName { get; set; } = string.Empty;
        public string Initials { get; set; } = string.Empty;
        public string Email { get; set; } = string.Empty;
        public string PictureUrl { get; set; } = string.Empty;
        public string FamilyId { get; set; } = string.Empty;
        public string PlanDisplayName { get; set; } = string.Empty;
        public string SubscriptionStatusLabel { get; set; } = string.Empty;
        public bool IsSubscriptionUnavailable { get; set; } = true;
    }

    /// <summary>
    /// Identifies whose initialization is cached. Record-struct equality compares all three parts,
    /// so a change in account, family or role class starts a new generation.
    /// </summary>
    private readonly record struct ShellInitializationKey(
        string Account,
        string Family,
        string RoleClass);

    /// <summary>
    /// Produces at most two letters. A single word gives its first two characters, and several
    /// words give the first letter of each of the first two. For example, "north star team" gives
    /// NS, "li" gives LI, "q" gives Q, and blank input gives an empty string.
    /// </summary>
    private static string BuildInitials(string name)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            return string.Empty;
        }

        var parts = name.Split(' ', StringSplitOptions.RemoveEmptyEntries | StringSplitOptions.TrimEntries);
        if (parts.Length == 1)
        {
            return parts[0].Length < 2 ? parts[0].ToUpperInvariant() : parts[0][..2].ToUpperInvariant();
        }

        return $"{char.ToUpperInvariant(parts[0][0])}{char.ToUpperInvariant(parts[1][0])}";
    }

    // Time Bank visibility is driven by family membership (child or parent-in-family).
    private Task LoadTimeBankEnabledAsync()
    {
        // Uses HasFamily as it stands at the time of the call, so calling it before initialization
        // applies false.
        SetTimeBankEnabled(HasFamily);
        return Task.CompletedTask;
    }

    /// <summary>
    /// Queues the update when a dispatcher is found and returns an already-completed task, so
    /// awaiting it does not wait for the property to change.
    /// </summary>
    private async Task LoadChoreRewardsEnabledAsync()
    {
        EnqueueOnUiThread(() =>
        {
            ChoreRewardsEnabled = HasFamily;
        });

        await Task.CompletedTask;
    }

    private void SetTimeBankEnabled(bool enabled)
    {
        if (EnqueueOnUiThread(() =>
            {
                TimeBankEnabled = enabled;
            }))
        {
            return;
        }

        TimeBankEnabled = enabled;
    }

    /// <summary>
    /// Both counters follow the service's count. The Family Members item's badge is patched in
    /// place, so the list does not need to be rebuilt.
    /// </summary>
    private void OnBadgeCountChanged(int count)
    {
        EnqueueOnUiThread(() =>
        {
            FamilyManagementBadgeCount = count;
            FamilyInvitationCount = count;
            UpdateFamilyManagementBadge(count);
        });
    }

    /// <summary>
    /// Repeats the signed-in path of an auth change. A role or family switch produces a different
    /// key, so GetOrStartPostAuthInitialization starts a new generation instead of returning the
    /// cached task. Role events that arrive while signed out are ignored.
    /// </summary>
    private void OnRoleChanged()
    {
        EnqueueOnUiThread(async () =>
        {
            try
            {
                if (!_authService.GetIsUserAuthenticated())
                {
                    return;
                }

                IsAuthenticated = true;
                var postAuthInitialization = GetOrStartPostAuthInitialization();
                var invitationRefresh = GetOrStartInvitationRefresh();
                StartDeferredShellWork();
                await Task.WhenAll(postAuthInitialization, invitationRefresh);
            }
            catch (Exception exception)
            {
                _logger.LogException(new Exception("Failed to handle shell role change.", exception));
            }
        });
    }

    private void BuildNavigationItems()
    {
        if (EnqueueOnUiThread(BuildNavigationItemsCore))
        {
            return;
        }

        BuildNavigationItemsCore();
    }

    /// <summary>
    /// Clears the list, then refills it from the current flags, so it must run after IsChild,
    /// HasFamily and the feature flags are set. When signed out, the list stays empty.
    /// </summary>
    private void BuildNavigationItemsCore()
    {
        NavigationItems.Clear();

        if (!IsAuthenticated)
        {
            return;
        }

        if (IsChild)
        {
            AddChildItems(NavigationItems);
            return;
        }

        AddParentItems(NavigationItems);
    }

    /// <summary>
    /// For example, a parent without a family sees Overview, Family Members and Settings; with a
    /// family, Quests, Schedule presets and Activity are added before Settings. Badge counts are
    /// copied from the current values when the list is built.
    /// </summary>
    private void AddParentItems(ICollection<NavigationItemModel> items)
    {
        if (IsOverviewEnabled)
        {
            items.Add(CreateNavigationItem("Overview", typeof(OverviewViewModel).FullName!, "\uE80F"));
        }

        if (IsOverviewEnabled)
        {
            var familyManagementItem = CreateNavigationItem("Family Members", typeof(FamilyManagementViewModel).FullName!, "\uE716");
            familyManagementItem.BadgeCount = FamilyManagementBadgeCount;
            items.Add(familyManagementItem);
        }

        if (ChoreRewardsEnabled)
        {
            var questsItem = CreateNavigationItem("Quests", typeof(ParentQuestsViewModel).FullName!, "\uE8C7");
            questsItem.BadgeCount = _questInboxCounter?.Count ?? 0;
            items.Add(questsItem);
        }

        if (HasFamily)
        {
            items.Add(CreateNavigationItem("Schedule presets", typeof(SchedulePresetsViewModel).FullName!, "\uE787"));
        }

        if (HasFamily)
        {
            items.Add(CreateNavigationItem("Activity", typeof(ActivityLogViewModel).FullName!, "\uE9D2"));
        }

        items.Add(CreateNavigationItem("Settings", typeof(SettingsViewModel).FullName!, "\uE713"));
    }

    /// <summary>
    /// Overview and Settings always appear. A child with a family and Time Bank enabled gets six
    /// items in the order shown.
    /// </summary>
    private void AddChildItems(ICollection<NavigationItemModel> items)
    {
        items.Add(CreateNavigationItem("Overview", typeof(ChildOverviewViewModel).FullName!, "\uE80F"));
        if (HasFamily)
        {
            items.Add(CreateNavigationItem("My family", typeof(FamilyManagementViewModel).FullName!, "\uE716"));
        }

        if (HasFamily)
        {
            items.Add(CreateNavigationItem("My schedule", typeof(ChildScheduleViewModel).FullName!, "\uE787"));
        }

        if (TimeBankEnabled)
        {
            items.Add(CreateNavigationItem("Quests and Time bank", typeof(ChildQuestBoardViewModel).FullName!, "\uE8C7"));
        }

        if (HasFamily)
        {
            items.Add(CreateNavigationItem("Activity", typeof(ActiveWindowViewModel).FullName!, "\uE9D2"));
        }

        items.Add(CreateNavigationItem("Settings", typeof(SettingsViewModel).FullName!, "\uE713"));
    }

    private static NavigationItemModel CreateNavigationItem(string label, string pageKey, string iconGlyph) =>
        new()
        {
            Label = label,
            PageKey = pageKey,
            IconGlyph = iconGlyph
        };

    /// <summary>
    /// Called from the UI-queued badge handler. If the item is not in the current list, the call is
    /// ignored.
    /// </summary>
    private void UpdateFamilyManagementBadge(int count)
    {
        var item = NavigationItems.FirstOrDefault(item => item.PageKey == typeof(FamilyManagementViewModel).FullName);
        if (item is not null)
        {
            item.BadgeCount = count;
        }
    }

    /// <summary>
    /// Runs on the event's thread without queuing and updates the Quests item only if it is
    /// currently listed. A rebuilt list reads the counter's Count instead.
    /// </summary>
    private void OnQuestInboxCountChanged(int count)
    {
        var item = NavigationItems.FirstOrDefault(item => item.PageKey == typeof(ParentQuestsViewModel).FullName);
        if (item is not null)
        {
            item.BadgeCount = count;
        }
    }

    /// <summary>
    /// Marks as active each item whose page key ordinally equals the key of the navigation view's
    /// selection. When nothing is selected, every item becomes inactive.
    /// </summary>
    private void UpdateActiveItem(Type pageType)
    {
        var selected = _navigationViewService.GetSelectedItem(pageType);
        foreach (var item in NavigationItems)
        {
            item.IsActive = selected is not null && string.Equals(item.PageKey, selected.PageKey, StringComparison.Ordinal);
        }
    }

    /// <summary>
    /// Wraps the refresh so fire-and-forget callers cannot leave a faulted task unobserved;
    /// failures are logged instead.
    /// </summary>
    private async Task RefreshNotificationBadgeCountSafeAsync()
    {
        try
        {
            await _notificationBadgeService.RefreshUnreadCountAsync();
        }
        catch (Exception exception)
        {
            _logger.LogException(new Exception("Failed to refresh notification unread count.", exception));
        }
    }

    /// <summary>
    /// Uses the frame's current page type because initialization can finish after the user has
    /// moved to another page. Nothing changes while the frame or its content is null.
    /// </summary>
    private void RefreshActiveItemFromCurrentFrame()
    {
        if (EnqueueOnUiThread(() =>
            {
                var pageType = _navigationService.Frame?.Content?.GetType();
                if (pageType is not null)
                {
                    UpdateActiveItem(pageType);
                }
            }))
        {
            return;
        }

        {
            var pageType = _navigationService.Frame?.Content?.GetType();
            if (pageType is not null)
            {
                UpdateActiveItem(pageType);
            }
        }
    }

    /// <summary>
    /// Returns the calling thread's queue, which is null on a thread without one. A COMException
    /// here also yields null.
    /// </summary>
    private static DispatcherQueue? TryGetDispatcherQueue()
    {
        try
        {
            return DispatcherQueue.GetForCurrentThread();
        }
        catch (COMException)
        {
            return null;
        }
    }

    /// <summary>
    /// Returns true when the action was queued to run later, even if the caller is already on the
    /// UI thread. Returns false after running the action inline because no queue was found or the
    /// queue refused it.
    /// </summary>
    private bool EnqueueOnUiThread(DispatcherQueueHandler action)
    {
        var dispatcherQueue = ResolveDispatcherQueue();
        if (dispatcherQueue is not null && dispatcherQueue.TryEnqueue(action))
        {
            return true;
        }

        // The inline fallback runs on the current thread, which may not be the UI thread.
        action();
        return false;
    }

    /// <summary>
    /// Prefers the queue captured at construction, then the main window's queue.
    /// Type-initialization or COM errors from reading the main window yield null, which makes
    /// callers run inline.
    /// </summary>
    private DispatcherQueue? ResolveDispatcherQueue()
    {
        if (_dispatcherQueue is not null)
        {
            return _dispatcherQueue;
        }

        try
        {
            return App.MainWindow?.DispatcherQueue;
        }
        catch (TypeInitializationException)
        {
            return null;
        }
        catch (COMException)
        {
            return null;
        }
    }

    // Refresh the invitation badge only for the current authenticated generation.
    private Task GetOrStartInvitationRefresh()
    {
        lock (_initializationGate)
        {
            if (_disposed || !_isAuthenticatedContext)
            {
                return Task.CompletedTask;
            }

            // For example, three navigations in one generation start a single refresh. A failed
            // fetch is logged inside the task, so the task still completes and is not retried
            // until the generation advances.
            return _invitationRefreshTask ??=
                LoadInvitationBadgeCountAsync(_initializationGeneration);
        }
    }

    /// <summary>
    /// Captures the current generation so the result is dropped if a sign-out or key change happens
    /// during the fetch.
    /// </summary>
    private Task LoadInvitationBadgeCountAsync()
    {
        long generation;
        lock (_initializationGate)
        {
            generation = _initializationGeneration;
        }

        return LoadInvitationBadgeCountAsync(generation);
    }

    private async Task LoadInvitationBadgeCountAsync(long generation)
    {
        try
        {
            var pending = await _invitationService.GetMyInvitationsAsync();
            // Expired invitations are excluded. For example, two pending invitations, one of them
            // expired, give a badge of 1.
            var validCount = pending.Invitations.Count(invitation => !invitation.IsExpired);
            if (!IsGenerationCurrent(generation))
            {
                return;
            }

            _invitationBadgeService.UpdateBadgeCount(validCount);
            FamilyInvitationCount = validCount;
        }
        catch (Exception ex)
        {
            _logger.LogException(new Exception("Failed to refresh family invitation badge.", ex));
        }
    }

    /// <summary>
    /// A change from offline to online retries initialization. A failed earlier run was cleared, so
    /// this starts a new one, while a successful run is simply returned.
    /// </summary>
    private void OnOfflineStatusChanged()
    {
        EnqueueOnUiThread(() =>
        {
            var wasOffline = IsOffline;
            IsOffline = _offlineStatusService.IsOffline;
            if (wasOffline && !IsOffline)
            {
                _ = RetryPostAuthInitializationAfterReconnectAsync();
            }
        });
    }

    private async Task RetryPostAuthInitializationAfterReconnectAsync()
    {
        try
        {
            if (!_authService.GetIsUserAuthenticated())
            {
                return;
            }

            // Awaited so that a failure of the new run is logged here rather than lost.
            await GetOrStartPostAuthInitialization();
        }
        catch (Exception exception)
        {
            _logger.LogException(new Exception("Failed to retry shell initialization after reconnect.", exception));
        }
    }

    private void OnPendingCountChanged()
    {
        EnqueueOnUiThread(() => PendingQueueCount = _offlineStatusService.PendingQueueCount);
    }

    /// <summary>
    /// Marks the view model disposed and advances the generation under the lock first, so in-flight
    /// initialization, invitation refreshes and update checks drop their results. It then removes
    /// each handler the constructor attached and all messenger registrations.
    /// </summary>
    public void Dispose()
    {
        lock (_initializationGate)
        {
            _disposed = true;
            AdvanceGenerationLocked();
        }

        _navigationService.Navigated -= OnNavigated;
        _authService.AuthStatusChanged -= OnAuthChanged;
        _currentUserService.RoleChanged -= OnRoleChanged;
        _invitationBadgeService.BadgeCountChanged -= OnBadgeCountChanged;
        if (_questInboxCounter != null)
        {
            _questInboxCounter.CountChanged -= OnQuestInboxCountChanged;
        }
        _notificationBadgeService.UnreadCountChanged -= OnNotificationCountChanged;
        _offlineStatusService.OfflineStatusChanged -= OnOfflineStatusChanged;
        _offlineStatusService.PendingCountChanged -= OnPendingCountChanged;

        WeakReferenceMessenger.Default.UnregisterAll(this);
    }

    /// <summary>
    /// Uses only the queue captured at construction. Without one, the count is set on the event's
    /// thread.
    /// </summary>
    private void OnNotificationCountChanged(int count)
    {
        if (_dispatcherQueue is not null)
        {
            _dispatcherQueue.TryEnqueue(() => NotificationUnreadCount = count);
        }
        else
        {
            NotificationUnreadCount = count;
        }
    }

    [RelayCommand]
    private void NavigateToItem(NavigationItemModel? item)
    {
        if (item is null)
        {
            return;
        }

        _navigationService.NavigateTo(item.PageKey);
    }

    /// <summary>
    /// The notification center requires a family, so the command does nothing for users without
    /// one.
    /// </summary>
    [RelayCommand]
    private void OpenNotificationCenter()
    {
        if (!IsAuthenticated || !HasFamily)
        {
            return;
        }

        _navigationService.NavigateTo(typeof(NotificationCenterViewModel).FullName!);
    }

    /// <summary>
    /// Fetches invitations for the flyout and resyncs both counters and the badge service with the
    /// non-expired count. A null response counts as no invitations. On failure, the list is cleared
    /// and the empty state shown, and the badge count is left unchanged.
    /// </summary>
    [RelayCommand]
    private async Task LoadFamilyInvitations()
    {
        if (!IsAuthenticated)
        {
            return;
        }

        IsInvitationsLoading = true;
        ShowInvitationsEmptyState = false;
        // Clears any leftover accept or decline message before reloading.
        InvitationStatusMessage = string.Empty;

        try
        {
            var response = await _invitationService.GetMyInvitationsAsync();
            FamilyInvitations.Clear();

            var validInvitations = (response?.Invitations ?? [])
                .Where(inv => !inv.IsExpired)
                .ToList();

            foreach (var inv in validInvitations)
            {
                FamilyInvitations.Add(inv);
            }

            HasFamilyInvitations = FamilyInvitations.Count > 0;
            ShowInvitationsEmptyState = !HasFamilyInvitations;
            FamilyInvitationCount = FamilyInvitations.Count;
            _invitationBadgeService.UpdateBadgeCount(FamilyInvitations.Count);
        }
        catch (Exception ex)
        {
            _logger.LogException(new Exception("Failed to load family invitations for flyout.", ex));
            FamilyInvitations.Clear();
            HasFamilyInvitations = false;
            ShowInvitationsEmptyState = true;
        }
        finally
        {
            IsInvitationsLoading = false;
        }
    }

    /// <summary>
    /// On success, the invitation is removed from the list and the badge, then user info is
    /// reloaded so the new family role applies before the view navigates to Family Members. Other
    /// errors are sorted by message text: a message mentioning expired, already or processed
    /// removes the invitation, and otherwise the raw message is shown.
    /// </summary>
    [RelayCommand]
    private async Task AcceptFamilyInvitation(InvitationDetailDTO? invitation)
    {
        if (invitation == null) return;
        IsProcessingInvitation = true;
        InvitationStatusMessage = "Accepting invitation...";

        try
        {
            await _invitationService.AcceptInvitationAsync(invitation.InvitationId);

            // Success - Clean up list and badge
            FamilyInvitations.Remove(invitation);
            HasFamilyInvitations = FamilyInvitations.Count > 0;
            ShowInvitationsEmptyState = !HasFamilyInvitations;
            FamilyInvitationCount = FamilyInvitations.Count;
            _invitationBadgeService.UpdateBadgeCount(FamilyInvitations.Count);
            InvitationStatusMessage = "Joined " + invitation.FamilyName + "!";

            // Force role recalculation so ParentAdmin shows up immediately after invitation accept.
            _currentUserService.ClearInfo();
            await _currentUserService.SetCurrentUser();
            _currentUserService.NotifyRoleChanged();

            // Children also have their own information initialized through the activation service
            // resolved from the app.
            if (_currentUserService.IsChild())
            {
                var activationService = App.GetService<IActivationService>();
                await activationService.InitializeMyInformation();
            }

            // Keeps the success message visible for 1.5 seconds before clearing it and navigating.
            await Task.Delay(1500);
            InvitationStatusMessage = string.Empty;
            _navigationService.NavigateTo(typeof(FamilyManagementViewModel).FullName!, null, true);
        }
        catch (Exception ex) when (ex is OfflineRequestQueuedException)
        {
            // The accept was queued for later sync, so the invitation stays in the list and the
            // counts are left unchanged.
            InvitationStatusMessage = "Queued offline. Will sync when back online.";
        }
        catch (Exception ex)
        {
            _logger.LogException(new Exception("Error accepting invitation " + invitation.InvitationId, ex));

            // If invitation is expired or already processed, remove it from flyout.
            var message = ex.Message.ToLower();
            if (message.Contains("expired"))
            {
                FamilyInvitations.Remove(invitation);
                InvitationStatusMessage = "This invitation has expired.";
            }
            else if (message.Contains("already") || message.Contains("processed"))
            {
                FamilyInvitations.Remove(invitation);
                InvitationStatusMessage = "This invitation was already processed.";
            }
            else
            {
                InvitationStatusMessage = "Failed: " + ex.Message;
            }

            // Counts are resynced from the list in every error case, so they stay consistent even
            // when nothing was removed.
            HasFamilyInvitations = FamilyInvitations.Count > 0;
            ShowInvitationsEmptyState = !HasFamilyInvitations;
            FamilyInvitationCount = FamilyInvitations.Count;
            _invitationBadgeService.UpdateBadgeCount(FamilyInvitations.Count);
        }
        finally { IsProcessingInvitation = false; }
    }

    /// <summary>
    /// Follows the same flow as accepting, but does not reload user info or navigate. Errors are
    /// checked only for already or processed, so an expired invitation stays listed with the raw
    /// failure message.
    /// </summary>
    [RelayCommand]
    private async Task DeclineFamilyInvitation(InvitationDetailDTO? invitation)
    {
        if (invitation == null) return;
        IsProcessingInvitation = true;
        InvitationStatusMessage = "Declining invitation...";

        try
        {
            await _invitationService.DeclineInvitationAsync(invitation.InvitationId);
            FamilyInvitations.Remove(invitation);
            HasFamilyInvitations = FamilyInvitations.Count > 0;
            ShowInvitationsEmptyState = !HasFamilyInvitations;
            FamilyInvitationCount = FamilyInvitations.Count;
            _invitationBadgeService.UpdateBadgeCount(FamilyInvitations.Count);
            InvitationStatusMessage = "Declined invitation from " + invitation.FamilyName + ".";

            await Task.Delay(1500);
            InvitationStatusMessage = string.Empty;
        }
        catch (Exception ex) when (ex is OfflineRequestQueuedException)
        {
            InvitationStatusMessage = "Queued offline. Will sync when back online.";
        }
        catch (Exception ex)
        {
            _logger.LogException(new Exception("Error declining invitation " + invitation.InvitationId, ex));

            var message = ex.Message.ToLower();
            if (message.Contains("already") || message.Contains("processed"))
            {
                FamilyInvitations.Remove(invitation);
                InvitationStatusMessage = "This invitation was already processed.";
            }
            else
            {
                InvitationStatusMessage = "Failed: " + ex.Message;
            }

            HasFamilyInvitations = FamilyInvitations.Count > 0;
            ShowInvitationsEmptyState = !HasFamilyInvitations;
            FamilyInvitationCount = FamilyInvitations.Count;
            _invitationBadgeService.UpdateBadgeCount(FamilyInvitations.Count);
        }
        finally { IsProcessingInvitation = false; }
    }

    [RelayCommand]
    private void OpenAccountSettings()
    {
        if (!IsAuthenticated)
        {
            return;
        }

        _navigationService.NavigateTo(typeof(ProfileSettingsViewModel).FullName!);
    }

    /// <summary>
    /// Opens the subscription page in the external handler; only signed-in parents and family
    /// admins can reach it.
    /// </summary>
    [RelayCommand]
    private async Task ManageSubscription()
    {
        if (!IsAuthenticated || !IsParentOrFamilyAdmin)
        {
            return;
        }

        await Launcher.LaunchUriAsync(new Uri(SubscriptionManagerUrl));
    }

    /// <summary>
    /// Launches only absolute URLs. A relative or malformed value is logged and ignored, and a
    /// blank value does nothing.
    /// </summary>
    [RelayCommand]
    private async Task LaunchUpdateDownload()
    {
        if (!string.IsNullOrWhiteSpace(UpdateDownloadUrl))
        {
            if (!Uri.TryCreate(UpdateDownloadUrl, UriKind.Absolute, out var uri))
            {
                _logger.LogException(new Exception($"Invalid update download URL: {UpdateDownloadUrl}"));
                return;
            }

            try
            {
                await Launcher.LaunchUriAsync(uri);
            }
            catch (Exception exception)
            {
                _logger.LogException(new Exception("Failed to launch update download URL.", exception));
            }
        }
    }

    /// <summary>
    /// Hides the banner. A successful check is never repeated, so the banner does not reappear
    /// while this view model lives.
    /// </summary>
    [RelayCommand]
    private void DismissUpdateAvailable()
    {
        IsUpdateAvailable = false;
    }

    /// <summary>
    /// Children go to the logout page instead of being signed out directly. Everyone else is signed
    /// out with the user-requested reason.
    /// </summary>
    [RelayCommand]
    private async Task Logout()
    {
        if (!IsAuthenticated)
        {
            return;
        }

        if (_currentUserService.GetFamilyRole() == FamilyRole.Child)
        {
            _navigationService.NavigateTo(typeof(LogoutViewModel).FullName!, null, true);
            return;
        }

        await _authService.Logout(LogoutReason.UserRequested);
    }

    /// <summary>
    /// Signed-out users exit the app at once, children only minimize the main window, and everyone
    /// else goes to the exit page.
    /// </summary>
    [RelayCommand]
    private void Exit()
    {
        if (!IsAuthenticated)
        {
            _applicationService.ExitApplicationSignedOut();
            return;
        }

        if (_currentUserService.IsChild())
        {
            App.MainWindow!.Minimize();
            return;
        }

        _navigationService.NavigateTo(typeof(ExitViewModel).FullName!);
    }

}
