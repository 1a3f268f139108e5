/*
 * Runs the onboarding screen for a user without a family. On navigation it loads the user's
 * unexpired invitations, then sets the family time zone from the system detector, adding the
 * detected zone to the presets when the catalog lacks it. Accepting or declining calls the
 * invitation service, drops the invitation from the local list and turns failure messages into
 * user-facing text; accepting also reloads the current user and navigates away. Creating a family
 * first validates the name, then posts it with the chosen time zone, clears cached family and
 * overview data and refreshes the active family.
 */
using System.Collections.ObjectModel;
using System.Text.RegularExpressions;
using ApplicationInsights.Core.Interfaces;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Helpers.Time;
using AlriTra.Core.Services.DTO.V2.Family;
using AlriTra.Core.Services.DTO.V2.Invitation;
using AlriTra.Core.Services.Time;

namespace AlriTra.ViewModels;

public partial class OnboardingViewModel : ObservableRecipient, INavigationAware
{
    private readonly IInvitationService _invitationService;
    private readonly IFamilyServiceV2 _familyServiceV2;
    private readonly INavigationService _navigationService;
    private readonly ICurrentUserService _currentUserService;
    private readonly IAppNotificationService _appNotificationService;
    private readonly ILandingPageCache _landingPageCache;
    /// <summary>
    /// Optional: when null, RefreshSessionAfterFamilyCreationAsync skips snapshot invalidation.
    /// </summary>
    private readonly IOverviewSnapshotCoordinator? _overviewSnapshotCoordinator;
    private readonly ISystemTimeZoneDetector _timeZoneDetector;
    private readonly ILoggerService _logger;

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    private bool _isInvitationsLoading;

    [ObservableProperty]
    private bool _hasPendingInvitations;

    [ObservableProperty]
    private bool _isProcessingInvitation;

    [ObservableProperty]
    private bool _isCreatingFamily;

    [ObservableProperty]
    private string _statusMessage = string.Empty;

    [ObservableProperty]
    private string _errorMessage = string.Empty;

    [ObservableProperty]
    private string _familyName = string.Empty;

    [ObservableProperty]
    private string _familyNameError = string.Empty;

    [ObservableProperty]
    private bool _isFamilyNameValid = false;

    [ObservableProperty]
    private TimeZonePresetOption? _selectedFamilyTimeZone;

    [ObservableProperty]
    private string _detectedFamilyTimeZoneDisplay = string.Empty;

    [ObservableProperty]
    private bool _isFamilyTimeZoneDetected;

    /// <summary>
    /// Fallback id that CreateFamily uses when SelectedFamilyTimeZone is null; it stays "UTC" until
    /// InitializeDetectedTimeZone runs.
    /// </summary>
    [ObservableProperty]
    private string _confirmedFamilyTimeZoneId = "UTC";

    public ObservableCollection<InvitationDetailDTO> PendingInvitations { get; }
    /// <summary>
    /// Built from the catalog with no extra ids; InitializeDetectedTimeZone may append one option
    /// for a detected zone that the catalog does not already list.
    /// </summary>
    public ObservableCollection<TimeZonePresetOption> TimeZonePresets { get; } =
        new(TimeZonePresetCatalog.BuildOptions(Array.Empty<string>()));

    public OnboardingViewModel(
        IInvitationService invitationService,
        IFamilyServiceV2 familyServiceV2,
        INavigationService navigationService,
        ICurrentUserService currentUserService,
        IAppNotificationService appNotificationService,
        ILandingPageCache landingPageCache,
        ILoggerService logger,
        ISystemTimeZoneDetector timeZoneDetector,
        IOverviewSnapshotCoordinator? overviewSnapshotCoordinator = null)
    {
        _invitationService = invitationService;
        _familyServiceV2 = familyServiceV2;
        _navigationService = navigationService;
        _currentUserService = currentUserService;
        _appNotificationService = appNotificationService;
        _landingPageCache = landingPageCache;
        _overviewSnapshotCoordinator = overviewSnapshotCoordinator;
        _timeZoneDetector = timeZoneDetector;
        _logger = logger;
        PendingInvitations = new ObservableCollection<InvitationDetailDTO>();
    }

    /// <summary>
    /// The navigation interface returns void, so the caller cannot await this. The time zone is set
    /// only after the invitation load finishes, so the selector keeps its defaults while that
    /// request is in flight.
    /// </summary>
    public async void OnNavigatedTo(object parameter)
    {
        ErrorMessage = string.Empty;
        StatusMessage = string.Empty;
        await LoadInvitations();
        InitializeDetectedTimeZone();
    }

    private void InitializeDetectedTimeZone()
    {
        var detected = _timeZoneDetector.Detect();
        // A null detection or a blank CanonicalId falls back to "UTC". For example, a detector
        // returning null gives ConfirmedFamilyTimeZoneId "UTC" and a display formatted from "UTC".
        var canonicalId = string.IsNullOrWhiteSpace(detected?.CanonicalId)
            ? "UTC"
            : detected.CanonicalId;

        // An option is built only for an id missing from the presets. If the built options contain
        // no case-insensitive match, nothing is added, SelectedFamilyTimeZone ends up null, and
        // CreateFamily then sends ConfirmedFamilyTimeZoneId.
        if (TimeZonePresetCatalog.FindOption(TimeZonePresets, canonicalId) is null)
        {
            var unknownOption = TimeZonePresetCatalog
                .BuildOptions(new[] { canonicalId })
                .FirstOrDefault(option =>
                    string.Equals(option.Id, canonicalId, StringComparison.OrdinalIgnoreCase));
            if (unknownOption is not null)
            {
                TimeZonePresets.Add(unknownOption);
            }
        }

        ConfirmedFamilyTimeZoneId = canonicalId;
        SelectedFamilyTimeZone = TimeZonePresetCatalog.FindOption(TimeZonePresets, canonicalId);
        // Prefers the detector's own display name and formats the id through the catalog only when
        // there is none.
        DetectedFamilyTimeZoneDisplay = detected?.DisplayName
            ?? TimeZonePresetCatalog.FormatDisplay(canonicalId);
        // Set to true even when the value came from the "UTC" fallback rather than a real
        // detection.
        IsFamilyTimeZoneDetected = true;
    }

    public void OnNavigatedFrom()
    {
    }

    [RelayCommand]
    public async Task LoadInvitations()
    {
        IsInvitationsLoading = true;
        ErrorMessage = string.Empty;

        try
        {
            // The list is cleared only after the service returns, so earlier invitations stay
            // visible during the request.
            var response = await _invitationService.GetMyInvitationsAsync();
            PendingInvitations.Clear();

            if (response?.Invitations is not null)
            {
                // Expired invitations are filtered out. HasPendingInvitations is computed from the
                // filtered collection, so a response where every invitation is expired gives
                // false.
                foreach (InvitationDetailDTO invitation in response.Invitations.Where(inv => !inv.IsExpired).ToList())
                {
                    PendingInvitations.Add(invitation);
                }

                HasPendingInvitations = PendingInvitations.Any();
            }
            else
            {
                HasPendingInvitations = false;
            }
        }
        catch (Exception ex)
        {
            // The failure is only logged: ErrorMessage stays empty from the reset above, so a
            // failed load looks the same as having no invitations.
            _logger.LogException(new Exception("Error loading invitations", ex));
            PendingInvitations.Clear();
            HasPendingInvitations = false;
        }
        finally
        {
            IsInvitationsLoading = false;
        }
    }

    [RelayCommand]
    public async Task AcceptInvitation(InvitationDetailDTO invitation)
    {
        IsProcessingInvitation = true;
        ErrorMessage = string.Empty;
        StatusMessage = "Accepting invitation...";

        try
        {
            await _invitationService.AcceptInvitationAsync(invitation.InvitationId);

            // The invitation is removed only after the server call succeeds.
            PendingInvitations.Remove(invitation);

            StatusMessage = $"Successfully joined {invitation.FamilyName}!";
            _appNotificationService.ShowCustomNotification($"Successfully joined {invitation.FamilyName}!");

            // User info is cleared and reloaded so the new membership and role are picked up.
            // NotifyRoleChanged comes after SetCurrentUser so that listeners see the reloaded
            // role.
            _currentUserService.ClearInfo();
            await _currentUserService.SetCurrentUser();
            _currentUserService.NotifyRoleChanged();

            // Child accounts also rerun activation's InitializeMyInformation, with the service
            // taken from App's service locator.
            if (_currentUserService.IsChild())
            {
                var activationService = App.GetService<IActivationService>();
                await activationService.InitializeMyInformation();
            }

            // The one-second pause keeps the success status visible before navigation clears the
            // back stack.
            await Task.Delay(1000);

            _navigationService.NavigateTo(typeof(FamilyManagementViewModel).FullName!, clearNavigation: true);
        }
        catch (OfflineRequestQueuedException)
        {
            StatusMessage = string.Empty;
            ErrorMessage = "Invitation acceptance queued offline. It will sync when you're back online.";
        }
        catch (Exception ex)
        {
            _logger.LogException(new Exception($"Error accepting invitation {invitation.InvitationId}", ex));

            // Failures are sorted by lower-cased message text. "expired" is checked first, so a
            // message containing both "expired" and "already" is reported as expired. Both
            // matching cases drop the invitation because it can no longer be acted on; any other
            // error keeps it so the user can retry.
            var errorMessage = ex.Message.ToLower();
            if (errorMessage.Contains("expired"))
            {
                PendingInvitations.Remove(invitation);
                ErrorMessage = "This invitation has expired";
            }
            else if (errorMessage.Contains("already") || errorMessage.Contains("processed"))
            {
                PendingInvitations.Remove(invitation);
                ErrorMessage = "This invitation has already been processed";
            }
            else
            {
                ErrorMessage = $"Failed to accept invitation: {ex.Message}";
            }
        }
        finally
        {
            IsProcessingInvitation = false;
            StatusMessage = string.Empty;
        }
    }

    [RelayCommand]
    public async Task DeclineInvitation(InvitationDetailDTO invitation)
    {
        IsProcessingInvitation = true;
        ErrorMessage = string.Empty;
        StatusMessage = "Declining invitation...";

        try
        {
            await _invitationService.DeclineInvitationAsync(invitation.InvitationId);

            PendingInvitations.Remove(invitation);

            StatusMessage = $"Invitation from {invitation.FamilyName} declined";
            _appNotificationService.ShowCustomNotification($"Invitation from {invitation.FamilyName} declined");

            // A 1.5-second pause lets the status show, then it is cleared. Unlike acceptance there
            // is no navigation, so the user stays here to handle the other invitations or create a
            // family.
            await Task.Delay(1500);
            StatusMessage = string.Empty;
        }
        catch (OfflineRequestQueuedException)
        {
            StatusMessage = string.Empty;
            ErrorMessage = "Invitation decline queued offline. It will sync when you're back online.";
        }
        catch (Exception ex)
        {
            _logger.LogException(new Exception($"Error declining invitation {invitation.InvitationId}", ex));

            var errorMessage = ex.Message.ToLower();
            // Only "already" and "processed" are matched here, so an expiry message falls to the
            // generic branch and keeps the invitation listed.
            if (errorMessage.Contains("already") || errorMessage.Contains("processed"))
            {
                PendingInvitations.Remove(invitation);
                ErrorMessage = "This invitation has already been processed";
            }
            else
            {
                ErrorMessage = $"Failed to decline invitation: {ex.Message}";
            }
        }
        finally
        {
            IsProcessingInvitation = false;
        }
    }

    /// <summary>
    /// Error and validity are reset first, so each call reflects only the current name. Checks run
    /// in order: blank, longer than 50, bad characters. For example, "O'Brien-Smith 2" passes and
    /// "Smith &amp; Co" fails on "&amp;". The name is not trimmed, so leading and trailing spaces
    /// count toward the 50.
    /// </summary>
    public void ValidateFamilyName()
    {
        FamilyNameError = string.Empty;
        IsFamilyNameValid = false;

        if (string.IsNullOrWhiteSpace(FamilyName))
        {
            FamilyNameError = "Family name is required";
            return;
        }

        if (FamilyName.Length > 50)
        {
            FamilyNameError = "Family name must be 50 characters or less";
            return;
        }

        // Only ASCII letters pass, so "Müller" is rejected; \s also accepts tabs and line breaks.
        if (!Regex.IsMatch(FamilyName, @"^[a-zA-Z0-9\s\-']+$"))
        {
            FamilyNameError = "Family name can only contain letters, numbers, spaces, hyphens, and apostrophes";
            return;
        }

        IsFamilyNameValid = true;
    }

    [RelayCommand]
    public async Task CreateFamily()
    {
        // Validation runs again here, so the command never posts a name the UI did not check. An
        // invalid name returns quietly; the reason is in FamilyNameError, not ErrorMessage.
        ValidateFamilyName();
        if (!IsFamilyNameValid)
        {
            return;
        }

        IsCreatingFamily = true;
        ErrorMessage = string.Empty;
        StatusMessage = "Creating family...";

        try
        {
            // FirstName is sent empty. TimeZone uses the selected preset when there is one and
            // otherwise the confirmed detected id, which is "UTC" before any detection.
            var request = new CreateFamilyDTO
            {
                FirstName = string.Empty,
                FamilyName = FamilyName,
                TimeZone = SelectedFamilyTimeZone?.Id ?? ConfirmedFamilyTimeZoneId
            };

            await _familyServiceV2.CreateFamilyAsync(request);

            StatusMessage = $"Family '{FamilyName}' created successfully!";
            _appNotificationService.ShowCustomNotification($"Family '{FamilyName}' created successfully!");

            // The session is refreshed before navigating, so the family management page does not
            // start from cached pre-creation data.
            await RefreshSessionAfterFamilyCreationAsync();

            await Task.Delay(1000);

            _navigationService.NavigateTo(typeof(FamilyManagementViewModel).FullName!, clearNavigation: true);
        }
        catch (OfflineRequestQueuedException)
        {
            StatusMessage = string.Empty;
            ErrorMessage = $"Family '{FamilyName}' was queued offline. It will be created when you're back online.";
        }
        catch (Exception ex)
        {
            _logger.LogException(new Exception("Error creating family", ex));
            ErrorMessage = $"Failed to create family: {ex.Message}";
        }
        finally
        {
            IsCreatingFamily = false;
            StatusMessage = string.Empty;
        }
    }

    /// <summary>
    /// Caches are cleared before RefreshActiveFamilyAsync so the refresh, and any page built
    /// afterward, cannot reuse pre-creation family or overview data. NotifyRoleChanged runs last so
    /// listeners react after the active family is set.
    /// </summary>
    private async Task RefreshSessionAfterFamilyCreationAsync()
    {
        _familyServiceV2.InvalidateGetFamilyCache();
        _landingPageCache.ClearParentOverview();
        _overviewSnapshotCoordinator?.InvalidateAll();

        await _currentUserService.RefreshActiveFamilyAsync();
        _currentUserService.NotifyRoleChanged();
    }
}
