/*
 * Runs the family management page. It loads the signed-in user's family from the V2 family service
 * and works out that user's role and permission flags from the member list. It then fills the
 * member, child-card, adult-member and invitation collections that the view binds to.
 * OnNavigatedTo is the main entry point: it shows cached or background data first and then fetches
 * live data. Each load takes a token from NavigationRetentionCoordinator.BeginLoad, and a load
 * stops applying its results once a newer token has been issued. Family-switch messages,
 * active-family changes and session clears arrive from outside and are queued onto the UI
 * dispatcher. Commands call the service and then patch the local collections in place instead of
 * reloading the whole family.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Diagnostics;
using System.Diagnostics.CodeAnalysis;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using FluentValidation.Results;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Helpers;
using AlriTra.Core.Helpers.Time;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.V2.Family;
using AlriTra.Core.Services.DTO.V2.Invitation;
using AlriTra.Core.Services.DTO.V2.Overview;
using AlriTra.Core.Services.DTO.V2.Settings;
using AlriTra.Core.Services.DTO.V2.User;
using AlriTra.Core.Services.DTO.Usage.UsageV2;
using AlriTra.Core.Services.Time;
using AlriTra.Helpers;
using AlriTra.Helpers.Validators;
using AlriTra.Messages;
using AlriTra.Models;
using AlriTra.Services;
using Microsoft.UI.Dispatching;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using ApplicationInsights.Core.Interfaces;
using GetFamilyDTO = AlriTra.Core.Services.DTO.V2.Family.GetFamilyDTO;

namespace AlriTra.ViewModels;

public partial class FamilyManagementViewModel : ObservableRecipient, INavigationAware, IDisposable
{
    /// <summary>
    /// Shown by AddFamilyMember when the selected role is FamilyAdmin. CanAddFamilyMember and
    /// ValidateEverything reject that role too, so the command path and the submit-button state
    /// agree.
    /// </summary>
    private const string FamilyAdminInviteNotAllowedMessage =
        "A family can only have one family admin. Invite members as Parent or Child.";

    private readonly IFamilyService _familyService;
    private readonly IFamilyServiceV2 _familyServiceV2;
    private readonly IUserServiceV2 _userServiceV2;
    private readonly IChildActiveFamilyResolver _childActiveFamilyResolver;
    private readonly IUsageServiceV2 _usageServiceV2;
    private readonly ISettingsServiceV2 _settingsServiceV2;
    private readonly IInvitationService _invitationService;
    private readonly IUserInfoStorageService _userInfoStorageService;
    private readonly INavigationService _navigationService;
    private readonly ICurrentUserService _currentUserService;
    private readonly IAppNotificationService _appNotificationService;
    private readonly IInvitationBadgeService _invitationBadgeService;
    private readonly IActivationService _activationService;
    private readonly ISessionSyncService _sessionSyncService;
    private readonly ILoggerService _logger;
    /// <summary>
    /// Optional dependency. When it is null, TryGetFamilyIndicatorsAsync returns null, so child
    /// cards get no active-family badges and usage limits are read for _currentFamilyId.
    /// </summary>
    private readonly IOverviewSnapshotCoordinator? _overviewSnapshotCoordinator;
    private readonly ISystemTimeZoneDetector _timeZoneDetector;
    /// <summary>
    /// Created lazily by StartFamilyTimeZoneClock and reused across visits. It stays null when the
    /// current thread has no dispatcher or timer creation fails. It is stopped on navigation away
    /// and detached and dropped in Dispose.
    /// </summary>
    private DispatcherTimer? _familyTimeZoneClock;
    private readonly EmailValidator _emailValidator = new();
    private readonly NameValidator _nameValidator = new();
    private readonly PasswordValidator _passwordValidator = new();
    private readonly ILocalSettingsService _localSettingsService;
    /// <summary>
    /// Optional cache, so every call goes through "?.". It is updated after each time-zone load or
    /// save with the same id and configured flag that are written to local settings.
    /// </summary>
    private readonly IScheduledInterruptionRuntimeCache? _scheduledInterruptionRuntimeCache;
    private AlriTra.Core.Models.Family.FamilyData? _selectedFamily;
    /// <summary>
    /// Holds at most one family, because LoadFamilyDataAsync and CreateFamily clear it before
    /// adding.
    /// </summary>
    public ObservableCollection<AlriTra.Core.Models.Family.FamilyData> UserFamilies { get; } = new();

    [ObservableProperty]
    private bool _hasPendingInvitations;

    public ObservableCollection<InvitationDTO> PendingInvitations { get; } = new();

    /// <summary>
    /// Set only by ApplyFamilyTimeZone, which turns a blank id into "UTC" and trims anything else.
    /// Local settings and the runtime cache receive this normalized value rather than the raw
    /// server string.
    /// </summary>
    [ObservableProperty]
    private string _familyTimeZoneId = "UTC";

    [ObservableProperty]
    private string _familyTimeZoneDisplay = "UTC";

    [ObservableProperty]
    private string _detectedFamilyTimeZoneDisplay = string.Empty;

    /// <summary>
    /// Seeded from the detected system zone by InitializeCreateFamilyTimeZone. CreateFamilyAsync
    /// sends it only when SelectedCreateFamilyTimeZone is null.
    /// </summary>
    [ObservableProperty]
    private string _createFamilyTimeZoneId = "UTC";

    [ObservableProperty]
    private TimeZonePresetOption? _selectedFamilyTimeZone;

    [ObservableProperty]
    private TimeZonePresetOption? _selectedCreateFamilyTimeZone;

    [ObservableProperty]
    private bool _isFamilyTimeZoneDetected;

    [ObservableProperty]
    private bool _isCreateFamilyTimeZoneDetected;

    [ObservableProperty]
    private bool _canEditFamilyTimeZone;

    [ObservableProperty]
    private bool _isFamilyTimeZoneConfigured;

    [ObservableProperty]
    private string _familyTimeZoneCityLabel = "UTC";

    [ObservableProperty]
    private string _familyTimeZoneLocalTime = "--:--";

    [ObservableProperty]
    private bool _isFamilyTimeZoneFlyoutOpen;

    /// <summary>
    /// Starts from the catalog's built-in options, because the list of extra ids is empty.
    /// EnsureTimeZonePreset appends any id that is not yet present, so the list can grow during the
    /// session and FindOption can still resolve server-supplied zones.
    /// </summary>
    public ObservableCollection<TimeZonePresetOption> TimeZonePresets { get; } =
        new(TimeZonePresetCatalog.BuildOptions(Array.Empty<string>()));

    /// <summary>
    /// When OnNavigatedTo receives this string (compared case-insensitively), it sets
    /// _openTimeZonePickerRequested. That one-shot request is honoured only after the family has
    /// loaded and CanEditFamilyTimeZone is known.
    /// </summary>
    public const string OpenTimeZonePickerParameter = "open-timezone-picker";
    private bool _openTimeZonePickerRequested;

    [ObservableProperty]
    private bool _shouldOpenTimeZonePicker;

    /// <summary>
    /// After LoadFamilyDataAsync this holds members sorted by RoleComparer. The current user
    /// appears as a separate FamilyMember copy whose name carries " (me)", not as the object found
    /// in SelectedFamily.Members.
    /// </summary>
    public ObservableCollection<FamilyMember> FamilyMembers { get; private set; } = new();
    /// <summary>
    /// One card per child, carrying today's screen and game usage and limits. The whole list is
    /// rebuilt by LoadChildMemberCardsAsync and patched in place by RemoveMember, ChangeMemberRole
    /// and RenameMember.
    /// </summary>
    public ObservableCollection<FamilyMemberCard> ChildMemberCards { get; } = new();
    public ObservableCollection<FamilyMember> AdultMembers { get; } = new();

    [ObservableProperty]
    private bool _hasOtherFamilyMembers;

    [ObservableProperty]
    private bool _isInvitationsLoading;

    [ObservableProperty]
    private bool _hasReceivedInvitations;

    [ObservableProperty]
    private bool _isReceivedInvitationsLoading;

    [ObservableProperty]
    private int _receivedInvitationsCount;

    public AlriTra.Core.Models.Family.FamilyData? SelectedFamily
    {
        get => _selectedFamily;
        set
        {
            // SetProperty returns false when the same reference is assigned again, so dependants
            // are notified only on a real change. Each listed property reads SelectedFamily or its
            // CurrentUserRole, and none of them raises its own notification.
            if (SetProperty(ref _selectedFamily, value))
            {
                OnPropertyChanged(nameof(CanInviteMembers));
                OnPropertyChanged(nameof(CanRemoveMembers));
                OnPropertyChanged(nameof(CanUpdateRoles));
                OnPropertyChanged(nameof(CanEditMemberProfiles));
                OnPropertyChanged(nameof(CanDeleteFamily));
                OnPropertyChanged(nameof(CanLeaveFamily));
                OnPropertyChanged(nameof(HasMemberManagementPermissions));
                OnPropertyChanged(nameof(HasFamilyActions));
                OnPropertyChanged(nameof(CanManageChildren));
                OnPropertyChanged(nameof(ShowNoChildrenEmptyState));
                OnPropertyChanged(nameof(IsChildView));
                OnPropertyChanged(nameof(ShowChildMemberCardsSection));
                OnPropertyChanged(nameof(CanCreateFamilyFromEmptyState));
                OnPropertyChanged(nameof(NoFamilyDescriptionText));
                OnPropertyChanged(nameof(CanManageFamilySwitching));
                OnPropertyChanged(nameof(ManageFamilySwitchingLabel));
            }
        }
    }

    public ObservableCollection<InvitationDetailDTO> ReceivedInvitations { get; }

    [ObservableProperty]
    private bool _hasChildMembers;

    [ObservableProperty]
    private bool _hasAdultMembers;

    private FamilyMember? _selected;
    
    public FamilyMember? Selected
    {
        get => _selected;
        set
        {
            // Returns early on equality so that re-assigning the current member cannot repeat the
            // navigation side effect below. SetProperty alone would skip the notification but not
            // the navigation code.
            if (Equals(_selected, value))
                return;
            SetProperty(ref _selected, value);
            // When a child is selected from the grid, navigate to their summary page
            if (_selected is not null && !_suppressChildNavigation && _selected.Role == FamilyRole.Child)
            {
                // The card is built from the member alone, with no usage or limit figures.
                // ViewChildProfile, by contrast, passes a fully loaded card from ChildMemberCards
                // to the same page.
                var card = new FamilyMemberCard
                {
                    UserId = _selected.UserId,
                    Name = _selected.Name,
                    Role = _selected.Role.GetDescription(),
                    ProfilePictureUrl = _selected.ProfilePictureUrl
                };
                _navigationService.NavigateTo(typeof(ChildSummaryViewModel).FullName!, card);
            }
        }
    }

    /// <summary>
    /// Gives other code in the assembly access to the same retention state that the loads here use.
    /// </summary>
    internal NavigationRetentionCoordinator RetentionCoordinator => _retention;

    /// <summary>
    /// Set to true around programmatic EnsureItemSelected calls, so that auto-selecting the first
    /// member, which may be a child, does not navigate away from this page.
    /// </summary>
    private bool _suppressChildNavigation;

    /// <summary>
    /// Set from the current-user service on navigation and on active-family changes.
    /// LoadFamilyDataAsync overwrites it only when the family has children. It is the fallback
    /// family for child usage and limits, and it gates indicator loading. It becomes null on a
    /// session clear and empty after an uncached 404.
    /// </summary>
    private string _currentFamilyId;
    /// <summary>
    /// Holds 1 between OnNavigatedTo and OnNavigatedFrom. It is an int read and written through
    /// Volatile so messenger and service callbacks see the latest value. Handlers use it to skip
    /// work while the page is hidden.
    /// </summary>
    private int _isPageSelected;
    /// <summary>
    /// Captured once in the constructor. It is null if construction ran on a thread without a
    /// dispatcher, in which case EnqueueOnUiThread runs work inline.
    /// </summary>
    private DispatcherQueue? _dispatcherQueue;

    [ObservableProperty]
    private SelectableRole? _selectedRole;

    [ObservableProperty]
    private bool _isEntitlementError;

    [ObservableProperty]
    private bool _isValidEmail;

    [ObservableProperty]
    private bool _isValidName;

    [ObservableProperty]
    private bool _isSubmitButtonEnabled;

    public FamilyManagementViewModel(
        IFamilyService familyService,
        IFamilyServiceV2 familyServiceV2,
        IUserServiceV2 userServiceV2,
        IChildActiveFamilyResolver childActiveFamilyResolver,
        IUsageServiceV2 usageServiceV2,
        ISettingsServiceV2 settingsServiceV2,
        IInvitationService invitationService,
        IUserInfoStorageService userInfoStorageService,
        INavigationService navigationService,
        ICurrentUserService currentUserService,
        IThemeSelectorService themeSelectorService,
        IAppNotificationService appNotificationService,
        IInvitationBadgeService invitationBadgeService,
        IActivationService activationService,
        ISessionSyncService sessionSyncService,
        ILoggerService logger,
        ISystemTimeZoneDetector timeZoneDetector,
        ILocalSettingsService localSettingsService,
        IOverviewSnapshotCoordinator? overviewSnapshotCoordinator = null,
        IScheduledInterruptionRuntimeCache? scheduledInterruptionRuntimeCache = null)
    {
        _familyService = familyService;
        _familyServiceV2 = familyServiceV2;
        _userServiceV2 = userServiceV2;
        _childActiveFamilyResolver = childActiveFamilyResolver;
        _usageServiceV2 = usageServiceV2;
        _settingsServiceV2 = settingsServiceV2;
        _invitationService = invitationService;
        _userInfoStorageService = userInfoStorageService;
        _navigationService = navigationService;
        _currentUserService = currentUserService;
        _appNotificationService = appNotificationService;
        _invitationBadgeService = invitationBadgeService;
        _activationService = activationService;
        _sessionSyncService = sessionSyncService;
        _logger = logger;
        _timeZoneDetector = timeZoneDetector;
        _localSettingsService = localSettingsService;
        _overviewSnapshotCoordinator = overviewSnapshotCoordinator;
        _scheduledInterruptionRuntimeCache = scheduledInterruptionRuntimeCache;
        // Captured here, so the thread that constructs the view model decides where queued work
        // later runs.
        _dispatcherQueue = TryGetDispatcherQueue();

        // Both handlers are removed again in Dispose.
        _currentUserService.InfoCleared += OnSessionCleared;
        _currentUserService.ActiveFamilyChanged += OnActiveFamilyChanged;

        // The static lambda captures nothing and casts the recipient back. WeakReferenceMessenger
        // holds the recipient weakly, so this registration alone does not keep the view model
        // alive.
        WeakReferenceMessenger.Default.Register<FamilySwitchActionedMessage>(this, static (recipient, message) =>
        {
            var vm = (FamilyManagementViewModel)recipient;
            if (Volatile.Read(ref vm._isPageSelected) == 0)
                return;

            // Takes a snapshot of the children when the message arrives, so the awaited indicator
            // refresh does not enumerate FamilyMembers while later loads replace it.
            var children = vm.FamilyMembers.Where(m => m.Role == FamilyRole.Child).ToList();
            if (children.Count == 0)
                return;

            // Only the active-family badges on existing cards are refreshed here. Usage and limits
            // are not reloaded, and LoadActiveFamilyIndicatorsAsync exits early for users who
            // cannot manage children.
            vm.EnqueueOnUiThread(async () =>
            {
                await vm.LoadActiveFamilyIndicatorsAsync(children);
            });
        });

        // The handler keeps ReceivedInvitationsCount, HasReceivedInvitations and the app badge in
        // step with every add, remove and clear. Because of that, commands only need to change the
        // collection itself.
        ReceivedInvitations = new ObservableCollection<InvitationDetailDTO>();
        ReceivedInvitations.CollectionChanged += OnReceivedInvitationsChanged;

        // Assigning SelectedRole runs OnSelectedRoleChanged, which evaluates IsSubmitButtonEnabled
        // once before the user has typed anything.
        SelectedRole = FamilyRoles.FirstOrDefault() ?? FamilyRoles.First();

        // The page starts in the loading state. OnNavigatedTo later clears it, either on a warm
        // render or in its finally block.
        SetIsLoading(true);

        try
        {
            // Picks a white border for the dark theme and dim grey otherwise. Any exception is
            // swallowed and BorderBrush keeps its default. OnNavigatedTo sets DimGray again on
            // every visit whatever the theme.
            BorderBrush = themeSelectorService.Theme == ElementTheme.Dark
                ? new SolidColorBrush(Microsoft.UI.Colors.White)
                : new SolidColorBrush(Microsoft.UI.Colors.DimGray);
        }
        catch { }
    }

    /// <summary>
    /// Detaches the received-invitations handler. After this, ReceivedInvitationsCount,
    /// HasReceivedInvitations and the badge are no longer driven by changes to the collection.
    /// </summary>
    protected override void OnDeactivated()
    {
        // Unsubscribe from events to prevent memory leaks
        if (ReceivedInvitations != null)
        {
            ReceivedInvitations.CollectionChanged -= OnReceivedInvitationsChanged;
        }
        
        base.OnDeactivated();
    }

    /// <summary>
    /// Stops and detaches the time-zone clock and clears the field, so StartFamilyTimeZoneClock
    /// would build a new timer if it were called again.
    /// </summary>
    public void Dispose()
    {
        _currentUserService.InfoCleared -= OnSessionCleared;
        _currentUserService.ActiveFamilyChanged -= OnActiveFamilyChanged;
        if (_familyTimeZoneClock is not null)
        {
            _familyTimeZoneClock.Stop();
            _familyTimeZoneClock.Tick -= OnFamilyTimeZoneClockTick;
            _familyTimeZoneClock = null;
        }
    }

    /// <summary>
    /// MarkContextRefreshPending runs synchronously before anything is queued. A navigation that
    /// happens before the queued work runs therefore still consumes the pending flag in
    /// OnNavigatedTo and does a full reload instead of a warm render.
    /// </summary>
    private void OnActiveFamilyChanged()
    {
        _retention.MarkContextRefreshPending();
        EnqueueOnUiThread(async () =>
        {
            // Retention is reset and overview snapshots are invalidated even while the page is
            // hidden, so the next visit cannot reuse data from the previous family. The actual
            // reload happens only if the page is showing.
            _retention.Reset();
            _overviewSnapshotCoordinator?.InvalidateAll();
            if (Volatile.Read(ref _isPageSelected) == 0)
                return;

            _currentFamilyId = _currentUserService.GetFamilyId();
            try
            {
                var familyDto = await _familyServiceV2.GetFamilyAsync();
                if (familyDto is not null)
                {
                    // A fresh token supersedes any earlier load. LoadFamilyDataAsync checks it
                    // before it starts and again after loading child cards, and stops applying
                    // results once a newer BeginLoad has happened.
                    var token = _retention.BeginLoad();
                    await LoadFamilyDataAsync(familyDto, token);
                    // The rendered content is recorded only after a successful load. A null or
                    // failed fetch leaves the retention state as Reset left it.
                    _retention.MarkRendered(CachePartition.BuildRetentionKey(_userInfoStorageService));
                    _retention.MarkLiveCompleted(DateTimeOffset.UtcNow);
                }
            }
            catch (Exception ex)
            {
                _logger.LogException(new Exception("Error reloading the family after an active family change", ex));
            }
        });
    }

    /// <summary>
    /// Runs on the dispatcher because it clears collections bound to the view. Retention is reset
    /// first, so a later navigation cannot render the cleared session's content warm.
    /// </summary>
    private void OnSessionCleared()
    {
        EnqueueOnUiThread(() =>
        {
            _retention.Reset();
            ClearFamilyContent();
        });
    }

    /// <summary>
    /// Clears the membership data and role flags only. Invitation collections, time-zone properties
    /// and the status text keep their values.
    /// </summary>
    private void ClearFamilyContent()
    {
        UserFamilies.Clear();
        FamilyMembers.Clear();
        ChildMemberCards.Clear();
        AdultMembers.Clear();
        SelectedFamily = null;
        _currentFamilyId = null;
        FamilyNameTitle = string.Empty;
        HasFamily = false;
        HasChildMembers = false;
        HasAdultMembers = false;
        HasOtherFamilyMembers = false;
        IsFamilyAdmin = false;
        IsParent = false;
        IsFamilyAdminOrParent = false;
    }

    /// <summary>
    /// TryEnqueue returns false when the queue can no longer accept work. In that case, and when no
    /// queue was captured, the action runs synchronously on the calling thread.
    /// </summary>
    private void EnqueueOnUiThread(DispatcherQueueHandler action)
    {
        if (_dispatcherQueue is not null && _dispatcherQueue.TryEnqueue(action))
            return;

        action();
    }

    /// <summary>
    /// GetForCurrentThread returns null on a thread without a dispatcher. Any exception it throws
    /// is treated the same way, and null makes EnqueueOnUiThread run actions inline.
    /// </summary>
    private static DispatcherQueue? TryGetDispatcherQueue()
    {
        try
        {
            return DispatcherQueue.GetForCurrentThread();
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// The request flag is cleared even when the user cannot edit the zone, so a navigation request
    /// is honoured at most once. ShouldOpenTimeZonePicker is only ever set to true here.
    /// </summary>
    private void TryRequestTimeZonePicker()
    {
        if (!_openTimeZonePickerRequested)
            return;

        _openTimeZonePickerRequested = false;
        if (CanEditFamilyTimeZone)
            ShouldOpenTimeZonePicker = true;
    }

    /// <summary>
    /// An OfflineRequestQueuedException means the request was stored for later sending rather than
    /// failed. Callers show the given message and return before their error handling, and the local
    /// collections stay as they were before the command.
    /// </summary>
    private bool TryHandleQueuedOffline(Exception ex, string message)
    {
        if (ex is not OfflineRequestQueuedException)
            return false;

        UpdateText(message);
        return true;
    }

    /// <summary>
    /// Whatever this list contains, a FamilyAdmin entry cannot be submitted: ValidateEverything,
    /// CanAddFamilyMember and AddFamilyMember all reject it.
    /// </summary>
    public List<SelectableRole> FamilyRoles => SelectableRoles.InvitationRoles;

    /// <summary>
    /// Shared by every load path here. BeginLoad hands out tokens, IsCurrent tests them, and the
    /// Mark* calls record what has been rendered and whether the live fetch has completed.
    /// </summary>
    private readonly NavigationRetentionCoordinator _retention = new();

    [ObservableProperty]
    private string _familyNameTitle = "";

    private string _email = "";
    public string Email
    {
        get => _email;
        set
        {
            // Every change to the text re-runs the email validator, which also recomputes
            // IsSubmitButtonEnabled. Clearing the field through ClearEverything therefore
            // re-validates it as empty.
            if (SetProperty(ref _email, value))
            {
                ValidateEmail();
            }
        }
    }

    [ObservableProperty]
    private string _emailError = "";

    private string _name = "";
    public string Name
    {
        get => _name;
        set
        {
            if (SetProperty(ref _name, value))
            {
                ValidateName();
            }
        }
    }

    [ObservableProperty]
    private string _nameError = "";

    [ObservableProperty]
    private string _submitError = "";

    /// <summary>
    /// All permission properties read SelectedFamily.CurrentUserRole. With no family, the
    /// null-conditional comparison yields false, so every permission is off.
    /// </summary>
    public bool CanInviteMembers => SelectedFamily?.CurrentUserRole is FamilyRole.FamilyAdmin or FamilyRole.Parent;

    public bool CanRemoveMembers => SelectedFamily?.CurrentUserRole == FamilyRole.FamilyAdmin;

    public bool CanUpdateRoles => SelectedFamily?.CurrentUserRole == FamilyRole.FamilyAdmin;

    public bool CanEditMemberProfiles => SelectedFamily?.CurrentUserRole == FamilyRole.FamilyAdmin;

    public bool CanDeleteFamily => SelectedFamily?.CurrentUserRole == FamilyRole.FamilyAdmin;

    /// <summary>
    /// Needs the explicit null check, because null != FamilyAdmin is true and would otherwise offer
    /// "leave" with no family loaded.
    /// </summary>
    public bool CanLeaveFamily => SelectedFamily != null && SelectedFamily.CurrentUserRole != FamilyRole.FamilyAdmin;

    public bool HasMemberManagementPermissions => CanUpdateRoles || CanEditMemberProfiles || CanRemoveMembers || CanDeleteFamily;

    public bool HasFamilyActions => CanLeaveFamily || CanDeleteFamily;

    public bool CanManageChildren => SelectedFamily?.CurrentUserRole is FamilyRole.FamilyAdmin or FamilyRole.Parent;

    /// <summary>
    /// Combines the generated HasFamily and HasChildMembers properties with a role check.
    /// OnHasFamilyChanged and OnHasChildMembersChanged raise its notification.
    /// </summary>
    public bool ShowNoChildrenEmptyState => HasFamily && !HasChildMembers && CanInviteMembers;

    public bool IsChildView => SelectedFamily?.CurrentUserRole == FamilyRole.Child;

    public bool ShowChildMemberCardsSection => HasChildMembers && !IsChildView;

    public bool CanCreateFamilyFromEmptyState => !IsChildView;

    public bool CanManageFamilySwitching => HasFamily;

    public string ManageFamilySwitchingLabel =>
        IsChildView ? "My families" : "Manage families";

    public string NoFamilyDescriptionText =>
        IsChildView ? "Ask your parent or family admin to invite you." : "Create a family to get started";

    /// <summary>
    /// Read from storage on each get rather than cached, so it follows account changes without a
    /// reload.
    /// </summary>
    public string CurrentUserId => _userInfoStorageService.GetUserId();

    /// <summary>
    /// Starts as true, so the no-family empty state does not appear until some load path sets it to
    /// false.
    /// </summary>
    [ObservableProperty]
    private bool _hasFamily = true;
    
    [ObservableProperty]
    private bool _isParent;

    [ObservableProperty]
    private bool _isActionButtonVisible = true;
    
    [ObservableProperty]
    private bool _isFamilyAdmin;

    [ObservableProperty]
    private bool _isFamilyAdminOrParent;

    [ObservableProperty]
    private string _firstNameError = "";
    
    [ObservableProperty]
    private bool _isValidFirstName;

    private string _firstName = "";
    public string FirstName
    {
        get => _firstName;
        set
        {
            if (SetProperty(ref _firstName, value))
            {
                ValidateFirstName();
            }
        }
    }

    [ObservableProperty]
    private string _familyNameError = "";

    [ObservableProperty]
    private bool _isValidFamilyName;

    
    [ObservableProperty]
    private string _passwordError = "";

    [ObservableProperty]
    private bool _isValidPassword;

    private string _familyName = "";
    public string FamilyName
    {
        get => _familyName;
        set
        {
            if (SetProperty(ref _familyName, value))
            {
                ValidateFamilyName();
            }
        }
    }

    private string _password = "";
    public string Password
    {
        get => _password;
        set
        {
            if (SetProperty(ref _password, value))
            {
                ValidatePassword();
            }
        }
    }

    [ObservableProperty]
    private bool _isCreateFamilySubmitButtonEnabled = false;

    /// <summary>
    /// Recomputed by CreateFamily_ValidateEverything whenever the first-name or family-name
    /// validators run.
    /// </summary>
    [ObservableProperty]
    private bool _canSubmitCreateFamily = false;

    [ObservableProperty]
    private bool isFirstFetch = true;

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    private bool _isRefreshing;

    [ObservableProperty]
    private string _text = string.Empty;

    [ObservableProperty]
    private Microsoft.UI.Xaml.Media.SolidColorBrush _borderBrush;

    [ObservableProperty]
    private string _actionButtonText = "";

    /// <summary>
    /// Generated partial hook. Both dependent properties read HasChildMembers but have no setter of
    /// their own to raise notifications.
    /// </summary>
    partial void OnHasChildMembersChanged(bool value)
    {
        OnPropertyChanged(nameof(ShowNoChildrenEmptyState));
        OnPropertyChanged(nameof(ShowChildMemberCardsSection));
    }

    /// <summary>
    /// Changing the invite role can enable or disable submit, for example when FamilyAdmin is
    /// chosen, so the combined check is re-run.
    /// </summary>
    partial void OnSelectedRoleChanged(SelectableRole? value)
    {
        ValidateEverything();
    }

    partial void OnHasFamilyChanged(bool value)
    {
        OnPropertyChanged(nameof(ShowNoChildrenEmptyState));
        OnPropertyChanged(nameof(CanCreateFamilyFromEmptyState));
        OnPropertyChanged(nameof(NoFamilyDescriptionText));
        OnPropertyChanged(nameof(CanManageFamilySwitching));
    }

    /// <summary>
    /// Loads the current user's own invitations and drops expired ones. Example: three invitations
    /// returned, one expired, leaves two items, so the count and badge become 2. A RequestException
    /// whose message contains "HTTP 404" means none and is not logged; other failures are logged
    /// and also leave the list empty.
    /// </summary>
    [RelayCommand]
    private async Task LoadReceivedInvitations()
    {
        IsReceivedInvitationsLoading = true;
        try
        {
            var response = await _invitationService.GetMyInvitationsAsync();
            ReceivedInvitations.Clear();
            // Each Add fires OnReceivedInvitationsChanged, so the badge steps up one item at a
            // time during the fill.
            foreach (var invitation in response.Invitations.Where(inv => !inv.IsExpired).ToList())
                ReceivedInvitations.Add(invitation);
            HasReceivedInvitations = ReceivedInvitations.Any();
        }
        catch (RequestException ex) when (ex.Message.Contains("HTTP 404"))
        {
            ReceivedInvitations.Clear();
            HasReceivedInvitations = false;
        }
        catch (Exception ex)
        {
            _logger.LogException(new Exception("Error loading received invitations", ex));
            ReceivedInvitations.Clear();
            HasReceivedInvitations = false;
        }
        finally
        {
            IsReceivedInvitationsLoading = false;
        }
    }
    
    /// <summary>
    /// Runs for every add, remove and clear, including single removals by the accept and decline
    /// commands. It keeps the count, the flag and the badge service aligned with the list.
    /// </summary>
    private void OnReceivedInvitationsChanged(object? sender, NotifyCollectionChangedEventArgs e)
    {
        // Update the count and HasReceivedInvitations property when collection changes
        ReceivedInvitationsCount = ReceivedInvitations.Count;
        HasReceivedInvitations = ReceivedInvitations.Any();
        
        _invitationBadgeService.UpdateBadgeCount(ReceivedInvitationsCount);
    }

    /// <summary>
    /// Needs a selected family because the request is scoped to its id. LoadFamilyDataAsync calls
    /// it only for admins and parents. The 404 and failure paths mirror LoadReceivedInvitations and
    /// leave the list empty.
    /// </summary>
    private async Task LoadPendingInvitationsAsync()
    {
        if (SelectedFamily == null)
            return;

        IsInvitationsLoading = true;
        try
        {
            var response = await _familyServiceV2.GetPendingInvitationsAsync(SelectedFamily.Id.ToString());
            PendingInvitations.Clear();
            foreach (var invitation in response.Invitations)
                PendingInvitations.Add(invitation);
            HasPendingInvitations = PendingInvitations.Any();
        }
        catch (RequestException ex) when (ex.Message.Contains("HTTP 404"))
        {
            PendingInvitations.Clear();
            HasPendingInvitations = false;
        }
        catch (Exception ex)
        {
            _logger.LogException(new Exception("Error loading pending invitations", ex));
            PendingInvitations.Clear();
            HasPendingInvitations = false;
        }
        finally
        {
            IsInvitationsLoading = false;
        }
    }

    /// <summary>
    /// Resolves the zone shown for the family in one of three ways. No settings means UTC and not
    /// configured. An unconfigured family viewed by an editor gets the detected system zone.
    /// Otherwise the server's zone is used. CanEditFamilyTimeZone must already be set, which
    /// LoadFamilyDataAsync does just before calling this.
    /// </summary>
    private async Task LoadFamilyTimeZoneAsync(string familyId)
    {
        try
        {
            var familyTimeZone = await _settingsServiceV2.GetFamilyTimeZoneAsync(familyId);
            if (familyTimeZone is null)
            {
                IsFamilyTimeZoneConfigured = false;
                ApplyFamilyTimeZone("UTC");
                return;
            }

            IsFamilyTimeZoneConfigured = familyTimeZone.IsConfigured;
            if (!familyTimeZone.IsConfigured && CanEditFamilyTimeZone)
            {
                var detected = _timeZoneDetector.Detect();
                // When detection returns null or a blank canonical id, "UTC" is used. The detected
                // zone is only applied and cached locally with configured=false; nothing is sent
                // to the server here.
                var migratedTimeZoneId = string.IsNullOrWhiteSpace(detected?.CanonicalId)
                    ? "UTC"
                    : detected!.CanonicalId;
                ApplyFamilyTimeZone(migratedTimeZoneId);
                // The value written is FamilyTimeZoneId, which ApplyFamilyTimeZone has already
                // normalized, so the stored id matches what the page shows.
                await _localSettingsService.SaveSettingAsync(
                    ScheduledInterruptionCacheKeys.TimeZone(familyId),
                    FamilyTimeZoneId);
                await _localSettingsService.SaveSettingAsync(
                    ScheduledInterruptionCacheKeys.TimeZoneConfigured(familyId),
                    false);
                _scheduledInterruptionRuntimeCache?.UpdateTimeZone(
                    familyId,
                    FamilyTimeZoneId,
                    false);
            }
            else
            {
                // This branch covers configured families and unconfigured families viewed by
                // someone who cannot edit the zone, such as a child. Both use the server's id and
                // flag as they are.
                ApplyFamilyTimeZone(familyTimeZone.TimeZoneId);
                await _localSettingsService.SaveSettingAsync(
                    ScheduledInterruptionCacheKeys.TimeZone(familyId),
                    FamilyTimeZoneId);
                await _localSettingsService.SaveSettingAsync(
                    ScheduledInterruptionCacheKeys.TimeZoneConfigured(familyId),
                    familyTimeZone.IsConfigured);
                _scheduledInterruptionRuntimeCache?.UpdateTimeZone(
                    familyId,
                    FamilyTimeZoneId,
                    familyTimeZone.IsConfigured);
            }
        }
        catch (Exception ex)
        {
            // On failure the page shows UTC as not configured. Local settings and the runtime
            // cache keep whatever they held before.
            _logger.LogException(ex);
            IsFamilyTimeZoneConfigured = false;
            ApplyFamilyTimeZone("UTC");
        }
    }

    /// <summary>
    /// Requires edit rights and a family. The selected preset's id is sent, falling back to the
    /// current id. The zone applied afterwards is the one the server returns, and that value is
    /// then persisted to local settings and the runtime cache.
    /// </summary>
    [RelayCommand]
    private async Task SaveFamilyTimeZoneAsync()
    {
        if (!CanEditFamilyTimeZone || SelectedFamily is null)
            return;

        try
        {
            SetIsLoading(true);
            var selected = SelectedFamilyTimeZone?.Id ?? FamilyTimeZoneId;
            var updated = await _settingsServiceV2.UpdateFamilyTimeZoneAsync(new UpdateFamilyTimeZoneDTO
            {
                TimeZoneId = selected
            }, SelectedFamily.Id.ToString());
            ApplyFamilyTimeZone(updated.TimeZoneId);
            IsFamilyTimeZoneConfigured = updated.IsConfigured;
            await _localSettingsService.SaveSettingAsync(
                ScheduledInterruptionCacheKeys.TimeZone(SelectedFamily.Id.ToString()),
                FamilyTimeZoneId);
            await _localSettingsService.SaveSettingAsync(
                ScheduledInterruptionCacheKeys.TimeZoneConfigured(SelectedFamily.Id.ToString()),
                updated.IsConfigured);
            _scheduledInterruptionRuntimeCache?.UpdateTimeZone(
                SelectedFamily.Id.ToString(),
                FamilyTimeZoneId,
                updated.IsConfigured);
            UpdateText("Family timezone updated.");
        }
        catch (Exception ex)
        {
            // When the update is queued offline, the page keeps showing the previous zone until a
            // later load.
            if (!TryHandleQueuedOffline(ex, "Timezone update queued offline."))
                UpdateText("Failed to update timezone: " + ex.Message);
        }
        finally
        {
            SetIsLoading(false);
        }
    }

    /// <summary>
    /// EnsureTimeZonePreset runs first, so FindOption can return an entry even for a detected zone
    /// the catalog lacks. When detection fails, the display text is formatted from "UTC".
    /// </summary>
    private void InitializeCreateFamilyTimeZone()
    {
        var detected = _timeZoneDetector.Detect();
        var timeZoneId = string.IsNullOrWhiteSpace(detected?.CanonicalId) ? "UTC" : detected!.CanonicalId;
        EnsureTimeZonePreset(timeZoneId);
        CreateFamilyTimeZoneId = timeZoneId;
        SelectedCreateFamilyTimeZone = TimeZonePresetCatalog.FindOption(TimeZonePresets, timeZoneId);
        DetectedFamilyTimeZoneDisplay = detected?.DisplayName ?? TimeZonePresetCatalog.FormatDisplay(timeZoneId);
        IsCreateFamilyTimeZoneDetected = true;
    }

    /// <summary>
    /// Normalizes the id: null or whitespace becomes "UTC" and anything else is trimmed. It then
    /// updates the display texts and the preset selection. IsFamilyTimeZoneDetected is true only
    /// when the normalized id equals the detected canonical id, ignoring case, and false when
    /// detection gives nothing.
    /// </summary>
    private void ApplyFamilyTimeZone(string? timeZoneId)
    {
        var normalized = string.IsNullOrWhiteSpace(timeZoneId) ? "UTC" : timeZoneId.Trim();
        EnsureTimeZonePreset(normalized);
        FamilyTimeZoneId = normalized;
        FamilyTimeZoneDisplay = TimeZonePresetCatalog.FormatDisplay(normalized);
        FamilyTimeZoneCityLabel = TimeZonePresetCatalog.FormatCity(normalized);
        SelectedFamilyTimeZone = TimeZonePresetCatalog.FindOption(TimeZonePresets, normalized);
        var detected = _timeZoneDetector.Detect();
        IsFamilyTimeZoneDetected = !string.IsNullOrWhiteSpace(detected?.CanonicalId)
            && string.Equals(normalized, detected.CanonicalId, StringComparison.OrdinalIgnoreCase);
        RefreshFamilyTimeZoneClock();
    }

    /// <summary>
    /// Formats the current UTC instant in the family's zone. It is called on each timer tick and
    /// after every zone change.
    /// </summary>
    private void RefreshFamilyTimeZoneClock()
    {
        FamilyTimeZoneLocalTime = TimeZonePresetCatalog.FormatLocalTime(FamilyTimeZoneId, DateTime.UtcNow);
    }

    /// <summary>
    /// Refreshes the clock immediately, so the time is correct before the first one-minute tick. No
    /// timer is started on a thread without a dispatcher. The timer is created once and restarted
    /// on later visits. If creation fails, the field is cleared and only a trace warning is
    /// written.
    /// </summary>
    private void StartFamilyTimeZoneClock()
    {
        RefreshFamilyTimeZoneClock();
        try
        {
            if (DispatcherQueue.GetForCurrentThread() is null)
                return;

            if (_familyTimeZoneClock is null)
            {
                _familyTimeZoneClock = new DispatcherTimer
                {
                    Interval = TimeSpan.FromMinutes(1)
                };
                _familyTimeZoneClock.Tick += OnFamilyTimeZoneClockTick;
            }
            _familyTimeZoneClock.Start();
        }
        catch (Exception ex)
        {
            _familyTimeZoneClock = null;
            Trace.TraceWarning("Family timezone clock unavailable: " + ex.Message);
        }
    }

    /// <summary>
    /// Stops the timer but keeps it, so the next StartFamilyTimeZoneClock call can reuse it.
    /// </summary>
    private void StopFamilyTimeZoneClock()
    {
        _familyTimeZoneClock?.Stop();
    }

    private void OnFamilyTimeZoneClockTick(object? sender, object e)
    {
        RefreshFamilyTimeZoneClock();
    }

    /// <summary>
    /// Discards an unsaved choice by pointing the selection back at the zone that is currently
    /// applied.
    /// </summary>
    [RelayCommand]
    private void CancelFamilyTimeZoneEdit()
    {
        SelectedFamilyTimeZone = TimeZonePresetCatalog.FindOption(TimeZonePresets, FamilyTimeZoneId);
        IsFamilyTimeZoneFlyoutOpen = false;
    }

    /// <summary>
    /// Builds catalog options for the single id and keeps the one whose id matches ignoring case.
    /// If the catalog cannot produce such an option, nothing is added and later FindOption calls
    /// for that id return null.
    /// </summary>
    private void EnsureTimeZonePreset(string timeZoneId)
    {
        if (TimeZonePresetCatalog.FindOption(TimeZonePresets, timeZoneId) is not null)
            return;

        var customOption = TimeZonePresetCatalog.BuildOptions(new[] { timeZoneId })
            .FirstOrDefault(option => string.Equals(option.Id, timeZoneId, StringComparison.OrdinalIgnoreCase));
        if (customOption is not null)
            TimeZonePresets.Add(customOption);
    }

    /// <summary>
    /// Public entry point that seeds the create-family zone from system detection before the dialog
    /// opens.
    /// </summary>
    public void PrepareCreateFamilyDialog()
    {
        InitializeCreateFamilyTimeZone();
    }
    
    /// <summary>
    /// Applies one family DTO to the whole page. The steps run in order: membership and role,
    /// member lists, time zone, current-user sync, pending invitations, child cards, then adults. A
    /// null token, as AcceptInvitation passes, skips both staleness checks. A token that is no
    /// longer current stops the load at the start or after the child cards.
    /// </summary>
    private async Task LoadFamilyDataAsync(GetFamilyDTO familyDto, int? token = null)
    {
        if (familyDto == null)
            return;

        if (token is not null && !_retention.IsCurrent(token.Value))
            return;

        var familyData = familyDto.ToFamilyData();
        var loggedInUserId = _userInfoStorageService.GetUserId();

        // If the signed-in user is not among the members, CurrentUserRole keeps whatever
        // ToFamilyData produced. It is set before SelectedFamily, so the permission notifications
        // from that setter already see the role.
        var currentUserMembership = familyData.Members?.FirstOrDefault(m => m.UserId == loggedInUserId);
        if (currentUserMembership is not null)
            familyData.CurrentUserRole = currentUserMembership.Role;

        UserFamilies.Clear();
        UserFamilies.Add(familyData);

        SelectedFamily = familyData;
        HasFamily = true;
        FamilyNameTitle = FamilyDisplayNames.FormatFamilyTitle(familyData.FamilyName);

        FamilyMembers.Clear();
        if (familyData.Members != null)
        {
            // Sorts familyData.Members in place. The child and adult lists built later from the
            // same list therefore share this order.
            familyData.Members.Sort(new RoleComparer());

            foreach (var member in familyData.Members)
            {
                // For the signed-in user, a new FamilyMember carrying the " (me)" suffix goes into
                // FamilyMembers. The object in familyData.Members is left unchanged at this point.
                var memberToAdd = member.UserId == loggedInUserId
                    ? new FamilyMember
                    {
                        Id = member.Id,
                        Name = member.Name + " (me)", // Add (me) indicator
                        Role = member.Role,
                        UserId = member.UserId,
                        Email = member.Email, // Required - keeps existing email
                        IsMe = true,
                        ProfilePictureUrl = member.ProfilePictureUrl
                    }
                    : member;

                FamilyMembers.Add(memberToAdd);

                if (member.UserId == loggedInUserId)
                {
                    // A role outside these three cases leaves the flags and ActionButtonText as
                    // the previous load set them. The explicit notifications fire even when a
                    // value is unchanged.
                    switch (member.Role)
                    {
                        case FamilyRole.FamilyAdmin:
                            IsFamilyAdmin = true;
                            IsParent = false;
                            IsFamilyAdminOrParent = true;
                            ActionButtonText = "Invite Member";
                            break;
                        case FamilyRole.Parent:
                            IsFamilyAdmin = false;
                            IsParent = true;
                            IsFamilyAdminOrParent = true;
                            ActionButtonText = "Invite Member";
                            break;
                        case FamilyRole.Child:
                            IsParent = false;
                            IsFamilyAdmin = false;
                            IsFamilyAdminOrParent = false;
                            ActionButtonText = "Create Family";
                            break;
                    }
                    OnPropertyChanged(nameof(IsFamilyAdmin));
                    OnPropertyChanged(nameof(IsParent));
                    OnPropertyChanged(nameof(IsFamilyAdminOrParent));
                    OnPropertyChanged(nameof(ActionButtonText));
                }
            }
        }

        // Has to precede LoadFamilyTimeZoneAsync, which checks CanEditFamilyTimeZone to decide
        // whether to apply the detected zone. TryRequestTimeZonePicker then reads the same flag.
        CanEditFamilyTimeZone = IsFamilyAdminOrParent;
        await LoadFamilyTimeZoneAsync(familyData.Id.ToString());
        TryRequestTimeZonePicker();
        
        // The signed-in user is one of the members. A count of 1 is therefore a family of one, and
        // only counts above that mean other members are present.
        HasOtherFamilyMembers = FamilyMembers.Count > 1;
        OnPropertyChanged(nameof(CanInviteMembers));
        OnPropertyChanged(nameof(CanRemoveMembers));
        OnPropertyChanged(nameof(CanUpdateRoles));
        OnPropertyChanged(nameof(CanEditMemberProfiles));
        OnPropertyChanged(nameof(CanDeleteFamily));
        OnPropertyChanged(nameof(CanLeaveFamily));
        OnPropertyChanged(nameof(HasMemberManagementPermissions));
        OnPropertyChanged(nameof(HasFamilyActions));
        OnPropertyChanged(nameof(CanManageChildren));
        OnPropertyChanged(nameof(IsChildView));
        OnPropertyChanged(nameof(ShowChildMemberCardsSection));
        OnPropertyChanged(nameof(CanCreateFamilyFromEmptyState));
        OnPropertyChanged(nameof(NoFamilyDescriptionText));

        // Updates the shared current-user service from the same DTO and signals a role change. For
        // a child, the activation service's own information is then re-initialized.
        await _currentUserService.SyncFamilyMemberFromDtoAsync(familyDto);
        _currentUserService.NotifyRoleChanged();
        if (_currentUserService.IsChild())
            await _activationService.InitializeMyInformation();

        // Selection is suppressed so that auto-selecting the first member, which could be a child,
        // does not open that child's summary page.
        _suppressChildNavigation = true;
        EnsureItemSelected();
        _suppressChildNavigation = false;

        // Load pending invitations if user is parent or admin
        if (IsFamilyAdminOrParent)
        {
            await LoadPendingInvitationsAsync();
        }

        // Load child member cards with per-child usage + limits
        var children = familyData.Members?.Where(m => m.Role == FamilyRole.Child).ToList()
                       ?? new List<FamilyMember>();
        // _currentFamilyId is set to this family only here, when there are children. Card loading
        // needs it as the fallback family for limits and for indicator lookup. With no children
        // the cards are simply cleared.
        if (children.Count > 0)
        {
            _currentFamilyId = familyData.Id.ToString();
            await LoadChildMemberCardsAsync(children, token);
        }
        else
        {
            ChildMemberCards.Clear();
            HasChildMembers = false;
        }

        // Card loading may have awaited for a while, so the token is checked again before the
        // adult list is replaced.
        if (token is not null && !_retention.IsCurrent(token.Value))
            return;

        AdultMembers.Clear();
        var adults = familyData.Members?.Where(m => m.Role != FamilyRole.Child).ToList()
                     ?? new List<FamilyMember>();
        // The original member objects get IsMe and the " (me)" suffix here. The Contains check
        // keeps the suffix single when a name already has it.
        var currentUserId = _userInfoStorageService.GetUserId();
        foreach (var member in adults)
        {
            if (member.UserId == currentUserId)
            {
                member.IsMe = true;
                member.Name = member.Name.Contains("(me)") ? member.Name : member.Name + " (me)";
            }
            AdultMembers.Add(member);
        }
        HasAdultMembers = AdultMembers.Count > 0;
    }

    /// <summary>
    /// Builds every child card for today. A session sync runs first and its failure is only logged.
    /// Each child's usage and limits load concurrently. The card list is replaced only if the token
    /// is still current, and indicators are then applied to the new cards. Any outer failure is
    /// logged and the previous cards stay.
    /// </summary>
    private async Task LoadChildMemberCardsAsync(
        List<FamilyMember> children,
        int? token = null)
    {
        try
        {
            try
            {
                await _sessionSyncService.SyncSessions();
            }
            catch (Exception ex)
            {
                _logger.LogException(
                    new Exception("On-demand session sync failed; proceeding with card load", ex));
            }

            // Uses the device's local clock. The date string is yyyy-MM-dd and the weekday name,
            // such as "Monday", is matched against UsageLimitByDay.Day ignoring case.
            var now = DateTime.Now;
            var todayStr = now.ToString("yyyy-MM-dd");
            var today = now.DayOfWeek.ToString();

            var indicators = await TryGetFamilyIndicatorsAsync();

            // Each child's data is read from the family the indicators report as its active
            // family, otherwise from _currentFamilyId.
            var loadTasks = children.Select(child =>
                LoadChildMemberCardDataAsync(
                    child,
                    todayStr,
                    today,
                    ResolveLimitsFamilyId(child.UserId, indicators)));

            // The per-child loader catches its own errors, so one child's failure yields zero
            // usage instead of faulting WhenAll. Results come back in the same order as the
            // children list.
            var results = await Task.WhenAll(loadTasks);

            if (token is not null && !_retention.IsCurrent(token.Value))
                return;

            ChildMemberCards.Clear();
            foreach (var (child, screenUsage, screenLimit, gameUsage, gameLimit) in results)
            {
                ChildMemberCards.Add(FamilyMemberCard.Create(
                    child,
                    screenUsage,
                    screenLimit,
                    gameUsage,
                    gameLimit));
            }

            HasChildMembers = ChildMemberCards.Count > 0;
            ApplyFamilyIndicators(indicators);
        }
        catch (Exception ex)
        {
            _logger.LogException(new Exception("Failed to load child member cards", ex));
        }
    }

    /// <summary>
    /// Refreshes only the active-family badges on the existing cards. It skips users who cannot
    /// manage children, a missing family id and an empty child list.
    /// </summary>
    private async Task LoadActiveFamilyIndicatorsAsync(List<FamilyMember> children)
    {
        if (!CanManageChildren || string.IsNullOrWhiteSpace(_currentFamilyId) || children.Count == 0)
            return;

        var indicators = await TryGetFamilyIndicatorsAsync();
        ApplyFamilyIndicators(indicators);
    }

    /// <summary>
    /// Returns null when there is no coordinator, the user cannot manage children, no family id is
    /// set, the indicator block is unavailable, or the call throws. Otherwise it maps child user id
    /// to indicator, ignoring case and dropping blank ids. When ids repeat, for example "Ab" and
    /// "ab", the later entry wins.
    /// </summary>
    private async Task<IReadOnlyDictionary<string, OverviewFamilyIndicatorDTO>?> TryGetFamilyIndicatorsAsync()
    {
        if (_overviewSnapshotCoordinator is null || !CanManageChildren || string.IsNullOrWhiteSpace(_currentFamilyId))
            return null;

        try
        {
            var snapshotKey = OverviewSnapshotKey.Create(
                CachePartition.GetAccountKey(_userInfoStorageService),
                CachePartition.GetFamilyId(_userInfoStorageService),
                CachePartition.GetRole(_userInfoStorageService));
            var overview = await _overviewSnapshotCoordinator.GetOverviewAsync(snapshotKey);
            var indicators = overview.Parent?.FamilyIndicators;
            if (indicators is null || !indicators.IsAvailable)
                return null;

            return (indicators.Data ?? new List<OverviewFamilyIndicatorDTO>())
                .Where(item => !string.IsNullOrWhiteSpace(item.ChildUserId))
                .GroupBy(item => item.ChildUserId!, StringComparer.OrdinalIgnoreCase)
                .ToDictionary(
                    group => group.Key,
                    group => group.Last(),
                    StringComparer.OrdinalIgnoreCase);
        }
        catch (Exception ex)
        {
            _logger.LogException(new Exception("Failed to load active-family indicators", ex));
            return null;
        }
    }

    /// <summary>
    /// Null indicators leave every card's badge as it was. A non-null map clears the badge on any
    /// card it has no entry for. A card is flagged as active elsewhere exactly when its indicator
    /// says it is not active in the current family.
    /// </summary>
    private void ApplyFamilyIndicators(IReadOnlyDictionary<string, OverviewFamilyIndicatorDTO>? indicators)
    {
        if (indicators is null)
            return;

        foreach (var card in ChildMemberCards)
        {
            if (indicators.TryGetValue(card.UserId, out var indicator))
            {
                card.IsActiveInOtherFamily = !indicator.IsActiveInCurrentFamily;
                card.ActiveFamilyName = card.IsActiveInOtherFamily ? indicator.ActiveFamilyName : string.Empty;
            }
            else
            {
                card.IsActiveInOtherFamily = false;
                card.ActiveFamilyName = string.Empty;
            }
        }
    }

    /// <summary>
    /// When a child is active in another family and the indicator names that family, that family's
    /// id is used. Otherwise the page's current family is used, which may be null or empty.
    /// </summary>
    private string? ResolveLimitsFamilyId(
        string childUserId,
        IReadOnlyDictionary<string, OverviewFamilyIndicatorDTO>? indicators)
    {
        if (indicators is not null
            && indicators.TryGetValue(childUserId, out var indicator)
            && !string.IsNullOrWhiteSpace(indicator.ActiveFamilyId))
        {
            return indicator.ActiveFamilyId;
        }

        return _currentFamilyId;
    }

    /// <summary>
    /// Usage values are minutes of today's totals. A limit stays null when no limits are
    /// configured. It is 0 when limits exist but none is set for today's weekday. Approved
    /// extensions are added on top: a 120-minute limit plus a 30-minute extension gives 150, while
    /// a null limit plus 30 stays null.
    /// </summary>
    private async Task<(
        FamilyMember child,
        double screenUsage,
        double? screenLimit,
        double gameUsage,
        double? gameLimit)>
        LoadChildMemberCardDataAsync(
        FamilyMember child,
        string todayStr,
        string today,
        string? limitsFamilyId)
    {
        double screenUsage = 0;
        double gameUsage = 0;
        double? screenLimit = null;
        double? gameLimit = null;

        try
        {
            var dailyStats = await _usageServiceV2.GetDailyStatisticsAsync(
                child.UserId, todayStr, limitsFamilyId);
            if (dailyStats is not null)
            {
                screenUsage = dailyStats.TotalScreenTime.TotalMinutes;
                gameUsage = dailyStats.TotalGameTime.TotalMinutes;
            }

            var userLimits = await _settingsServiceV2.GetUsageLimitsAsync(
                child.UserId, limitsFamilyId);
            if (userLimits?.UsageLimitByDay is not null)
            {
                // Once limits data exists, the default becomes 0 rather than null, so a weekday
                // with no entry reads as a limit of zero instead of no limit.
                screenLimit = 0;
                gameLimit = 0;

                var todayEntry = userLimits.UsageLimitByDay.FirstOrDefault(d =>
                    d.Day.Equals(today, StringComparison.OrdinalIgnoreCase));

                if (todayEntry is not null)
                {
                    screenLimit = todayEntry.ScreenTime?.TimeLimitMinutes ?? 0;
                    gameLimit = todayEntry.Game?.TimeLimitMinutes ?? 0;
                }
            }

            if (dailyStats is not null)
            {
                screenLimit = screenLimit + dailyStats.ApprovedExtensionScreenTimeMinutes;
                gameLimit = gameLimit + dailyStats.ApprovedExtensionGameTimeMinutes;
            }
        }
        catch (Exception ex)
        {
            // After a failure, whatever was filled before the exception is kept. For example,
            // usage may have loaded while the limits call failed, leaving limits null.
            _logger.LogException(new Exception($"Failed to load usage/limits for child {child.UserId}", ex));
        }

        return (child, screenUsage, screenLimit, gameUsage, gameLimit);
    }

    [RelayCommand]
    private void ViewChildProfile(FamilyMemberCard? card)
    {
        if (card is not null)
            _navigationService.NavigateTo(typeof(ChildSummaryViewModel).FullName!, card);
    }

    [RelayCommand]
    private void EditChildSchedule(FamilyMemberCard? card)
    {
        if (card is not null)
            _navigationService.NavigateTo(typeof(ChildScheduleViewModel).FullName!, card);
    }

    [RelayCommand]
    private void OpenFamilySwitching()
    {
        // Children go to their own family list, while parents and admins go to the child-switching
        // page.
        var destination = IsChildView
            ? typeof(MyFamiliesViewModel).FullName!
            : typeof(ChildSwitchViewModel).FullName!;

        _navigationService.NavigateTo(destination);
    }

    /// <summary>
    /// Polls GetFamilyAsync up to 10 times until it returns a family. A null result and an
    /// exception both cost an attempt. Delays double from 200 ms up to a 2000 ms cap, giving
    /// 200+400+800+1600+2000×6 = 15000 ms of waiting at most. Cancellation is logged and rethrown,
    /// and on timeout the method returns null.
    /// </summary>
    private async Task<GetFamilyDTO?> WaitForBackendProcessingAsync(CancellationToken cancellationToken = default)
    {
        const int maxAttempts = 10;
        int attempt = 0;
        int delayMs = 200;

        while (attempt < maxAttempts)
        {
            try
            {
                cancellationToken.ThrowIfCancellationRequested();

                var familyDto = await _familyServiceV2.GetFamilyAsync();
                if (familyDto != null)
                {
                    return familyDto;
                }

                await Task.Delay(delayMs, cancellationToken);
                delayMs = Math.Min(delayMs * 2, 2000);
                attempt++;
            }
            catch (OperationCanceledException)
            {
                _logger.LogException(new Exception("Backend processing wait was cancelled"));
                throw;
            }
            catch (Exception ex)
            {
                _logger.LogException(new Exception($"Error during backend processing wait (attempt {attempt + 1})", ex));
                await Task.Delay(delayMs, cancellationToken);
                delayMs = Math.Min(delayMs * 2, 2000);
                attempt++;
            }
        }

        _logger.LogException(new Exception($"Backend processing timeout after {maxAttempts} attempts"));
        return null;
    }

    /// <summary>
    /// Accepts the invitation, removes it locally, then polls until the family becomes readable. A
    /// family is loaded without a token and the page is navigated to again with clearNavigation. If
    /// polling times out, only a message is shown. Failure messages are matched on lowercase
    /// substrings: "expired", "already" or "processed" also drop the invitation from the list.
    /// </summary>
    [RelayCommand]
    private async Task AcceptInvitation(InvitationDetailDTO invitation)
    {
        if (invitation == null) return;

        try
        {
            SetIsLoading(true);
            UpdateText("Accepting invitation...");

            await _invitationService.AcceptInvitationAsync(invitation.InvitationId);
            
            // Remove the invitation from the collection
            ReceivedInvitations.Remove(invitation);
            
            UpdateText($"Successfully joined {invitation.FamilyName}!");
            
            _appNotificationService.Show(ResourceExtensions.GenerateToastPayload(
                $"Successfully joined {invitation.FamilyName}!", AppContext.BaseDirectory
            ));

            UpdateText("Loading family data...");

            var familyDto = await WaitForBackendProcessingAsync();

            if (familyDto != null)
            {
                // Called without a token, so no staleness check can stop this load partway
                // through.
                await LoadFamilyDataAsync(familyDto);
                _navigationService.NavigateTo(typeof(FamilyManagementViewModel).FullName!, clearNavigation: true);
            }
            else
            {
                // Timeout occurred - offer manual refresh
                UpdateText("Timeout waiting for family data. Please refresh the page.");
                await Task.Delay(2000);
            }

            // Keeps the last status text visible for 1.5 s in both branches before clearing it.
            // The timeout branch has already waited an extra 2 s.
            await Task.Delay(1500);
            UpdateText(string.Empty);

            CheckActionButtonVisibility();
        }
        catch (Exception ex)
        {
            if (TryHandleQueuedOffline(ex, "Invitation acceptance queued offline. It will sync when you're back online."))
                return;
            _logger.LogException(new Exception($"Error accepting invitation {invitation.InvitationId}", ex));
            
            var errorMessage = ex.Message.ToLower();
            if (errorMessage.Contains("expired"))
            {
                ReceivedInvitations.Remove(invitation);
                UpdateText($"This invitation has expired and can no longer be accepted");
            }
            else if (errorMessage.Contains("already") || errorMessage.Contains("processed"))
            {
                ReceivedInvitations.Remove(invitation);
                UpdateText($"This invitation has already been processed");
            }
            else
            {
                UpdateText($"Failed to accept invitation: {ex.Message}");
            }
            
            await Task.Delay(2000);
            UpdateText(string.Empty);
        }
        finally
        {
            SetIsLoading(false);
        }
    }

    /// <summary>
    /// Mirrors AcceptInvitation without any reload. Only "already" or "processed" in the error
    /// message removes the invitation locally; other errors keep it so it can be tried again.
    /// </summary>
    [RelayCommand]
    private async Task DeclineInvitation(InvitationDetailDTO invitation)
    {
        if (invitation == null) return;

        try
        {
            SetIsLoading(true);
            UpdateText("Declining invitation...");

            await _invitationService.DeclineInvitationAsync(invitation.InvitationId);
            
            // Remove the invitation from the collection
            ReceivedInvitations.Remove(invitation);
            
            UpdateText($"Invitation from {invitation.FamilyName} declined");
            
            _appNotificationService.Show(ResourceExtensions.GenerateToastPayload(
                $"Invitation from {invitation.FamilyName} declined", AppContext.BaseDirectory
            ));

            await Task.Delay(1500);
            UpdateText(string.Empty);
        }
        catch (Exception ex)
        {
            if (TryHandleQueuedOffline(ex, "Invitation decline queued offline. It will sync when you're back online."))
                return;
            _logger.LogException(new Exception($"Error declining invitation {invitation.InvitationId}", ex));
            
            var errorMessage = ex.Message.ToLower();
            if (errorMessage.Contains("already") || errorMessage.Contains("processed"))
            {
                ReceivedInvitations.Remove(invitation);
                UpdateText($"This invitation has already been processed");
            }
            else
            {
                UpdateText($"Failed to decline invitation: {ex.Message}");
            }
            
            await Task.Delay(2000);
            UpdateText(string.Empty);
        }
        finally
        {
            SetIsLoading(false);
        }
    }

    /// <summary>
    /// The explicit notification fires even when the same text is set twice in a row, which the
    /// generated setter alone would not do.
    /// </summary>
    private void UpdateText(string text)
    {
        Text = text;
        OnPropertyChanged(nameof(Text));
    }

    /// <summary>
    /// Runs in phases. It loads invitations and membership status, decides between a warm render
    /// and a reset, and may stop early when there is definitely no family. It then applies a first
    /// GetFamilyAsync result as "CacheOrBackground" and finally does a timed live GetFamilyAsync,
    /// which can replace, keep or clear what is shown.
    /// </summary>
    public async void OnNavigatedTo(object parameter)
    {
        BorderBrush = new SolidColorBrush(Microsoft.UI.Colors.DimGray);

        // Passed by ref to LogFamilyTimeToFirstContent, so only the first phase that produces
        // content records the time.
        var logTimeToFirstContent = true;
        DateTime navigationStartedUtc = DateTime.UtcNow;

        // Set before any await, so family-switch messages and active-family changes that arrive
        // during this load are already handled.
        Volatile.Write(ref _isPageSelected, 1);
        _currentFamilyId = _currentUserService.GetFamilyId();

        if (parameter is string openHint &&
            string.Equals(openHint, OpenTimeZonePickerParameter, StringComparison.OrdinalIgnoreCase))
        {
            _openTimeZonePickerRequested = true;
        }

        // Received invitations are reloaded on every visit, whether or not the family content
        // renders warm.
        await LoadReceivedInvitations();

        var membershipStatus = await _currentUserService.ResolveFamilyMembershipAsync();
        if (membershipStatus == FamilyMembershipStatus.CacheDegraded)
        {
            UpdateText("Showing last known family status while the network is unavailable.");
        }

        // The label contains the account key and family id, so a change of either gives a new
        // label for CanRenderWarm and MarkRendered.
        var cacheLabel = $"FamilyManagement:{CachePartition.GetAccountKey(_userInfoStorageService)}:{CachePartition.GetFamilyId(_userInfoStorageService)}";
        // ConsumeContextRefreshPending is evaluated first and clears a pending flag set by
        // OnActiveFamilyChanged. When that flag was set, the && short-circuits and CanRenderWarm
        // is not consulted.
        var isFresh = !_retention.ConsumeContextRefreshPending() && _retention.CanRenderWarm(hasContent: true, cacheLabel);

        // A cold visit resets retention and shows the spinner. A warm visit that already has
        // rendered content hides the spinner straight away while the fetches run behind it.
        if (!isFresh)
        {
            _retention.Reset();
            SetIsLoading(true);
        }
        else if (_retention.HasRenderedContent)
        {
            SetIsLoading(false);
        }

        StartFamilyTimeZoneClock();

        FamilyManagementChecker? checker = null;

        // The no-family shortcut exists only on cold visits. It uses a second
        // ResolveFamilyMembershipAsync task and, when there is definitely no family, shows the
        // empty state without calling GetFamilyAsync at all.
        if (!isFresh)
        {
            checker = new FamilyManagementChecker(_currentUserService.ResolveFamilyMembershipAsync());
            if (checker.IsDefinitelyNoFamily())
            {
                HasFamily = false;
                IsFamilyAdmin = false;
                FamilyMembers.Clear();
                ChildMemberCards.Clear();
                AdultMembers.Clear();
                PendingInvitations.Clear();
                SelectedFamily = null;
                ActionButtonText = "Create Family";
                IsLoading = false;
                // This return is outside the try below, which is why IsLoading is cleared here
                // directly rather than by the finally block.
                LogFamilyTimeToFirstContent(navigationStartedUtc, ref logTimeToFirstContent, "NoFamilyCheck");
                _retention.MarkLiveCompleted(DateTimeOffset.UtcNow);
                return;
            }
        }

        var family = await _familyServiceV2.GetFamilyAsync();
        if (family is not null)
        {
            // The first phase gets its own token. The live phase's BeginLoad later supersedes it.
            var token = _retention.BeginLoad();
            await LoadFamilyDataAsync(family, token);

            // Created here when the visit was warm. If the checker still trusts "no family" after
            // this load, the content just applied is cleared again, but only while the token is
            // current.
            checker ??= new FamilyManagementChecker(_currentUserService.ResolveFamilyMembershipAsync());

            if (_retention.IsCurrent(token))
            {
                if (checker.CanTrustNoFamilyAfterLife(_currentUserService))
                {
                    HasFamily = false;
                    IsFamilyAdmin = false;
                    FamilyMembers.Clear();
                    ChildMemberCards.Clear();
                    AdultMembers.Clear();
                    PendingInvitations.Clear();
                    SelectedFamily = null;
                    UserFamilies.Clear();
                    FamilyNameTitle = string.Empty;
                    ActionButtonText = "Create Family";
                }
            }

            if (membershipStatus == FamilyMembershipStatus.CacheDegraded)
            {
                UpdateText("Showing last known family status while the network is unavailable.");
            }

            LogFamilyTimeToFirstContent(navigationStartedUtc, ref logTimeToFirstContent, "CacheOrBackground");
            _retention.MarkRendered(cacheLabel);
        }

        // The live fetch is timed so that failure events can report how long the request took.
        var startTimeUtc = DateTime.UtcNow;
        try
        {
            var liveFamily = await _familyServiceV2.GetFamilyAsync();
            var latencyMs = (DateTime.UtcNow - startTimeUtc).TotalMilliseconds;

            checker ??= new FamilyManagementChecker(Task.FromResult(FamilyMembershipStatus.Unknown));

            // This token supersedes the first phase's. Only this phase's result, or an emptying
            // decision made under it, applies from here on.
            var token = _retention.BeginLoad();

            if (liveFamily is null)
            {
                if (checker.IsDefinitelyNoFamily())
                {
                    if (_retention.IsCurrent(token))
                    {
                        HasFamily = false;
                        IsFamilyAdmin = false;
                        FamilyMembers.Clear();
                        ChildMemberCards.Clear();
                        AdultMembers.Clear();
                        PendingInvitations.Clear();
                        SelectedFamily = null;
                        ActionButtonText = "Create Family";
                    }

                    LogFamilyTimeToFirstContent(navigationStartedUtc, ref logTimeToFirstContent, "LiveFetch");
                    _retention.MarkLiveCompleted(DateTimeOffset.UtcNow);
                    return;
                }

                // A null live result with no certain no-family status counts as a failure. Content
                // already rendered, from cache or the first phase, is kept. Only when nothing was
                // rendered is the page emptied and told it cannot connect.
                var shouldRetain = _retention.HasRenderedContent;
                _logger.LogEvent("FamilyLoadFailure", new Dictionary<string, string>
                {
                    ["HttpHandlerLatencyMs"] = latencyMs.ToString(CultureInfo.InvariantCulture),
                    ["HttpErrorStatusCode"] = "NoResponse"
                });

                if (!shouldRetain)
                {
                    if (_retention.IsCurrent(token))
                    {
                        HasFamily = false;
                        IsFamilyAdmin = false;
                        FamilyMembers.Clear();
                        ChildMemberCards.Clear();
                        AdultMembers.Clear();
                        PendingInvitations.Clear();
                        SelectedFamily = null;
                        ActionButtonText = "Create Family";
                        UpdateText("Unable to connect to server");
                    }
                }
            }
            else
            {
                await LoadFamilyDataAsync(liveFamily, token);
                UpdateText(string.Empty);
                LogFamilyTimeToFirstContent(navigationStartedUtc, ref logTimeToFirstContent, "LiveFetch");
                _retention.MarkLiveCompleted(DateTimeOffset.UtcNow);
            }
        }
        catch (Exception ex)
        {
            var latencyMs = (DateTime.UtcNow - startTimeUtc).TotalMilliseconds;

            checker ??= new FamilyManagementChecker(Task.FromResult(FamilyMembershipStatus.Unknown));

            // A 404 from the live fetch is emptied straight away when the checker is certain there
            // is no family. Otherwise the same keep-rendered-content rule as for a null result
            // applies, and the status code goes into the failure event.
            if (ex is RequestException req && req.HttpStatusCode == HttpStatusCode.NotFound)
            {
                if (checker.IsDefinitelyNoFamily())
                {
                    HasFamily = false;
                    IsFamilyAdmin = false;
                    FamilyMembers.Clear();
                    ChildMemberCards.Clear();
                    AdultMembers.Clear();
                    PendingInvitations.Clear();
                    SelectedFamily = null;
                    ActionButtonText = "Create Family";
                    LogFamilyTimeToFirstContent(navigationStartedUtc, ref logTimeToFirstContent, "ExceptionHandler");
                    _retention.MarkLiveCompleted(DateTimeOffset.UtcNow);
                    return;
                }

                var keepCached = _retention.HasRenderedContent;

                _logger.LogEvent("FamilyLoadFailure", new Dictionary<string, string>
                {
                    ["HttpHandlerLatencyMs"] = latencyMs.ToString(CultureInfo.InvariantCulture),
                    ["HttpErrorStatusCode"] = ((int)req.HttpStatusCode!).ToString(CultureInfo.InvariantCulture)
                });

                if (!keepCached)
                {
                    HasFamily = false;
                    IsFamilyAdmin = false;
                    FamilyMembers.Clear();
                    ChildMemberCards.Clear();
                    AdultMembers.Clear();
                    PendingInvitations.Clear();
                    SelectedFamily = null;
                    UserFamilies.Clear();
                    ActionButtonText = "Create Family";
                }

                // Clearing the id when nothing was kept means TryGetFamilyIndicatorsAsync and
                // LoadActiveFamilyIndicatorsAsync return early until a later load sets it again.
                if (!keepCached)
                    _currentFamilyId = string.Empty;

                _retention.MarkLiveCompleted(DateTimeOffset.UtcNow);
            }
            else
            {
                // Any other exception is logged as a network or timeout failure. Because "Unable
                // to load family data." is set last, it is the text left showing whether or not
                // cached content was kept.
                var keepCached = _retention.HasRenderedContent;

                _logger.LogEvent("FamilyLoadFailure", new Dictionary<string, string>
                {
                    ["HttpHandlerLatencyMs"] = latencyMs.ToString(CultureInfo.InvariantCulture),
                    ["HttpErrorStatusCode"] = "ClientSideNetworkOrTimeout"
                });

                if (!keepCached)
                {
                    UpdateText("Cannot connect to server.");
                    HasFamily = false;
                    IsFamilyAdmin = false;
                    FamilyMembers.Clear();
                    ChildMemberCards.Clear();
                    AdultMembers.Clear();
                    PendingInvitations.Clear();
                    SelectedFamily = null;
                    ActionButtonText = "Create Family";
                    UserFamilies.Clear();
                }

                UpdateText("Unable to load family data.");
            }
        }
        finally
        {
            // Runs for every exit from the try, including its early returns, so the spinner always
            // stops once the live phase ends.
            IsLoading = false;
        }
    }

    /// <summary>
    /// Logs once per navigation. The first call flips the caller's flag through the ref parameter
    /// and later calls return at once. Elapsed time is clamped at 0, so a clock moved backwards
    /// cannot produce a negative metric.
    /// </summary>
    private void LogFamilyTimeToFirstContent(
        DateTime loadStartedUtc,
        ref bool logged,
        string source)
    {
        if (logged)
            return;

        logged = true;
        var elapsedMs = (int)Math.Max(0, (DateTime.UtcNow - loadStartedUtc).TotalMilliseconds);
        _logger.LogEvent("TimeToFirstContent", new Dictionary<string, string>
        {
            ["Role"] = _currentUserService.GetFamilyRole().GetDescription(),
            ["Source"] = source,
            ["ElapsedMs"] = elapsedMs.ToString(CultureInfo.InvariantCulture),
            ["Page"] = "FamilyManagement"
        });
        _logger.LogMetric("Overview.TimeToFirstContentMs.Family", elapsedMs);
    }

    /// <summary>
    /// True for 408, 429, 500, 502, 503 and 504, and false for every other code and for null.
    /// </summary>
    private static bool IsTransientStatus(HttpStatusCode? statusCode)
    {
        return statusCode is HttpStatusCode.RequestTimeout
            or HttpStatusCode.TooManyRequests
            or HttpStatusCode.InternalServerError
            or HttpStatusCode.BadGateway
            or HttpStatusCode.ServiceUnavailable
            or HttpStatusCode.GatewayTimeout;
    }

    /// <summary>
    /// The explicit notification fires even when IsLoading is already at the requested value.
    /// </summary>
    private void SetIsLoading(bool isloading)
    {
        IsLoading = isloading;
        OnPropertyChanged(nameof(IsLoading));
    }

    /// <summary>
    /// With no family the button is shown, and its text is "Create Family" on those paths. With a
    /// family it is visible only to the admin.
    /// </summary>
    private void CheckActionButtonVisibility()
    {
        if (!HasFamily)
        {
            IsActionButtonVisible = true;
            return;
        }
        IsActionButtonVisible = IsFamilyAdmin;
    }

    /// <summary>
    /// Calling BeginLoad here makes any load still running stale, so it stops applying results at
    /// its next IsCurrent check after the user has left the page.
    /// </summary>
    public void OnNavigatedFrom()
    {
        Volatile.Write(ref _isPageSelected, 0);
        StopFamilyTimeZoneClock();
        IsFamilyTimeZoneFlyoutOpen = false;
        _retention.BeginLoad();
    }

    // Expose helper to ensure a selection exists (useful when navigating to this page)
    public void EnsureItemSelected()
    {
        if (FamilyMembers.Count > 0 && Selected is null)
            Selected = FamilyMembers.First();
    }
    
    /// <summary>
    /// Only the first validation error is shown, and an empty string is used when the result is
    /// valid or has no errors.
    /// </summary>
    private void ValidateEmail()
    {
        var emailResult = _emailValidator.Validate(Email);
        var emailErrorMessage = emailResult.IsValid ? string.Empty : emailResult.Errors.FirstOrDefault()?.ErrorMessage;

        EmailError = emailErrorMessage ?? string.Empty;
        IsValidEmail = emailResult.IsValid;

        ValidateEverything();
    }

    private void ValidateName()
    {
        var nameResult = _nameValidator.Validate(Name);
        var nameErrorMessage = nameResult.IsValid ? string.Empty : nameResult.Errors.FirstOrDefault()?.ErrorMessage;

        NameError = nameErrorMessage ?? string.Empty;
        IsValidName = nameResult.IsValid;

        ValidateEverything();
    }

    /// <summary>
    /// The explicit FamilyAdmin check comes first so that its specific message wins over the
    /// generic one. The trimmed name, or null when blank, and the role's enum name are sent. On
    /// success the pending invitations reload and the form is cleared. A request queued offline
    /// also clears the form.
    /// </summary>
    [RelayCommand]
    private async Task AddFamilyMember()
    {
        if (SelectedRole?.Role == FamilyRole.FamilyAdmin)
        {
            SubmitError = FamilyAdminInviteNotAllowedMessage;
            return;
        }

        if (CanAddFamilyMember())
        {
            if (SelectedFamily == null)
            {
                SubmitError = "No family selected";
                return;
            }

            var selectedRole = SelectedRole;
            if (selectedRole is null)
            {
                SubmitError = "Please fill in all fields correctly.";
                return;
            }

            try
            {
                SetIsLoading(true);
                UpdateText("Sending invitation...");

                SubmitError = string.Empty;
                IsEntitlementError = false;

                var invitationDto = new InviteFamilyDTO
                {
                    FamilyId = SelectedFamily.Id.ToString(),
                    Email = Email,
                    Name = string.IsNullOrWhiteSpace(Name) ? null : Name.Trim(),
                    Role = selectedRole.Role.ToString(),
                };

                await _familyServiceV2.InviteFamilyAsync(invitationDto);

                UpdateText($"Invitation sent to {Email}");

                await LoadPendingInvitationsAsync();

                ClearEverything();
            }
            catch (Exception ex)
            {
                if (TryHandleQueuedOffline(ex, $"Invitation queued offline for {Email}. It will sync when you're back online."))
                {
                    ClearEverything();
                    return;
                }
                // Entitlement errors are told apart by error code. With "entitlement_conflict" and
                // a limit of 5, the message reads "maximum of 5 family members". An unrecognised
                // code falls back to the raw message and resets IsEntitlementError to false.
                if (ex is RequestException requestException && requestException.IsEntitlementError)
                {
                    IsEntitlementError = true;

                    if (string.Equals(requestException.ErrorCode, "entitlement_conflict", StringComparison.OrdinalIgnoreCase))
                    {
                        SubmitError = requestException.Limit.HasValue
                            ? $"Your plan allows a maximum of {requestException.Limit.Value} family members. Upgrade your plan to invite more."
                            : "Your plan does not allow adding more family members right now. Upgrade your plan to invite more.";
                    }
                    else if (string.Equals(requestException.ErrorCode, "entitlement_missing", StringComparison.OrdinalIgnoreCase))
                    {
                        SubmitError = "This feature is not available on your current plan.";
                    }
                    else
                    {
                        SubmitError = ex.Message;
                        IsEntitlementError = false;
                    }
                }
                else
                {
                    SubmitError = ex.Message;
                }

                UpdateText($"Error sending invitation: {SubmitError}");
            }
            finally
            {
                SetIsLoading(false);
                CheckActionButtonVisibility();
            }
        }
        else
        {
            SubmitError = "Please fill in all fields correctly.";
        }
    }

    /// <summary>
    /// Relies on IsSubmitButtonEnabled already reflecting valid email and name, and repeats the
    /// role checks against the current SelectedRole.
    /// </summary>
    private bool CanAddFamilyMember()
    {
        return IsSubmitButtonEnabled &&
               SelectedRole != null &&
               SelectedRole.Role != FamilyRole.FamilyAdmin;
    }

    /// <summary>
    /// Each assignment goes through a property setter, so the validators re-run on the empty values
    /// and update the error texts and submit state.
    /// </summary>
    [RelayCommand]
    private void ClearEverything()
    {
        Name = "";
        Email = "";
        Password = "";
    }

    /// <summary>
    /// Covers the invite form only: valid email, valid name, and a role that is not FamilyAdmin.
    /// The password field is not part of this check.
    /// </summary>
    private void ValidateEverything()
    {
        IsSubmitButtonEnabled = IsValidEmail &&
                                IsValidName &&
                                SelectedRole != null &&
                                SelectedRole.Role != FamilyRole.FamilyAdmin;
    }

    /// <summary>
    /// First name and family name feed the create-family submit state, not the invite form.
    /// </summary>
    private void ValidateFirstName()
    {
        var firstNameResult = _nameValidator.Validate(FirstName);
        var firstNameErrorMessage = firstNameResult.IsValid ? string.Empty : firstNameResult.Errors.FirstOrDefault()?.ErrorMessage;

        FirstNameError = firstNameErrorMessage ?? string.Empty;
        IsValidFirstName = firstNameResult.IsValid;

        CreateFamily_ValidateEverything();
    }

    private void ValidateFamilyName()
    {
        var familyNameResult = _nameValidator.Validate(FamilyName);
        var familyNameErrorMessage = familyNameResult.IsValid ? string.Empty : familyNameResult.Errors.FirstOrDefault()?.ErrorMessage;

        FamilyNameError = familyNameErrorMessage ?? string.Empty;
        IsValidFamilyName = familyNameResult.IsValid;

        CreateFamily_ValidateEverything();
    }

    /// <summary>
    /// Updates PasswordError and IsValidPassword from the password validator's first error.
    /// </summary>
    private void ValidatePassword()
    {
        var passwordResult = _passwordValidator.Validate(Password);
        var passwordErrorMessage = passwordResult.IsValid ? string.Empty : passwordResult.Errors.FirstOrDefault()?.ErrorMessage;

        PasswordError = passwordErrorMessage ?? string.Empty;
        IsValidPassword = passwordResult.IsValid;

        ValidateEverything();
    }

    /// <summary>
    /// Does nothing unless both create-family fields are valid. After creation the family is
    /// fetched again and the user is assumed to be its FamilyAdmin. When that fetch returns null,
    /// no local state changes. Failures show the message that CreateFamilyAsync also stored in
    /// SubmitError.
    /// </summary>
    [RelayCommand]
    private async Task CreateFamily()
    {
        if (CanCreateFamily())
        {
            try
            {
                SetIsLoading(true);
                UpdateText("Creating your new family...");

                await CreateFamilyAsync();

                var familyDto = await _familyServiceV2.GetFamilyAsync();
                if (familyDto != null)
                {
                    var familyData = familyDto.ToFamilyData();
                    // Set before SelectedFamily is assigned, so the permission notifications
                    // raised by the setter already see FamilyAdmin.
                    familyData.CurrentUserRole = FamilyRole.FamilyAdmin;
                    UserFamilies.Clear();
                    UserFamilies.Add(familyData);
                    
                    SelectedFamily = familyData;
                    HasFamily = true;
                    FamilyNameTitle = FamilyDisplayNames.FormatFamilyTitle(familyData.FamilyName);

                    IsFamilyAdmin = true;
                    IsFamilyAdminOrParent = true;
                    ActionButtonText = "Invite Member";

                    FamilyMembers.Clear();
                    var loggedInUserId = _userInfoStorageService.GetUserId();
                    // Assumes the fresh DTO has a member list. The suffix is appended to the DTO's
                    // own member object, not to a copy as LoadFamilyDataAsync does.
                    foreach (var member in familyData.Members!)
                    {
                        if (member.UserId == loggedInUserId)
                        {
                            member.IsMe = true;
                            member.Name = member.Name + " (me)";
                        }
                        FamilyMembers.Add(member);
                    }
                    HasOtherFamilyMembers = FamilyMembers.Count > 1;

                    AdultMembers.Clear();
                    foreach (var adult in FamilyMembers.Where(m => m.Role != FamilyRole.Child))
                        AdultMembers.Add(adult);
                    HasAdultMembers = AdultMembers.Count > 0;

                    // Runs before the selection and form are cleared, so the shared user state
                    // reflects the new family before the success message appears.
                    await RefreshSessionAfterFamilyCreationAsync();

                    _suppressChildNavigation = true;
                    EnsureItemSelected();
                    _suppressChildNavigation = false;
                    ClearEverything();

                    UpdateText("Family created successfully!");

                    OnPropertyChanged(nameof(CanInviteMembers));
                    OnPropertyChanged(nameof(CanRemoveMembers));
                    OnPropertyChanged(nameof(CanUpdateRoles));
                    OnPropertyChanged(nameof(CanEditMemberProfiles));
                    OnPropertyChanged(nameof(CanDeleteFamily));
                    OnPropertyChanged(nameof(CanLeaveFamily));
                    OnPropertyChanged(nameof(HasMemberManagementPermissions));
                    OnPropertyChanged(nameof(HasFamilyActions));
                    OnPropertyChanged(nameof(CanManageChildren));
                    OnPropertyChanged(nameof(IsChildView));
                    OnPropertyChanged(nameof(ShowChildMemberCardsSection));
                    OnPropertyChanged(nameof(CanCreateFamilyFromEmptyState));
                    OnPropertyChanged(nameof(NoFamilyDescriptionText));
                }
            }
            catch (Exception ex)
            {
                if (TryHandleQueuedOffline(
                        ex,
                        $"Family '{FamilyName}' was queued offline. It will be created when you're back online."))
                    return;

                UpdateText($"Error creating family: {ex.Message}");
            }
            finally
            {
                SetIsLoading(false);
                CheckActionButtonVisibility();
            }
        }
    }

    /// <summary>
    /// The time zone comes from the chosen preset, falling back to the detected id. The message is
    /// stored in SubmitError and the exception rethrown, so CreateFamily's catch, including the
    /// offline-queue check, still handles it.
    /// </summary>
    private async Task CreateFamilyAsync()
    {
        try
        {
            var createFamilyDto = new CreateFamilyDTO()
            {
                FirstName = FirstName,
                FamilyName = FamilyName,
                TimeZone = SelectedCreateFamilyTimeZone?.Id ?? CreateFamilyTimeZoneId
            };

            var response = await _familyServiceV2.CreateFamilyAsync(createFamilyDto);
        }
        catch (Exception ex)
        {
            SubmitError = ex.Message;
            throw;
        }
    }
    
    [RelayCommand]
    private void CreateFamily_ClearEverything()
    {
        FirstName = "";
        FamilyName = "";
    }

    /// <summary>
    /// Driven only by the first-name and family-name validators.
    /// </summary>
    private void CreateFamily_ValidateEverything()
    {
        CanSubmitCreateFamily = CanCreateFamily();
    }

    private bool CanCreateFamily()
    {
        return IsValidFamilyName && IsValidFirstName;
    }

    /// <summary>
    /// Removes the invitation by reference after the service call succeeds. The flag is recomputed
    /// here rather than by a collection handler.
    /// </summary>
    [RelayCommand]
    private async Task CancelInvitation(InvitationDTO invitation)
    {
        if (invitation == null || SelectedFamily == null)
            return;

        try
        {
            SetIsLoading(true);
            UpdateText("Cancelling invitation...");

            await _familyServiceV2.CancelInvitationAsync(SelectedFamily.Id.ToString(), invitation.Id);

            // Remove from pending invitations
            PendingInvitations.Remove(invitation);

            // Update HasPendingInvitations
            HasPendingInvitations = PendingInvitations.Any();

            UpdateText($"Invitation to {invitation.Email} cancelled");

            // Show success notification
            _appNotificationService.Show(ResourceExtensions.GenerateToastPayload(
                $"Invitation to {invitation.Email} cancelled", AppContext.BaseDirectory
            ));

            await Task.Delay(1500);
            UpdateText(string.Empty);
        }
        catch (Exception ex)
        {
            if (TryHandleQueuedOffline(ex, "Invitation cancellation queued offline. It will sync when you're back online."))
                return;
            UpdateText($"Error cancelling invitation: {ex.Message}");
            _logger.LogException(new Exception($"Error cancelling invitation {invitation.Id}", ex));
        }
        finally
        {
            SetIsLoading(false);
        }
    }

    /// <summary>
    /// Removes the member by reference from FamilyMembers and by UserId from the card and adult
    /// lists. Moving the selection to the first remaining member is not wrapped in
    /// _suppressChildNavigation, so when that member is a child the child summary page opens.
    /// </summary>
    [RelayCommand]
    private async Task RemoveMember(FamilyMember member)
    {
        if (member == null || SelectedFamily == null)
            return;

        try
        {
            SetIsLoading(true);
            UpdateText("Removing family member...");

            await _familyServiceV2.RemoveMemberAsync(SelectedFamily.Id.ToString(), member.UserId);

            // Remove from FamilyMembers
            FamilyMembers.Remove(member);
            HasOtherFamilyMembers = FamilyMembers.Count > 1;

            // Clear selection if removed member was selected
            if (Selected == member)
            {
                Selected = FamilyMembers.FirstOrDefault();
            }

            // Remove from ChildMemberCards
            var card = ChildMemberCards.FirstOrDefault(c => c.UserId == member.UserId);
            if (card is not null)
            {
                ChildMemberCards.Remove(card);
                HasChildMembers = ChildMemberCards.Count > 0;
            }

            // Remove from AdultMembers
            var adult = AdultMembers.FirstOrDefault(m => m.UserId == member.UserId);
            if (adult is not null)
            {
                AdultMembers.Remove(adult);
                HasAdultMembers = AdultMembers.Count > 0;
            }

            UpdateText($"{member.Name} has been removed from the family");

            // Show success notification
            _appNotificationService.Show(ResourceExtensions.GenerateToastPayload(
                $"{member.Name} has been removed from the family", AppContext.BaseDirectory
            ));

            await Task.Delay(1500);
            UpdateText(string.Empty);
        }
        catch (Exception ex)
        {
            if (TryHandleQueuedOffline(ex, $"Removal of {member.Name} was queued offline. It will sync when you're back online."))
                return;
            UpdateText($"Error removing member: {ex.Message}");
            _logger.LogException(new Exception($"Error removing member {member.UserId}", ex));
        }
        finally
        {
            SetIsLoading(false);
        }
    }

    /// <summary>
    /// Takes a (member, role) tuple. Removing and re-inserting at the same index raises collection
    /// change events for that slot, so bound lists re-read the mutated member.
    /// SelectedFamily.Members is updated separately because FamilyMembers can hold a copy of the
    /// current user.
    /// </summary>
    [RelayCommand]
    private async Task ChangeMemberRole((FamilyMember member, FamilyRole newRole) parameters)
    {
        var (member, newRole) = parameters;
        if (member == null || SelectedFamily == null)
            return;

        try
        {
            SetIsLoading(true);
            UpdateText("Updating member role...");

            var roleDto = new UpdateMemberRoleDTO
            {
                NewRole = newRole.ToString()
            };

            await _familyServiceV2.UpdateMemberRoleAsync(SelectedFamily.Id.ToString(), member.UserId, roleDto);

            // Update the member's role in FamilyMembers
            var index = FamilyMembers.IndexOf(member);
            if (index >= 0)
            {
                member.Role = newRole;
                FamilyMembers.RemoveAt(index);
                FamilyMembers.Insert(index, member);
            }

            // Also update in SelectedFamily.Members
            var selectedFamilyMember = SelectedFamily.Members?.FirstOrDefault(m => m.UserId == member.UserId);
            if (selectedFamilyMember != null)
            {
                selectedFamilyMember.Role = newRole;
            }

            // Move between ChildMemberCards and AdultMembers based on new role
            if (newRole == FamilyRole.Child)
            {
                // Remove from AdultMembers, add to ChildMemberCards
                var adultRemoved = AdultMembers.FirstOrDefault(m => m.UserId == member.UserId);
                if (adultRemoved is not null)
                {
                    AdultMembers.Remove(adultRemoved);
                    HasAdultMembers = AdultMembers.Count > 0;
                }
                if (!ChildMemberCards.Any(c => c.UserId == member.UserId))
                {
                    // A member who has just become a child gets a card with zero usage and limits
                    // until the next full load fetches real figures.
                    ChildMemberCards.Add(FamilyMemberCard.Create(member, 0, 0, 0, 0));
                    HasChildMembers = ChildMemberCards.Count > 0;
                }
            }
            else
            {
                // Remove from ChildMemberCards, add to AdultMembers
                var cardRemoved = ChildMemberCards.FirstOrDefault(c => c.UserId == member.UserId);
                if (cardRemoved is not null)
                {
                    ChildMemberCards.Remove(cardRemoved);
                    HasChildMembers = ChildMemberCards.Count > 0;
                }
                if (!AdultMembers.Any(m => m.UserId == member.UserId))
                {
                    AdultMembers.Add(member);
                    HasAdultMembers = AdultMembers.Count > 0;
                }
            }

            // Update matching card so grid badge reflects new role without re-navigation
            var updatedCard = ChildMemberCards.FirstOrDefault(c => c.UserId == member.UserId);
            if (updatedCard is not null)
            {
                updatedCard.Role = newRole.GetDescription();
                updatedCard.Member = member;
            }

            UpdateText($"{member.Name}'s role updated to {newRole}");

            // Show success notification
            _appNotificationService.Show(ResourceExtensions.GenerateToastPayload(
                $"{member.Name}'s role updated to {newRole}", AppContext.BaseDirectory
            ));

            await Task.Delay(1500);
            UpdateText(string.Empty);
        }
        catch (Exception ex)
        {
            if (TryHandleQueuedOffline(ex, $"Role update for {member.Name} was queued offline. It will sync when you're back online."))
                return;
            UpdateText($"Error updating role: {ex.Message}");
            _logger.LogException(new Exception($"Error updating role for {member.UserId}", ex));
        }
        finally
        {
            SetIsLoading(false);
        }
    }

    [RelayCommand]
    private void EditMemberProfile(FamilyMember member)
    {
        if (member == null || SelectedFamily == null)
            return;

        // Navigate to EditMemberProfilePage with member info
        _navigationService.NavigateTo(
            typeof(EditMemberProfileViewModel).FullName!,
            new EditMemberProfileArgs(SelectedFamily.Id.ToString(), member)
        );
    }

    /// <summary>
    /// Blank names are rejected before the call. In FamilyMembers the current user's name gets "
    /// (me)" again, while the child card gets the plain name. When Selected is a different instance
    /// with the same UserId, it is swapped for member; when it is the same instance, the setter's
    /// Equals check makes the assignment a no-op.
    /// </summary>
    [RelayCommand]
    private async Task RenameMember((FamilyMember member, string newName) parameters)
    {
        var (member, newName) = parameters;
        if (member == null || SelectedFamily == null || string.IsNullOrWhiteSpace(newName))
            return;

        try
        {
            SetIsLoading(true);
            UpdateText("Updating member name...");

            var nameDto = new UpdateMemberNameDTO
            {
                Name = newName
            };

            await _familyServiceV2.UpdateMemberNameAsync(SelectedFamily.Id.ToString(), member.UserId, nameDto);

            // Update the member's name in FamilyMembers
            var index = FamilyMembers.IndexOf(member);
            if (index >= 0)
            {
                // Check if this is the current user and add "(me)" back
                var loggedInUserId = _userInfoStorageService.GetUserId();
                var isCurrentUser = member.UserId == loggedInUserId;

                member.Name = isCurrentUser ? $"{newName} (me)" : newName;
                FamilyMembers.RemoveAt(index);
                FamilyMembers.Insert(index, member);

                if (Selected?.UserId == member.UserId)
                    Selected = member;
            }

            // Update matching card if member is a child
            var renameCard = ChildMemberCards.FirstOrDefault(c => c.UserId == member.UserId);
            if (renameCard is not null)
            {
                renameCard.Name = newName;
                renameCard.Member = member;
            }

            // Update in AdultMembers if present
            var adultIndex = -1;
            // The adult entry is found by UserId, since it may be a different object from member,
            // and is replaced in place so the list shows the updated name.
            for (var i = 0; i < AdultMembers.Count; i++)
            {
                if (AdultMembers[i].UserId == member.UserId)
                {
                    adultIndex = i;
                    break;
                }
            }
            if (adultIndex >= 0)
            {
                AdultMembers.RemoveAt(adultIndex);
                AdultMembers.Insert(adultIndex, member);
            }

            UpdateText($"Name updated to {newName}");

            // Show success notification
            _appNotificationService.Show(ResourceExtensions.GenerateToastPayload(
                $"Name updated to {newName}", AppContext.BaseDirectory
            ));

            await Task.Delay(1500);
            UpdateText(string.Empty);
        }
        catch (Exception ex)
        {
            if (TryHandleQueuedOffline(ex, $"Name update for {member.Name} was queued offline. It will sync when you're back online."))
                return;
            UpdateText($"Error updating name: {ex.Message}");
            _logger.LogException(new Exception($"Error renaming member {member.UserId}", ex));
        }
        finally
        {
            SetIsLoading(false);
        }
    }

    /// <summary>
    /// After the transfer, the signed-in user becomes Parent and the target becomes FamilyAdmin
    /// locally. This is done in both FamilyMembers and SelectedFamily.Members, because the current
    /// user's entry in FamilyMembers is a separate copy. CurrentUserRole is changed before the
    /// permission notifications so they report the reduced rights.
    /// </summary>
    [RelayCommand]
    private async Task TransferAdmin(FamilyMember newAdmin)
    {
        if (newAdmin == null || SelectedFamily == null)
            return;

        try
        {
            SetIsLoading(true);
            UpdateText("Transferring admin rights...");

            var transferDto = new TransferAdminDTO
            {
                TargetUserId = newAdmin.UserId
            };

            await _familyServiceV2.TransferAdminAsync(SelectedFamily.Id.ToString(), transferDto);

            // Update roles in our local data
            var loggedInUserId = _userInfoStorageService.GetUserId();

            // Make a copy of the current members list
            var updatedMembers = FamilyMembers.ToList();

            // Clear and repopulate with updated roles
            FamilyMembers.Clear();
            foreach (var member in updatedMembers)
            {
                if (member.UserId == loggedInUserId)
                    member.Role = FamilyRole.Parent;
                else if (member.UserId == newAdmin.UserId)
                    member.Role = FamilyRole.FamilyAdmin;

                FamilyMembers.Add(member);
            }

            // Update roles in SelectedFamily.Members as well
            if (SelectedFamily.Members != null)
            {
                foreach (var member in SelectedFamily.Members)
                {
                    if (member.UserId == loggedInUserId)
                        member.Role = FamilyRole.Parent;
                    else if (member.UserId == newAdmin.UserId)
                        member.Role = FamilyRole.FamilyAdmin;
                }
            }

            // Update management permissions immediately (no reload needed)
            IsFamilyAdmin = false;
            IsParent = true;
            IsFamilyAdminOrParent = true;
            
            // IMPORTANT: Update SelectedFamily.CurrentUserRole immediately
            // This ensures the computed properties (CanInviteMembers, etc.) update correctly
            SelectedFamily.CurrentUserRole = FamilyRole.Parent;
            
            // Trigger UI updates for permission-based visibility immediately
            OnPropertyChanged(nameof(CanInviteMembers));
            OnPropertyChanged(nameof(CanRemoveMembers));
            OnPropertyChanged(nameof(CanUpdateRoles));
            OnPropertyChanged(nameof(CanEditMemberProfiles));
            OnPropertyChanged(nameof(CanDeleteFamily));
            OnPropertyChanged(nameof(CanLeaveFamily));
            OnPropertyChanged(nameof(HasMemberManagementPermissions));
            OnPropertyChanged(nameof(HasFamilyActions));
            OnPropertyChanged(nameof(CanManageChildren));
            OnPropertyChanged(nameof(IsChildView));
            OnPropertyChanged(nameof(ShowChildMemberCardsSection));
            OnPropertyChanged(nameof(CanCreateFamilyFromEmptyState));
            OnPropertyChanged(nameof(NoFamilyDescriptionText));
            
            // Update action button visibility immediately
            CheckActionButtonVisibility();

            // Update AdultMembers to reflect the new role
            AdultMembers.Clear();
            foreach (var member in FamilyMembers.Where(m => m.Role != FamilyRole.Child))
                AdultMembers.Add(member);
            HasAdultMembers = AdultMembers.Count > 0;

            // Reload pending invitations
            await LoadPendingInvitationsAsync();

            UpdateText($"Admin rights transferred to {newAdmin.Name}");

            // Show success notification
            _appNotificationService.Show(ResourceExtensions.GenerateToastPayload(
                $"Admin rights transferred to {newAdmin.Name}", AppContext.BaseDirectory
            ));

            await Task.Delay(1500);
            UpdateText(string.Empty);
        }
        catch (Exception ex)
        {
            if (TryHandleQueuedOffline(ex, $"Admin transfer to {newAdmin.Name} was queued offline. It will sync when you're back online."))
                return;
            UpdateText($"Error transferring admin: {ex.Message}");
            _logger.LogException(new Exception($"Error transferring admin to {newAdmin.UserId}", ex));
        }
        finally
        {
            SetIsLoading(false);
        }
    }

    /// <summary>
    /// Reset to false at the start of each LeaveFamily run and set to true only after the server
    /// leave and local clean-up succeed. It returns to false if the later session reset throws.
    /// </summary>
    public bool LastLeaveFamilySuccess { get; private set; }

    /// <summary>
    /// A child must enter the password of the first admin or parent in FamilyMembers, an order set
    /// by RoleComparer. Adults enter their own password. An empty password returns without any
    /// message. A verified leave clears all family state and then resets the session and navigates
    /// away.
    /// </summary>
    [RelayCommand]
    private async Task LeaveFamily(string password)
    {
        LastLeaveFamilySuccess = false;

        if (SelectedFamily == null || string.IsNullOrEmpty(password))
            return;

        try
        {
            SetIsLoading(true);
            UpdateText("Verifying password...");

            // Determine which user ID to verify based on current user role
            string userIdToVerify;

            if (_currentUserService.IsChild())
            {
                // For children: verify the parent's password (family Admin or Parent)
                var parentMember = FamilyMembers.FirstOrDefault(m => m.Role == FamilyRole.FamilyAdmin || m.Role == FamilyRole.Parent);
                if (parentMember == null)
                {
                    UpdateText("No parent or admin found in family");
                    await Task.Delay(2000);
                    UpdateText(string.Empty);
                    LastLeaveFamilySuccess = false;
                    return;
                }
                userIdToVerify = parentMember.UserId;
            }
            else
            {
                // For parents (Admin and Parents): verify their own password
                userIdToVerify = _userInfoStorageService.GetUserId();
            }

            // Verify the password before allowing leave
            var verifyDto = new VerifyParentPasswordDTO(userIdToVerify, password);
            var verifyResponse = await _userServiceV2.VerifyParentPasswordAsync(verifyDto);

            if (!verifyResponse.IsPasswordVerified)
            {
                UpdateText(_currentUserService.IsChild() ? "Incorrect parent password" : "Incorrect password");
                await Task.Delay(2000);
                UpdateText(string.Empty);
                LastLeaveFamilySuccess = false;
                return;
            }

            UpdateText("Leaving family...");

            await _familyServiceV2.LeaveFamilyAsync(SelectedFamily.Id.ToString());
            
            // Update local state
            HasFamily = false;
            FamilyMembers.Clear();
            HasOtherFamilyMembers = false;
            AdultMembers.Clear();
            HasAdultMembers = false;
            ChildMemberCards.Clear();
            HasChildMembers = false;
            UserFamilies.Clear();
            SelectedFamily = null;
            PendingInvitations.Clear();
            HasPendingInvitations = false;
            ActionButtonText = "Create Family";

            UpdateText("You have left the family");
            await Task.Delay(1500);
            UpdateText(string.Empty);

            CheckActionButtonVisibility();

            // UI callback for successful leave
            LastLeaveFamilySuccess = true;

            await CompleteFamilyExitAsync();
        }
        catch (Exception ex)
        {
            if (TryHandleQueuedOffline(ex, "Leave-family request queued offline. It will sync when you're back online."))
            {
                LastLeaveFamilySuccess = false;
                return;
            }
            UpdateText($"Error leaving family: {ex.Message}");
            _logger.LogException(new Exception("Error leaving family", ex));
            LastLeaveFamilySuccess = false;
        }
        finally
        {
            SetIsLoading(false);
        }
    }

    /// <summary>
    /// Only the family is needed, and no password is checked here. Local clean-up matches
    /// LeaveFamily and the same session reset follows.
    /// </summary>
    [RelayCommand]
    private async Task DeleteFamily()
    {
        if (SelectedFamily == null)
            return;

        try
        {
            SetIsLoading(true);
            UpdateText("Deleting family...");

            await _familyServiceV2.DeleteFamilyAsync(SelectedFamily.Id.ToString());

            // Update local state
            HasFamily = false;
            FamilyMembers.Clear();
            HasOtherFamilyMembers = false;
            AdultMembers.Clear();
            HasAdultMembers = false;
            ChildMemberCards.Clear();
            HasChildMembers = false;
            UserFamilies.Clear();
            SelectedFamily = null;
            PendingInvitations.Clear();
            HasPendingInvitations = false;
            ActionButtonText = "Create Family";

            UpdateText("Family has been deleted");
            await Task.Delay(1500);
            UpdateText(string.Empty);

            CheckActionButtonVisibility();

            await CompleteFamilyExitAsync();
        }
        catch (Exception ex)
        {
            if (TryHandleQueuedOffline(ex, "Family deletion queued offline. It will sync when you're back online."))
                return;
            UpdateText($"Error deleting family: {ex.Message}");
            _logger.LogException(new Exception("Error deleting family", ex));
        }
        finally
        {
            SetIsLoading(false);
        }
    }

    /// <summary>
    /// After leaving or deleting a family, drop stale profile/role info so Children/Usage
    /// (and other shells) cannot route on the removed family.
    /// </summary>
    private async Task CompleteFamilyExitAsync()
    {
        // The order matters: clearing first means SetCurrentUser loads the profile afresh, and the
        // role notification goes out before navigation to the overview with clearNavigation set.
        _currentUserService.ClearInfo();
        await _currentUserService.SetCurrentUser();
        _currentUserService.NotifyRoleChanged();
        _navigationService.NavigateTo(typeof(OverviewViewModel).FullName!, clearNavigation: true);
    }

    /// <summary>
    /// The GetFamily cache and overview snapshots are invalidated before RefreshActiveFamilyAsync,
    /// so that refresh and later reads cannot reuse data from before the family existed.
    /// </summary>
    private async Task RefreshSessionAfterFamilyCreationAsync()
    {
        _familyServiceV2.InvalidateGetFamilyCache();
        _overviewSnapshotCoordinator?.InvalidateAll();
        await _currentUserService.RefreshActiveFamilyAsync();
        _currentUserService.NotifyRoleChanged();
    }
}
