using System.Net;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Helpers.Time;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.V2.ChoreRewards;
using AlriTra.Core.Services.DTO.V2.Family;
using AlriTra.Core.Services.DTO.V2.Subscription;
using AlriTra.Models;
using Microsoft.Extensions.Logging;

namespace AlriTra.Services;

/// <summary>
/// Loads the Rewards/Quests family snapshot: the child cards plus the detail of
/// the children to show. Approvals still in flight for the committing process are
/// dropped from the reload so a pending card never sits beside its own Approved one.
/// </summary>
public sealed class QuestDataLoader : IQuestDataLoader
{
    // Feature key of the quest toggle (time_bank_rewards_enabled) — raw string to
    // avoid coupling the client DTO to a catalog constant.
    private const string ChoreRewardsEnabledKey = "time_bank_rewards_enabled";

    private readonly IFamilyServiceV2 _familyService;
    private readonly ICurrentUserService _currentUserService;
    private readonly IFamilyFeaturesService _familyFeaturesService;
    private readonly IChoreRewardsService _choreRewardsService;
    private readonly ITimeBankService _timeBankService;
    private readonly IApprovalCommitQueue _approvalQueue;
    private readonly TimeProvider _timeProvider;
    private readonly ISettingsServiceV2 _settingsService;

    public QuestDataLoader(
        IFamilyServiceV2 familyService,
        ICurrentUserService currentUserService,
        IFamilyFeaturesService familyFeaturesService,
        IChoreRewardsService choreRewardsService,
        ITimeBankService timeBankService,
        IApprovalCommitQueue approvalQueue,
        TimeProvider timeProvider,
        ISettingsServiceV2 settingsService = null)
    {
        _familyService = familyService;
        _currentUserService = currentUserService;
        _familyFeaturesService = familyFeaturesService;
        _choreRewardsService = choreRewardsService;
        _timeBankService = timeBankService;
        _approvalQueue = approvalQueue;
        _timeProvider = timeProvider;
        _settingsService = settingsService;
    }

    /// <inheritdoc />
    public async Task<QuestFamilySnapshot> LoadAsync(
        string onlyChildUserId = null,
        CancellationToken cancellationToken = default)
    {
        var family = await _familyService.GetFamilyAsync();
        if (family is null)
        {
            return null;
        }

        var isChildMode = _currentUserService.IsChild();

        // Only members with the Child role become child cards; a null member list yields an empty
        // list instead of throwing.
        var members = family.ToFamilyData().Members
            ?.Where(m => m.Role == FamilyRole.Child)
            .ToList()
            ?? new List<Core.Models.Family.FamilyMember>();

        // Cards are built with zero balances because real balances come from the per-child groups;
        // the upgrade path returns these cards unchanged.
        var parentCards = members
            .Select(m => FamilyMemberCard.Create(m, 0, 0, 0, 0))
            .ToList();

        var policyDayTask = FamilyPolicyDayResolver.ResolveAsync(
            _settingsService,
            family.Id,
            utcNow: _timeProvider.GetUtcNow().UtcDateTime);

        if (!await IsQuestsEnabledAsync(family.Id))
        {
            return new QuestFamilySnapshot
            {
                FamilyId = family.Id,
                IsChildMode = isChildMode,
                ShowUpgrade = true,
                PolicyDay = await policyDayTask,
                ChildCards = parentCards,
                Children = Array.Empty<ChoreRewardChildGroup>(),
            };
        }

        IEnumerable<Core.Models.Family.FamilyMember> childrenToLoad;
        if (isChildMode)
        {
            var currentChildUserId = _currentUserService.GetFamilyMemberUserId();
            // If the current child's id is blank, no member matches and the snapshot has no child
            // groups rather than every child.
            childrenToLoad = members.Where(m =>
                !string.IsNullOrWhiteSpace(currentChildUserId) && m.UserId == currentChildUserId);
        }
        else
        {
            // A blank onlyChildUserId loads every member; an id that matches no member loads none.
            childrenToLoad = !string.IsNullOrWhiteSpace(onlyChildUserId)
                ? members.Where((m) => m.UserId == onlyChildUserId)
                : members;
        }

        // Task.WhenAll keeps the groups in the same order as childrenToLoad.
        var childGroups = await Task.WhenAll(childrenToLoad.Select(m => LoadChildAsync(family.Id, m.UserId, m.Name, cancellationToken)));

        return new QuestFamilySnapshot
        {
            FamilyId = family.Id,
            IsChildMode = isChildMode,
            ShowUpgrade = false,
            PolicyDay = await policyDayTask,
            ChildCards = parentCards,
            Children = childGroups,
        };
    }

    /// <summary>
    /// Loads one child's chores + time-bank balances (used by the dashboard detail).
    /// </summary>
    public async Task<ChoreRewardChildGroup> LoadChildAsync(
        string familyId,
        string childUserId,
        string childName,
        CancellationToken cancellationToken = default)
    {
        var choresTask = _choreRewardsService.GetChoresAsync(childUserId, familyId, null);
        var balancesTask = _timeBankService.GetBalancesAsync(childUserId, familyId);
        var progressTask = LoadProgressAsync(childUserId, familyId);
        // The three requests run concurrently; only a progress failure is absorbed, so a chores or
        // balances failure still fails this child and, through Task.WhenAll in LoadAsync, the
        // whole snapshot.
        await Task.WhenAll(choresTask, balancesTask, progressTask);

        var balances = (await balancesTask).Balances;

        var chores = (await choresTask)
            .Where(dto => !_approvalQueue.IsQueued(dto.Id))
            .Select(dto => ChoreRewardItem.FromDTO(dto, childName));

        return new ChoreRewardChildGroup
        {
            UserId = childUserId,
            Name = childName,
            ScreenTimeBalanceMinutes = balances.ScreenTime,
            GameTimeBalanceMinutes = balances.GameTime,
            ScreenTimeThisWeekMinutes = balances.ScreenTimeThisWeek,
            GameTimeThisWeekMinutes = balances.GameTimeThisWeek,
            Progress = await progressTask,
            Chores = new System.Collections.ObjectModel.ObservableCollection<ChoreRewardItem>(chores),
        };
    }

    /// <inheritdoc />
    public async Task<int> LoadPendingCountAsync(CancellationToken cancellationToken = default)
    {
        // A child session gets 0 without any network call.
        if (_currentUserService.IsChild())
        {
            // Only consulted in parent mode (the title-bar badge).
            return 0;
        }

        var family = await _familyService.GetFamilyAsync();
        // A missing family or a disabled feature both give 0, so the badge hides instead of
        // erroring.
        if (family is null || !await IsQuestsEnabledAsync(family.Id))
        {
            return 0;
        }

        var childIds = family.ToFamilyData().Members
            ?.Where(m => m.Role == FamilyRole.Child)
            .Select(m => m.UserId)
            .ToList() ?? new List<string>();

        // One per-child pending call (the only pending-scoped API), summed.
        var lists = await Task.WhenAll(
            childIds.Select(id => _choreRewardsService.GetChoresAsync(id, family.Id, "PendingApproval")));

        return lists
            .SelectMany(chores => chores)
            .Where(dto => !_approvalQueue.IsQueued(dto.Id))
            .Count();
    }

    /// <summary>
    /// The child's quest progress — loud failures are planned, hence <c>null</c>
    /// (no bar) rather than a toast over the rest of the detail.
    /// </summary>
    private async Task<QuestProgressDTO> LoadProgressAsync(string childUserId, string familyId)
    {
        try
        {
            // Any exception, including cancellation, becomes null, which means no progress bar
            // rather than a failed detail.
            return await _choreRewardsService.GetProgressAsync(childUserId, familyId);
        }
        catch
        {
            return null;
        }
    }

    /// <summary>
    /// Whether the quests feature (the reward toggle) is on for the family, read
    /// from the family-features gate. Only an explicit <c>false</c> turns it off;
    /// an absent feature or value counts as on.
    /// Server-gate 403/entitlement_missing means "off" — the upsell replaces the
    /// integration chrome instead of failing the refresh. Any other failure counts
    /// as "on".
    /// </summary>
    private async Task<bool> IsQuestsEnabledAsync(string familyId)
    {
        try
        {
            var featuresResponse = await _familyFeaturesService.GetFamilyFeaturesAsync(familyId);
            var feature = featuresResponse?.Features
                ?.FirstOrDefault(f => string.Equals(f.FeatureKey, ChoreRewardsEnabledKey, StringComparison.OrdinalIgnoreCase));
            // Matching is case-insensitive and only an explicit false disables quests; a null
            // response, missing feature or null BoolValue all yield true.
            return feature?.BoolValue != false;
        }
        catch (RequestException ex) when (
            string.Equals(ex.ErrorCode, "entitlement_missing", StringComparison.OrdinalIgnoreCase) ||
            ex.HttpStatusCode == HttpStatusCode.Forbidden)
        {
            return false;
        }
        catch
        {
            // Every other failure, such as a timeout or 5xx, keeps quests on, so a flaky features
            // endpoint never hides the view behind an upgrade prompt.
            return true;
        }
    }
}
