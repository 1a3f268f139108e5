/*
 * Holds bindable state for one managed child's panel: display text, a pending switch request,
 * current and target family rule summaries, and the child's families. Generated properties raise
 * change notifications, and the computed flags are re-notified whenever a source field changes.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Core.Models.Family;
using AlriTra.Core.Services.DTO.V2.Family;

namespace AlriTra.Models;

public partial class ManagedChildPanel : ObservableObject
{
    [ObservableProperty]
    private bool _isSelected;

    [ObservableProperty]
    private string _initials = string.Empty;

    [ObservableProperty]
    private string _activeFamilyName = string.Empty;

    [ObservableProperty]
    private string _detailSubtitle = string.Empty;

    [ObservableProperty]
    private string _summaryHeader = string.Empty;

    [ObservableProperty]
    private SwitchRequestDTO? _pendingRequest;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ShowNoPendingInfo))]
    private bool _showApprovalCard;

    [ObservableProperty]
    private string? _pendingTargetFamilyName;

    [ObservableProperty]
    private RuleSummary _currentFamilyRules;

    [ObservableProperty]
    private RuleSummary _targetFamilyRules;

    [ObservableProperty]
    private bool _hasPendingRequest;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanAct))]
    private bool _isCurrentFamilyParentConfirmed;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanAct))]
    private bool _isActionInProgress;

    public bool ShowNoPendingInfo => !ShowApprovalCard;

    /// <summary>
    /// True only if the parent is confirmed and no action is running; confirmed while an action
    /// runs gives false.
    /// </summary>
    public bool CanAct => IsCurrentFamilyParentConfirmed && !IsActionInProgress;

    public string UserId { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    /// <summary>
    /// Get-only, so bindings keep one collection instance; update it by adding or removing items.
    /// </summary>
    public ObservableCollection<FamilyCardModel> Families { get; } = new();
}
