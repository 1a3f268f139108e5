using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.V2.Family;
using AlriTra.Core.Services.DTO.V2.Settings;
using AlriTra.Core.Helpers.Time;
using System.Collections.Generic;
using AlriTra.Messages;
using AlriTra.Models;
using Microsoft.Extensions.Logging;
using Microsoft.UI.Xaml;

namespace AlriTra.ViewModels;

public partial class MyFamiliesViewModel : ObservableObject, INavigationAware
{
    private readonly IFamilyServiceV2 _familyService;
    private readonly ISettingsServiceV2 _settingsService;
    private readonly ICurrentUserService _currentUserService;
    private readonly IActiveFamilyRequestService _requestService;

    public string ApprovalInfoMessage =>
        "A switch request is sent to the parents in your current family. Nothing changes until they approve.";

    [ObservableProperty] private bool _isLoading;
    [ObservableProperty] private bool _hasError;
    [ObservableProperty] private string? _errorMessage;
    [ObservableProperty] private bool _isSingleFamily;
    [ObservableProperty] private SwitchRequestDTO? _pendingRequest;
    /// <summary>
    /// Both commands read this flag in their CanExecute predicates, so they must be re-queried
    /// whenever it changes or the buttons keep a stale enabled state.
    /// </summary>
    [ObservableProperty] [NotifyCanExecuteChangedFor(nameof(RequestSwitchCommand))] [NotifyCanExecuteChangedFor(nameof(CancelRequestCommand))] private bool _hasPendingRequest;
    [ObservableProperty] private string? _pendingBannerTitle;
    [ObservableProperty] private string? _pendingBannerSubtext;
    [ObservableProperty] private string _headerSubtitle = string.Empty;
    [ObservableProperty] private bool _showDeniedNotice;
    /// <summary>
    /// Set for the whole duration of a request or cancel so neither command can run again while one
    /// call is still in flight.
    /// </summary>
    [ObservableProperty] [NotifyCanExecuteChangedFor(nameof(RequestSwitchCommand))] [NotifyCanExecuteChangedFor(nameof(CancelRequestCommand))] private bool _isActionInProgress;

    public ObservableCollection<FamilyCardModel> Families { get; } = [];

    public Task? OnNavigatedToTask { get; private set; }

    public MyFamiliesViewModel(
        IFamilyServiceV2 familyService,
        ISettingsServiceV2 settingsService,
        ICurrentUserService currentUserService,
        IActiveFamilyRequestService requestService)
    {
        _familyService = familyService;
        _settingsService = settingsService;
        _currentUserService = currentUserService;
        _requestService = requestService;

        // The handler receives the recipient rather than capturing this, so the weak registration
        // does not keep the view model alive.
        WeakReferenceMessenger.Default.Register<FamilySwitchActionedMessage>(this, (recipient, message) =>
        {
            var vm = (MyFamiliesViewModel)recipient;

            // Only handle actions for THIS child
            var currentUserId = vm._currentUserService.GetFamilyMemberUserId();
            // Messages for other children are ignored; ordinal comparison means ids must match
            // exactly, case included.
            if (!string.Equals(message.ChildUserId, currentUserId, StringComparison.Ordinal))
                return;

            if (string.Equals(message.Action, "Approved", StringComparison.Ordinal)
                || string.Equals(message.Action, "Manual", StringComparison.Ordinal))
            {
                // KEY POINT: Use ToFamilyId (the target family), NOT FamilyId (the old family)
                var newActiveFamilyId = message.ToFamilyId
                    ?? vm._currentUserService.GetFamilyId();

                // With no target id and no current family id there is nothing to mark active, so
                // the message is dropped instead of clearing every badge.
                if (!string.IsNullOrWhiteSpace(newActiveFamilyId))
                {
                    vm.HandleApprovalTransition(newActiveFamilyId);
                }
            }
            else if (string.Equals(message.Action, "Denied", StringComparison.Ordinal))
            {
                // Set before clearing pending state so the denied notice and the removal of the
                // banner arrive together.
                vm.ShowDeniedNotice = true;
                vm.ClearPendingState();
            }
        });
    }

    public void OnNavigatedTo(object parameter)
    {
        OnNavigatedToTask = LoadFamiliesAsync();
    }

    public void OnNavigatedFrom()
    {
    }

    // CanRequestSwitch is a predicate for RequestSwitchCommand — no async needed
    private bool CanRequestSwitch(string? familyId)
    {
        // The family id argument is not used; switching is blocked for every card while any
        // request is pending or an action is running.
        return !HasPendingRequest && !IsActionInProgress;
    }

    private bool CanCancelRequest()
    {
        return HasPendingRequest && !IsActionInProgress;
    }

    [RelayCommand]
    private async Task RetryAsync()
    {
        await LoadFamiliesAsync();
    }

    [RelayCommand(CanExecute = nameof(CanRequestSwitch))]
    private async Task RequestSwitchAsync(string familyId)
    {
        IsActionInProgress = true;
        HasError = false;
        ErrorMessage = null;
        try
        {
            var childUserId = _currentUserService.GetFamilyMemberUserId();
            // Only Approved and Pending change the screen; any other status leaves the current
            // state as it was.
            var request = await _requestService.CreateAsync(childUserId, familyId);

            if (request.StatusEnum == SwitchRequestStatus.Approved)
            {
                // Auto-approved in single-family scenario — immediate switch
                HandleApprovalTransition(familyId);
            }
            else if (request.StatusEnum == SwitchRequestStatus.Pending)
            {
                // Store the pending request for banner display
                PendingRequest = request;
                HasPendingRequest = true;
                SetPendingBanner(familyId);
                UpdateCardStatesForPending(familyId);
            }
        }
        catch (Exception ex)
        {
            HasError = true;
            ErrorMessage = ex.Message;
        }
        finally
        {
            IsActionInProgress = false;
        }
    }

    [RelayCommand(CanExecute = nameof(CanCancelRequest))]
    private async Task CancelRequestAsync()
    {
        IsActionInProgress = true;
        HasError = false;
        ErrorMessage = null;
        try
        {
            var childUserId = _currentUserService.GetFamilyMemberUserId();
            // CanCancelRequest requires HasPendingRequest, and every path that sets it to true
            // also sets PendingRequest, so the request is expected to be present here.
            var requestId = PendingRequest!.RequestId;
            await _requestService.CancelAsync(childUserId, requestId);
            ClearPendingState();
        }
        catch (Exception ex)
        {
            HasError = true;
            ErrorMessage = ex.Message;
        }
        finally
        {
            IsActionInProgress = false;
        }
    }

    [RelayCommand]
    private void DismissDeniedNotice()
    {
        ShowDeniedNotice = false;
    }

    /// <summary>
    /// Executes the full approval transition sequence. Called from WeakReferenceMessenger handler
    /// or Manual bypass (single-family case).
    ///
    /// Sequence: flip card badges → clear pending state → bring new-active card to top
    /// </summary>
    internal void HandleApprovalTransition(string newActiveFamilyId)
    {
        // Update IsActive flags on all cards
        foreach (var card in Families)
        {
            // Exactly the card with the new id becomes active; if no card matches, every card
            // loses its active badge and none is moved.
            card.IsActive = card.FamilyId == newActiveFamilyId;
        }

        // Clear pending state
        ClearPendingState();

        // Bring new-active card to top of list
        var newActiveCard = Families.FirstOrDefault(f => f.IsActive);
        if (newActiveCard is not null)
        {
            var currentIndex = Families.IndexOf(newActiveCard);
            // An index of 0 means the card is already first, and -1 cannot happen since the card
            // came from this list.
            if (currentIndex > 0)
            {
                Families.Remove(newActiveCard);
                Families.Insert(0, newActiveCard);
            }
        }
    }

    private void SetPendingBanner(string targetFamilyId)
    {
        var targetFamily = Families.FirstOrDefault(f => f.FamilyId == targetFamilyId);
        var currentActiveFamily = Families.FirstOrDefault(f => f.IsActive);

        // Falls back to the raw id when the target card is not in the list, for example a pending
        // request for a family no longer returned by the family service.
        var targetName = targetFamily?.FamilyName ?? targetFamilyId;
        var parentName = currentActiveFamily?.ParentMembers;
        var currentFamilyName = currentActiveFamily?.FamilyName;

        PendingBannerTitle = $"Waiting for approval to switch to {targetName}";

        // ParentMembers is "—" until member hydration finishes or when no named parent exists, so
        // the generic subtext is used in that case instead of naming "—" as a parent.
        if (!string.IsNullOrWhiteSpace(parentName) && parentName != "—" && !string.IsNullOrWhiteSpace(currentFamilyName))
        {
            PendingBannerSubtext = $"{parentName} in {currentFamilyName} needs to approve. You'll keep {currentFamilyName}'s rules until they do.";
        }
        else
        {
            PendingBannerSubtext = "A parent in your current family needs to approve. You'll keep your current rules until they do.";
        }
    }

    private void ClearPendingState()
    {
        // Resets the banner, the dimming and the pending flag together so the cards never show a
        // banner for a request that no longer exists.
        PendingRequest = null;
        HasPendingRequest = false;
        PendingBannerTitle = null;
        PendingBannerSubtext = null;

        // Clear card dimming
        foreach (var card in Families)
        {
            card.IsPendingTarget = false;
            card.IsDimmed = false;
        }

        UpdateCardActionVisibility();
    }

    /// <summary>
    /// Updates card states when a pending request exists. Dims non-target cards.
    /// </summary>
    private void UpdateCardStatesForPending(string targetFamilyId)
    {
        foreach (var card in Families)
        {
            if (card.FamilyId == targetFamilyId)
            {
                card.IsPendingTarget = true;
                card.IsDimmed = false;
            }
            else if (!card.IsActive)
            {
                card.IsDimmed = true;
            }
        }

        UpdateCardActionVisibility();
    }

    /// <summary>
    /// Recomputes ShowRequestAction, ShowCancelAction, ShowActiveCaption, ShowBlockedCaption
    /// on every card based on current single/multi family state and pending request state.
    /// </summary>
    private void UpdateCardActionVisibility()
    {
        foreach (var card in Families)
        {
            // Checked first, so the active card never shows request or cancel actions even while
            // it is the pending target.
            if (IsSingleFamily || card.IsActive)
            {
                // Single-family hides all card actions (hero square handles switching)
                // Active card shows "This family" caption
                card.ShowRequestAction = Visibility.Collapsed;
                card.ShowCancelAction = Visibility.Collapsed;
                card.ShowActiveCaption = card.IsActive
                    ? Visibility.Visible
                    : Visibility.Collapsed;
                card.ShowBlockedCaption = Visibility.Collapsed;
            }
            else if (card.IsPendingTarget)
            {
                // Target card with pending request: request button collapsed, cancel visible
                card.ShowRequestAction = Visibility.Collapsed;
                card.ShowCancelAction = Visibility.Visible;
                card.ShowActiveCaption = Visibility.Collapsed;
                card.ShowBlockedCaption = Visibility.Collapsed;
            }
            else if (HasPendingRequest)
            {
                // Non-target card with pending request: actions collapsed, blocked caption visible
                card.ShowRequestAction = Visibility.Collapsed;
                card.ShowCancelAction = Visibility.Collapsed;
                card.ShowActiveCaption = Visibility.Collapsed;
                card.ShowBlockedCaption = Visibility.Visible;
            }
            else
            {
                // Normal state: only the request action is visible
                card.ShowRequestAction = Visibility.Visible;
                card.ShowCancelAction = Visibility.Collapsed;
                card.ShowActiveCaption = Visibility.Collapsed;
                card.ShowBlockedCaption = Visibility.Collapsed;
            }
        }
    }

    private async Task LoadFamiliesAsync()
    {
        IsLoading = true;
        HasError = false;
        ErrorMessage = null;
        try
        {
            var families = await _familyService.GetUserFamiliesAsync();
            // The list is cleared only after the fetch succeeds, so a failed reload falls into the
            // catch, which clears it anyway.
            Families.Clear();
            // Zero families counts as single-family as well, so every card action is hidden.
            IsSingleFamily = families.Count <= 1;

            HeaderSubtitle = IsSingleFamily
                ? "You're part of 1 family. Its rules decide the limits on your devices."
                : $"You're part of {families.Count} families. Only one can be active at a time — it decides the limits on your devices.";

            // Active family first
            foreach (var info in families.OrderByDescending(f => f.IsActive).ToList())
            {
                var card = new FamilyCardModel
                {
                    FamilyId = info.Id,
                    FamilyName = info.Name,
                    IsActive = info.IsActive,
                    HomeLabel = "—",
                    ParentMembers = "—",
                    RuleSummary = new Core.Models.Family.RuleSummary()
                };
                Families.Add(card);
            }

            // Set initial action visibility before hydration
            UpdateCardActionVisibility();

            // Check for any pending request for this child
            await LoadPendingRequestAsync();

            // Fire-and-forget: hydrate rules and member data for each card independently
            foreach (var card in Families.ToList())
            {
                // Each card hydrates on its own and is not awaited, so the page shows the skeleton
                // cards at once. Loading state clears before hydration finishes, and a failure
                // here never reaches HasError.
                _ = HydrateCardAsync(card);
            }
        }
        catch (Exception ex)
        {
            HasError = true;
            ErrorMessage = ex.Message;
            Families.Clear();
        }
        finally
        {
            IsLoading = false;
        }
    }

    /// <summary>
    /// Loads a pending request for the current child, if any.
    /// Updates card dimming and banner if a pending request is found.
    /// </summary>
    private async Task LoadPendingRequestAsync()
    {
        try
        {
            // The child's own userId — used to look up their pending requests
            var childUserId = _currentUserService.GetFamilyMemberUserId();
            // A missing user id means there are no requests to look up, so the page shows no
            // banner and no denied notice.
            if (string.IsNullOrWhiteSpace(childUserId)) return;

            var pending = await _requestService.GetPendingAsync(childUserId);
            // Only the first pending request is shown; any further ones are ignored by this
            // screen.
            var request = pending.FirstOrDefault();

            if (request is not null)
            {
                PendingRequest = request;
                HasPendingRequest = true;
                SetPendingBanner(request.ToFamilyId);
                UpdateCardStatesForPending(request.ToFamilyId);
            }
            else
            {
                // No pending request: a banner from an earlier load goes, then the denied state
                // is checked.
                ClearPendingState();
                var allRequests = await _requestService.GetRequestsAsync(childUserId, take: 1);
                var latest = allRequests.FirstOrDefault();
                if (latest?.StatusEnum == SwitchRequestStatus.Denied)
                {
                    ShowDeniedNotice = true;
                }
            }
        }
        catch
        {
            // Best-effort — don't break the page if request service fails
        }
    }

    /// <summary>
    /// Hydrates a single card with rule summary and member data asynchronously.
    /// Each card hydrates independently — exceptions are swallowed per card.
    /// </summary>
    private async Task HydrateCardAsync(FamilyCardModel card)
    {
        try
        {
            // The rule and member loads run in parallel; each swallows its own errors, so one
            // failing leaves the other's data in place.
            var childUserId = _currentUserService.GetFamilyMemberUserId();

            var rulesTask = HydrateRulesAsync(card, childUserId);
            var membersTask = HydrateMembersAsync(card);

            await Task.WhenAll(rulesTask, membersTask);
        }
        catch
        {
            // Partial render is better than blank card — swallow exception
        }
    }

    private async Task HydrateRulesAsync(FamilyCardModel card, string childUserId)
    {
        try
        {
            var usageLimitsTask = _settingsService.GetUsageLimitsAsync(childUserId, card.FamilyId);
            var breakTimerTask = _settingsService.GetBreakTimerSettingsAsync(card.FamilyId);
            var policyWeekdayTask = FamilyPolicyWeekdayResolver.ResolveAsync(_settingsService, card.FamilyId);

            await Task.WhenAll(usageLimitsTask, breakTimerTask, policyWeekdayTask);

            // Reading Result is safe here because WhenAll above has already completed all three
            // tasks; a fault in any of them throws at the await and leaves the blank default
            // summary.
            var usageLimits = usageLimitsTask.Result;
            var breakSettings = breakTimerTask.Result;

            card.RuleSummary = RuleSummaryFormatter.Format(usageLimits, breakSettings, policyWeekdayTask.Result);
        }
        catch
        {
            // Rule summary stays as blank default
        }
    }

    private async Task HydrateMembersAsync(FamilyCardModel card)
    {
        try
        {
            var members = await _familyService.GetMembersAsync(card.FamilyId);
            // A null response or member list leaves the "—" placeholders from card creation
            // unchanged.
            if (members?.Members is not null)
            {
                var parentMembers = members.Members
                    .Where(m => m.Role is "Parent" or "FamilyAdmin")
                    .Where(m => !string.IsNullOrWhiteSpace(m.Name))
                    .ToList();

                var parentNames = parentMembers
                    .Select(m => m.Name)
                    .ToList();

                // Members with blank names are dropped before this join, so a family whose parents
                // are all unnamed shows "—".
                card.ParentMembers = parentNames.Count > 0 ? string.Join(", ", parentNames) : "—";

                // Populate avatar models
                card.ParentAvatars.Clear();
                foreach (var parent in parentMembers)
                {
                    card.ParentAvatars.Add(ParentMemberModel.From(parent.Name, parent.Role));
                }

                // Update member summary (avatar overflow text)
                card.UpdateMemberSummary();

                // Show avatar grid only if parents exist, hide placeholder
                card.ParentPlaceholderVisibility = parentMembers.Count > 0
                    ? Visibility.Collapsed
                    : Visibility.Visible;
                // The home label uses the family name from the members response, falling back to
                // "—" when it is blank.
                card.HomeLabel = !string.IsNullOrWhiteSpace(members.FamilyName) ? members.FamilyName! : "—";
            }
        }
        catch
        {
        }
    }
}
