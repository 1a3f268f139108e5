/*
 * Loads the signed-in parent's own families and the children of their active family, then builds
 * one panel per child holding family cards, any pending switch request and rule summaries. From
 * here the parent can approve or deny a child's pending switch, switch a child manually after a
 * confirmation dialog, switch their own active family or create a new family. LoadAsync rebuilds
 * everything, while PopulateChildPanelAsync rebuilds one panel; it runs after each child action
 * and whenever a FamilySwitchActionedMessage for that child arrives. Each panel's
 * IsActionInProgress guards child actions, and the view model's own IsActionInProgress guards
 * own-family actions. Card details the server omits are filled in by background tasks that are not
 * awaited.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Net;
using System.Threading;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using CommunityToolkit.Mvvm.Messaging;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Helpers.Time;
using AlriTra.Models;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.V2.User;
using AlriTra.Core.Services.DTO.V2.Family;
using AlriTra.Core.Services.DTO.V2.Settings;
using AlriTra.Messages;
using System.Linq;

namespace AlriTra.ViewModels;

public partial class ChildSwitchViewModel : ObservableObject, INavigationAware
{
    private readonly IFamilyServiceV2 _familyService;
    private readonly IUserServiceV2 _userService;
    private readonly IActiveFamilyRequestService _requestService;
    private readonly ISettingsServiceV2 _settingsService;
    private readonly ICurrentUserService _currentUserService;
    /// <summary>
    /// Bounds only the member-list request in LoadAsync, through LoadWithTimeoutAsync; every other
    /// service call here has no timeout.
    /// </summary>
    private static readonly TimeSpan LoadTimeout = TimeSpan.FromSeconds(30);

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    private bool _hasError;

    [ObservableProperty]
    private string? _errorMessage;

    [ObservableProperty]
    private string? _actionErrorMessage;

    /// <summary>
    /// Computed rather than generated, so its change notification is raised by hand in
    /// OnActionErrorMessageChanged and ClearActionError.
    /// </summary>
    public bool HasActionError => !string.IsNullOrWhiteSpace(ActionErrorMessage);

    /// <summary>
    /// HasChildren depends on ChildPanels.Count, which can change while this flag keeps its value,
    /// so LoadAsync also raises HasChildren explicitly on every path that changes the panels.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasChildren))]
    private bool _showEmptyState;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasSelectedChild))]
    private ManagedChildPanel? _selectedPanel;

    public bool HasChildren => ChildPanels.Count > 0;
    public bool HasSelectedChild => SelectedPanel is not null;
    /// <summary>
    /// DisplayedFamilies is a separate copy of the selected panel's Families, rebuilt by
    /// RefreshDisplayedFamilies, so it must be refreshed whenever that panel's cards are replaced.
    /// </summary>
    public ObservableCollection<ManagedChildPanel> ChildPanels { get; } = new();
    public ObservableCollection<FamilyCardModel> DisplayedFamilies { get; } = new();

    [ObservableProperty]
    private bool _showChildSwitcher;

    [ObservableProperty]
    private string _ownParentInitials = string.Empty;

    [ObservableProperty]
    private string _ownParentName = string.Empty;

    [ObservableProperty]
    private string? _ownActiveFamilyId;

    [ObservableProperty]
    private string _ownSummary = string.Empty;

    public ObservableCollection<FamilyInfoDTO> OwnFamilies { get; } = new();

    [ObservableProperty]
    private bool _showOwnFamilySwitcher;

    public string OwnFamilySwitcherInfoText => "Switches your own household instantly — no approval needed.";

    /// <summary>
    /// The five ManualSwitch properties form the confirmation dialog's state; BeginManualSwitch
    /// sets them together and CloseManualSwitchDialog clears them together.
    /// </summary>
    [ObservableProperty]
    private ManagedChildPanel? _manualSwitchPanel;

    [ObservableProperty]
    private string? _manualSwitchTargetFamilyId;

    [ObservableProperty]
    private bool _showManualSwitchConfirmation;

    [ObservableProperty]
    private RuleSummary? _manualSwitchCurrentRules;

    [ObservableProperty]
    private RuleSummary? _manualSwitchTargetRules;

    /// <summary>
    /// Guards only SwitchOwnFamilyAsync and CreateNewFamilyAsync; child actions use the panel's own
    /// IsActionInProgress instead.
    /// </summary>
    [ObservableProperty]
    private bool _isActionInProgress;

    public ChildSwitchViewModel(IFamilyServiceV2 familyService, IUserServiceV2 userService, IActiveFamilyRequestService requestService, ISettingsServiceV2 settingsService, ICurrentUserService currentUserService)
    {
        _familyService = familyService;
        _userService = userService;
        _requestService = requestService;
        _settingsService = settingsService;
        _currentUserService = currentUserService;
        // The handler takes the view model from the recipient parameter rather than capturing
        // this, so the weak registration does not keep the view model alive. Every matching
        // message re-reads that child's panel from the server, except while an action on that panel
        // is running, since the action re-reads the panel itself.
        WeakReferenceMessenger.Default.Register<FamilySwitchActionedMessage>(this, (recipient, message) =>
        {
            var viewModel = (ChildSwitchViewModel)recipient;
            var panel = viewModel.ChildPanels.FirstOrDefault(p => string.Equals(p.UserId, message.ChildUserId, StringComparison.Ordinal));
            if (panel is not null && !panel.IsActionInProgress)
            {
                _ = viewModel.SyncPanelFromServerAsync(panel);
            }
        });
    }

    /// <summary>
    /// Exposes the load started by navigation so a caller can await or observe it, because
    /// OnNavigatedTo itself returns without waiting.
    /// </summary>
    public Task? OnNavigatedToTask { get; private set; }

    public void OnNavigatedTo(object parameter)
    {
        OnNavigatedToTask = LoadAsync();
    }

    public void OnNavigatedFrom()
    {
    }

    partial void OnActionErrorMessageChanged(string? value)
    {
        OnPropertyChanged(nameof(HasActionError));
    }

    /// <summary>
    /// Resets the status flags, loads the parent's own families, then fetches the active family's
    /// members and builds and populates one panel per child, in order. Any exception escaping these
    /// steps, including the timeout, ends in the catch, which sets HasError and shows the
    /// exception's message.
    /// </summary>
    public async Task LoadAsync()
    {
        IsLoading = true;
        HasError = false;
        ErrorMessage = null;
        ShowEmptyState = false;

        try
        {
            var familyId = _currentUserService.GetFamilyId();
            if (string.IsNullOrWhiteSpace(familyId))
            {
                ShowEmptyState = true;
                OnPropertyChanged(nameof(HasChildren));
                return;
            }

            // LoadOwnFamiliesAsync catches its own failures, so a problem there never stops the
            // children from loading.
            await LoadOwnFamiliesAsync();

            var members = await LoadWithTimeoutAsync(() => _familyService.GetMembersAsync(familyId));
            // The role check ignores case; when Members is null the list is empty and the empty
            // state is shown.
            var childMembers = members.Members?
                .Where(m => string.Equals(m.Role, "Child", StringComparison.OrdinalIgnoreCase))
                .ToList() ?? new List<MemberDetailsDTO>();

            // Cleared only after the member list has arrived, so a failed or timed-out request
            // leaves the earlier panels in place.
            ChildPanels.Clear();
            if (childMembers.Count == 0)
            {
                ShowEmptyState = true;
                ShowChildSwitcher = false;
                SelectedPanel = null;
                OnPropertyChanged(nameof(HasChildren));
                return;
            }

            // Each panel is added before it is populated, so it appears while its data loads;
            // children are populated one after another, never in parallel.
            foreach (var child in childMembers)
            {
                var panel = new ManagedChildPanel
                {
                    UserId = child.UserId,
                    Name = child.Name ?? string.Empty,
                    Initials = BuildInitials(child.Name)
                };
                ChildPanels.Add(panel);
                await PopulateChildPanelAsync(panel);
            }

            ShowEmptyState = false;
            ShowChildSwitcher = ChildPanels.Count > 1;
            OnPropertyChanged(nameof(HasChildren));
            // Selecting the first child also fills DisplayedFamilies and sets its cards' switch
            // buttons.
            SelectChild(ChildPanels[0]);
        }
        catch (Exception ex)
        {
            HasError = true;
            ErrorMessage = ex.Message;
            ShowEmptyState = false;
        }
        finally
        {
            IsLoading = false;
        }
    }

    [RelayCommand]
    public async Task RetryAsync() => await LoadAsync();

    [RelayCommand]
    public void SelectChild(ManagedChildPanel? panel)
    {
        if (panel is null)
        {
            return;
        }

        foreach (var item in ChildPanels)
        {
            item.IsSelected = (item == panel);
        }

        SelectedPanel = panel;
        RefreshDisplayedFamilies();
        SyncSwitchEnabledForPanel(panel);
    }

    private void RefreshDisplayedFamilies()
    {
        DisplayedFamilies.Clear();
        if (SelectedPanel is null)
        {
            return;
        }
        foreach (var family in SelectedPanel.Families)
        {
            DisplayedFamilies.Add(family);
        }
    }

    private async Task SyncPanelFromServerAsync(ManagedChildPanel panel)
    {
        await PopulateChildPanelAsync(panel);
    }

    /// <summary>
    /// Rebuilds a panel from the server: families first, then the pending request, which needs the
    /// cards to mark the target and reuse their rules, then the parent-role check, then the switch
    /// buttons. For two families with "Lakeside" active, DetailSubtitle becomes "Belongs to 2
    /// families · active in Lakeside".
    /// </summary>
    private async Task PopulateChildPanelAsync(ManagedChildPanel panel)
    {
        panel.Families.Clear();
        ClearApprovalCard(panel);
        // Reset to false so the panel's actions stay disabled until ConfirmParentRoleAsync
        // confirms the role again.
        panel.IsCurrentFamilyParentConfirmed = false;

        // A failed request gives an empty list, so the panel reads "Belongs to 0 families · active
        // in Unknown".
        var childFamilies = await LoadChildFamiliesSafe(panel.UserId);
        var activeChildFamilyName = childFamilies.FirstOrDefault(f => f.IsActive)?.Name ?? "Unknown";
        var childFamilyCount = childFamilies.Count;

        panel.ActiveFamilyName = activeChildFamilyName;
        panel.DetailSubtitle = $"Belongs to {childFamilyCount} {(childFamilyCount == 1 ? "family" : "families")} · active in {activeChildFamilyName}";
        panel.SummaryHeader = $"{panel.Name} • {childFamilyCount} {(childFamilyCount == 1 ? "family" : "families")} • Active: {activeChildFamilyName}";

        foreach (var family in childFamilies)
        {
            var card = new FamilyCardModel
            {
                FamilyId = family.Id,
                FamilyName = family.Name,
                IsActive = family.IsActive,
                IsPendingTarget = false,
                OwnerChildUserId = panel.UserId,
                OwnerChildName = panel.Name,
                SwitchButtonText = $"Switch {panel.Name} here"
            };

            if (family.RuleSummary is not null)
            {
                card.RuleSummary = MapRuleSummary(family.RuleSummary);
            }

            if (family.Parents is not null)
            {
                ApplyMembers(card, family);
            }

            panel.Families.Add(card);

            // Hydration starts only after the card is in the panel and is not awaited, so rules
            // and parent names may arrive after this method returns.
            if (family.RuleSummary is null)
            {
                _ = HydrateRuleSummaryAsync(card, panel.UserId, family.Id);
            }
            if (family.Parents is null)
            {
                _ = HydrateMembersAsync(card);
            }
        }

        await LoadPendingRequestForChildAsync(panel);
        await ConfirmParentRoleAsync(panel, childFamilies);
        SyncSwitchEnabledForPanel(panel);

        // DisplayedFamilies is a copy, so only the selected panel needs it rebuilt.
        if (panel == SelectedPanel)
        {
            RefreshDisplayedFamilies();
        }
    }

    [RelayCommand]
    private async Task ApproveSwitchAsync(ManagedChildPanel? panel)
    {
        if (panel?.PendingRequest is null)
        {
            return;
        }
        if (!panel.IsCurrentFamilyParentConfirmed || panel.IsActionInProgress)
        {
            return;
        }

        panel.IsActionInProgress = true;
        // Reapplying CanAct to the cards right after setting the flag keeps their switch buttons
        // in step with the running action.
        SyncSwitchEnabledForPanel(panel);
        ClearActionError();

        try
        {
            var request = panel.PendingRequest;
            await _requestService.ApproveAsync(panel.UserId, request.RequestId);
            // Other listeners are notified before the local reload. The same message also reaches
            // this instance's own handler, which skips this panel while the action runs.
            WeakReferenceMessenger.Default.Send(new FamilySwitchActionedMessage(request.RequestId, panel.UserId, "Approved", request.ToFamilyId));
            // The approval card is cleared locally before the reload, so it disappears even if the
            // reload shows nothing new.
            ClearApprovalCard(panel);
            panel.HasPendingRequest = false;
            await SyncPanelFromServerAsync(panel);
        }
        catch (RequestException ex) when (ex.HttpStatusCode == HttpStatusCode.Forbidden)
        {
            ActionErrorMessage = "You are not authorized to approve this request.";
        }
        catch (Exception ex)
        {
            ActionErrorMessage = ex.Message;
        }
        finally
        {
            // Runs on success and on failure, so the panel never stays locked after an error.
            panel.IsActionInProgress = false;
            SyncSwitchEnabledForPanel(panel);
        }
    }

    [RelayCommand]
    private async Task DenySwitchAsync(ManagedChildPanel? panel)
    {
        if (panel?.PendingRequest is null)
        {
            return;
        }
        if (!panel.IsCurrentFamilyParentConfirmed || panel.IsActionInProgress)
        {
            return;
        }

        panel.IsActionInProgress = true;
        SyncSwitchEnabledForPanel(panel);
        ClearActionError();

        try
        {
            var request = panel.PendingRequest;
            await _requestService.DenyAsync(panel.UserId, request.RequestId);
            WeakReferenceMessenger.Default.Send(new FamilySwitchActionedMessage(request.RequestId, panel.UserId, "Denied", request.ToFamilyId));
            ClearApprovalCard(panel);
            panel.HasPendingRequest = false;
            await SyncPanelFromServerAsync(panel);
        }
        catch (RequestException ex) when (ex.HttpStatusCode == HttpStatusCode.Forbidden)
        {
            ActionErrorMessage = "You are not authorized to deny this request.";
        }
        catch (Exception ex)
        {
            ActionErrorMessage = ex.Message;
        }
        finally
        {
            panel.IsActionInProgress = false;
            SyncSwitchEnabledForPanel(panel);
        }
    }

    [RelayCommand]
    private void BeginManualSwitch(FamilyCardModel? card)
    {
        if (card is null || string.IsNullOrWhiteSpace(card.FamilyId))
        {
            return;
        }

        var panel = ChildPanels.FirstOrDefault(p => p.UserId == card.OwnerChildUserId);
        if (panel is null)
        {
            return;
        }
        if (!panel.IsCurrentFamilyParentConfirmed || panel.IsActionInProgress)
        {
            return;
        }

        ManualSwitchPanel = panel;
        ManualSwitchTargetFamilyId = card.FamilyId;

        var currentFamily = panel.Families.FirstOrDefault(f => f.IsActive);
        ManualSwitchCurrentRules = currentFamily?.RuleSummary ?? new RuleSummary();
        ManualSwitchTargetRules = card.RuleSummary ?? new RuleSummary();
        ShowManualSwitchConfirmation = true;
    }

    [RelayCommand]
    private async Task ConfirmManualSwitchAsync()
    {
        var panel = ManualSwitchPanel;
        var targetFamilyId = ManualSwitchTargetFamilyId;
        if (panel is null || string.IsNullOrWhiteSpace(targetFamilyId))
        {
            return;
        }

        panel.IsActionInProgress = true;
        SyncSwitchEnabledForPanel(panel);
        ClearActionError();

        try
        {
            await _userService.SetChildActiveFamilyAsync(panel.UserId, targetFamilyId);
            // The message id is built from the child and the target; child "c1" and family "f2"
            // give "manual-c1-f2".
            WeakReferenceMessenger.Default.Send(new FamilySwitchActionedMessage($"manual-{panel.UserId}-{targetFamilyId}", panel.UserId, "Manual", targetFamilyId));
            // The dialog is closed in every outcome: here before the reload on success, and in
            // each catch on failure.
            CloseManualSwitchDialog();
            await SyncPanelFromServerAsync(panel);
        }
        catch (RequestException ex) when (ex.HttpStatusCode == HttpStatusCode.Forbidden)
        {
            ActionErrorMessage = "You are not authorized to switch this child's family.";
            CloseManualSwitchDialog();
        }
        catch (Exception ex)
        {
            ActionErrorMessage = ex.Message;
            CloseManualSwitchDialog();
        }
        finally
        {
            panel.IsActionInProgress = false;
            SyncSwitchEnabledForPanel(panel);
        }
    }

    [RelayCommand]
    private void CancelManualSwitch()
    {
        CloseManualSwitchDialog();
    }

    [RelayCommand]
    private async Task SwitchOwnFamilyAsync(string? familyId)
    {
        if (string.IsNullOrWhiteSpace(familyId))
        {
            return;
        }
        if (string.Equals(familyId, OwnActiveFamilyId, StringComparison.Ordinal))
        {
            return; // already active — nothing to do
        }
        if (IsActionInProgress)
        {
            return;
        }

        IsActionInProgress = true;
        ClearActionError();

        try
        {
            await _userService.SetActiveFamilyAsync(familyId);
            // Must finish before LoadAsync, which reads the family id from the current user
            // service.
            await _currentUserService.RefreshActiveFamilyAsync();
            await LoadAsync();
        }
        catch (RequestException ex) when (ex.HttpStatusCode == HttpStatusCode.Forbidden)
        {
            ActionErrorMessage = "You are not authorized to switch to this family.";
        }
        catch (Exception ex)
        {
            ActionErrorMessage = ex.Message;
        }
        finally
        {
            IsActionInProgress = false;
        }
    }

    [RelayCommand]
    private async Task CreateNewFamilyAsync(CreateFamilyDTO? request)
    {
        if (request is null || string.IsNullOrWhiteSpace(request.FamilyName))
        {
            return;
        }
        if (IsActionInProgress)
        {
            return;
        }

        IsActionInProgress = true;
        ClearActionError();

        try
        {
            var parentName = _currentUserService.GetUserName();
            await _familyService.CreateFamilyAsync(new CreateFamilyDTO
            {
                FirstName = string.IsNullOrWhiteSpace(parentName) ? "Parent" : parentName,
                FamilyName = request.FamilyName.Trim(),
                TimeZone = request.TimeZone,
            });
            await _currentUserService.RefreshActiveFamilyAsync();
            await LoadAsync();
        }
        catch (Exception ex)
        {
            ActionErrorMessage = ex.Message;
        }
        finally
        {
            IsActionInProgress = false;
        }
    }

    private async Task LoadOwnFamiliesAsync()
    {
        try
        {
            var families = await _userService.GetMyFamiliesAsync();
            OwnFamilies.Clear();
            foreach (var family in families)
            {
                OwnFamilies.Add(family);
            }
            ShowOwnFamilySwitcher = families.Count >= 2;

            var activeFamily = families.FirstOrDefault(f => f.IsActive);
            OwnActiveFamilyId = activeFamily?.Id;

            var parentName = _currentUserService.GetUserName();
            OwnParentName = string.IsNullOrWhiteSpace(parentName) ? "You" : parentName;
            OwnParentInitials = BuildInitials(OwnParentName);
            var firstName = OwnParentName.Split(' ', StringSplitOptions.RemoveEmptyEntries).FirstOrDefault() ?? OwnParentName;
            var activeFamilyName = activeFamily?.Name ?? "Unknown";
            OwnSummary = $"{firstName} belongs to {families.Count} {(families.Count == 1 ? "family" : "families")} · active in {activeFamilyName}";
        }
        catch
        {
            ShowOwnFamilySwitcher = false;
        }
    }

    private async Task LoadPendingRequestForChildAsync(ManagedChildPanel panel)
    {
        try
        {
            var pendingRequests = await _requestService.GetPendingAsync(panel.UserId);
            // Only the first pending request returned is shown, even when there are several.
            var activePending = pendingRequests.FirstOrDefault();
            if (activePending is not null)
            {
                panel.PendingRequest = activePending;
                panel.HasPendingRequest = true;
                var targetCard = panel.Families.FirstOrDefault(f => f.FamilyId == activePending.ToFamilyId);
                // Falls back to the raw family id when none of the child's cards matches the
                // target.
                panel.PendingTargetFamilyName = targetCard?.FamilyName ?? activePending.ToFamilyId;
                if (targetCard is not null)
                {
                    targetCard.IsPendingTarget = true;
                }
                await LoadApprovalCardRulesAsync(panel, activePending);
                panel.ShowApprovalCard = true;
            }
            else
            {
                ClearApprovalCard(panel);
                panel.HasPendingRequest = false;
            }
        }
        catch
        {
            ClearApprovalCard(panel);
            panel.HasPendingRequest = false;
        }
    }

    private async Task LoadApprovalCardRulesAsync(ManagedChildPanel panel, SwitchRequestDTO request)
    {
        var fromCard = panel.Families.FirstOrDefault(f => f.FamilyId == request.FromFamilyId);
        var toCard = panel.Families.FirstOrDefault(f => f.FamilyId == request.ToFamilyId);

        if (fromCard?.RuleSummary is not null && toCard?.RuleSummary is not null)
        {
            panel.CurrentFamilyRules = fromCard.RuleSummary;
            panel.TargetFamilyRules = toCard.RuleSummary;
            return;
        }

        try
        {
            var currentUsageLimits = await _settingsService.GetUsageLimitsAsync(panel.UserId, request.FromFamilyId);
            var currentBreakTimer = await _settingsService.GetBreakTimerSettingsAsync(request.FromFamilyId);
            var currentPolicyDay = await FamilyPolicyWeekdayResolver.ResolveAsync(_settingsService, request.FromFamilyId);
            panel.CurrentFamilyRules = fromCard?.RuleSummary ?? RuleSummaryFormatter.Format(currentUsageLimits, currentBreakTimer, currentPolicyDay);
        }
        catch
        {
            panel.CurrentFamilyRules = fromCard?.RuleSummary ?? new RuleSummary();
        }

        try
        {
            var targetUsageLimits = await _settingsService.GetUsageLimitsAsync(panel.UserId, request.ToFamilyId);
            var targetBreakTimer = await _settingsService.GetBreakTimerSettingsAsync(request.ToFamilyId);
            var targetPolicyDay = await FamilyPolicyWeekdayResolver.ResolveAsync(_settingsService, request.ToFamilyId);
            panel.TargetFamilyRules = toCard?.RuleSummary ?? RuleSummaryFormatter.Format(targetUsageLimits, targetBreakTimer, targetPolicyDay);
        }
        catch
        {
            panel.TargetFamilyRules = toCard?.RuleSummary ?? new RuleSummary();
        }
    }

    private async Task ConfirmParentRoleAsync(ManagedChildPanel panel, List<FamilyInfoDTO> childFamilies)
    {
        foreach (var family in childFamilies)
        {
            if (string.IsNullOrWhiteSpace(family.Id))
            {
                continue;
            }
            try
            {
                var role = await _userService.GetRoleInFamilyAsync(family.Id);
                if (role?.Role is not null &&
                    (string.Equals(role.Role, "Parent", StringComparison.OrdinalIgnoreCase) ||
                     string.Equals(role.Role, "FamilyAdmin", StringComparison.OrdinalIgnoreCase)))
                {
                    panel.IsCurrentFamilyParentConfirmed = true;
                    return;
                }
            }
            catch
            {
                // Try next family or fallback to false
            }
        }
        panel.IsCurrentFamilyParentConfirmed = false;
    }

    private static void ClearApprovalCard(ManagedChildPanel panel)
    {
        panel.PendingRequest = null;
        panel.PendingTargetFamilyName = null;
        panel.CurrentFamilyRules = null;
        panel.TargetFamilyRules = null;
        panel.ShowApprovalCard = false;
    }

    private void CloseManualSwitchDialog()
    {
        ShowManualSwitchConfirmation = false;
        ManualSwitchPanel = null;
        ManualSwitchTargetFamilyId = null;
        ManualSwitchCurrentRules = null;
        ManualSwitchTargetRules = null;
    }

    private void ClearActionError()
    {
        ActionErrorMessage = null;
        OnPropertyChanged(nameof(HasActionError));
    }

    private static void SyncSwitchEnabledForPanel(ManagedChildPanel panel)
    {
        foreach (var card in panel.Families)
        {
            card.IsSwitchEnabled = panel.CanAct;
        }
    }

    private static RuleSummary MapRuleSummary(AlriTra.Core.Services.DTO.V2.Family.FamilyRuleSummaryDTO dto)
    {
        return new RuleSummary
        {
            GameTime = string.IsNullOrWhiteSpace(dto.GameTime) ? "—" : dto.GameTime,
            ScreenTime = string.IsNullOrWhiteSpace(dto.ScreenTime) ? "—" : dto.ScreenTime,
            BreakCadence = string.IsNullOrWhiteSpace(dto.BreakCadence) ? "—" : dto.BreakCadence
        };
    }

    private static void ApplyMembers(FamilyCardModel card, FamilyInfoDTO family)
    {
        if (!string.IsNullOrWhiteSpace(family.HomeLabel))
        {
            card.HomeLabel = family.HomeLabel;
        }

        var parents = (family.Parents ?? [])
            .Where(p => !string.IsNullOrWhiteSpace(p.Name))
            .ToList();

        card.ParentMembers = parents.Count > 0 ? string.Join(", ", parents.Select(p => p.Name)) : "—";
        card.ParentAvatars.Clear();
        foreach (var parent in parents)
        {
            card.ParentAvatars.Add(ParentMemberModel.From(parent.Name, parent.Role));
        }

        card.UpdateMemberSummary();
        card.ParentPlaceholderVisibility = parents.Count > 0
            ? Microsoft.UI.Xaml.Visibility.Collapsed
            : Microsoft.UI.Xaml.Visibility.Visible;
    }

    private static string BuildInitials(string? name)
    {
        if (string.IsNullOrWhiteSpace(name))
        {
            return "?";
        }

        var split = name.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (split.Length >= 2)
        {
            return $"{char.ToUpperInvariant(split[0][0])}{char.ToUpperInvariant(split[1][0])}";
        }

        var token = split[0];
        return token.Length == 1 ? token.ToUpperInvariant() : token[..2].ToUpperInvariant();
    }

    private async Task<T> LoadWithTimeoutAsync<T>(Func<Task<T>> operation)
    {
        using var timeoutToken = new CancellationTokenSource(LoadTimeout);
        var operationTask = operation();
        var completedTask = await Task.WhenAny(operationTask, Task.Delay(Timeout.Infinite, timeoutToken.Token));
        if (completedTask != operationTask)
        {
            throw new TimeoutException("Loading data took too long. Please try again.");
        }

        return await operationTask;
    }

    private async Task<System.Collections.Generic.List<AlriTra.Core.Services.DTO.V2.Family.FamilyInfoDTO>> LoadChildFamiliesSafe(string childUserId)
    {
        try
        {
            return await _userService.GetChildFamiliesAsync(childUserId);
        }
        catch
        {
            return new System.Collections.Generic.List<AlriTra.Core.Services.DTO.V2.Family.FamilyInfoDTO>();
        }
    }

    private async Task HydrateRuleSummaryAsync(FamilyCardModel card, string childUserId, string familyId)
    {
        try
        {
            var usageLimits = await _settingsService.GetUsageLimitsAsync(childUserId, familyId);
            var breakTimer = await _settingsService.GetBreakTimerSettingsAsync(familyId);
            var policyDay = await FamilyPolicyWeekdayResolver.ResolveAsync(_settingsService, familyId);
            card.RuleSummary = RuleSummaryFormatter.Format(usageLimits, breakTimer, policyDay);
            if (SelectedPanel?.Families.Contains(card) == true)
            {
                RefreshDisplayedFamilies();
            }
        }
        catch
        {
            // Keep placeholders when hydration fails.
        }
    }

    private async Task HydrateMembersAsync(FamilyCardModel card)
    {
        try
        {
            var members = await _familyService.GetMembersAsync(card.FamilyId);
            if (members?.Members is null)
            {
                return;
            }

            var parents = members.Members
                .Where(m => m.Role == "Parent" || m.Role == "FamilyAdmin")
                .Where(m => !string.IsNullOrWhiteSpace(m.Name))
                .ToList();

            card.ParentMembers = parents.Count > 0 ? string.Join(", ", parents.Select(m => m.Name)) : "—";
            card.ParentAvatars.Clear();
            foreach (var parent in parents)
            {
                card.ParentAvatars.Add(ParentMemberModel.From(parent.Name, parent.Role));
            }
            card.UpdateMemberSummary();
            card.ParentPlaceholderVisibility = parents.Count > 0
                ? Microsoft.UI.Xaml.Visibility.Collapsed
                : Microsoft.UI.Xaml.Visibility.Visible;
            if (!string.IsNullOrWhiteSpace(members.FamilyName))
            {
                card.HomeLabel = members.FamilyName;
            }
        }
        catch
        {
            // Keep the initial family row even if hydration fails.
        }
    }
}
