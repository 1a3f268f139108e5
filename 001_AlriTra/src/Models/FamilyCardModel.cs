/*
 * Holds the bindable state of one family card. The CommunityToolkit source generator turns each
 * [ObservableProperty] field into a property that raises change notifications. EnforcedOnText is
 * computed from IsActive and OwnerChildName, and the two partial change hooks re-raise its
 * notification. Changing ParentAvatars does not refresh the summary texts by itself, so callers
 * must invoke UpdateMemberSummary afterwards.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Core.Models.Family;
using Microsoft.UI.Xaml;
using System.Collections.ObjectModel;
using System.Linq;
using WinRT;

namespace AlriTra.Models
{
    public partial class FamilyCardModel : ObservableObject
    {
        [ObservableProperty] private string _familyId = string.Empty;
        [ObservableProperty] private string _familyName = string.Empty;
        [ObservableProperty] private string _ownerChildUserId = string.Empty;
        [ObservableProperty] private string _ownerChildName = string.Empty;
        [ObservableProperty] private string _switchButtonText = "Switch here";
        [ObservableProperty] private bool _isSwitchEnabled = true;
        [ObservableProperty] private string _homeLabel = string.Empty;
        [ObservableProperty] private string _parentMembers = string.Empty;
        [ObservableProperty] private RuleSummary _ruleSummary;
        [ObservableProperty] private bool _isActive;
        [ObservableProperty] private bool _isPendingTarget;
        [ObservableProperty] private bool _isDimmed;
        [ObservableProperty] private object? _actionContent;

        /// <summary>
        /// All four visibility flags start Collapsed, so no action button or caption shows until a
        /// caller sets one.
        /// </summary>
        [ObservableProperty] private Visibility _showRequestAction = Visibility.Collapsed;
        [ObservableProperty] private Visibility _showCancelAction = Visibility.Collapsed;
        [ObservableProperty] private Visibility _showActiveCaption = Visibility.Collapsed;
        [ObservableProperty] private Visibility _showBlockedCaption = Visibility.Collapsed;

        // Member avatar row
        public ObservableCollection<ParentMemberModel> ParentAvatars { get; } = new();
        [ObservableProperty] private string _memberCountText = string.Empty; // e.g. "3 parents"
        [ObservableProperty] private string _memberLine = string.Empty; // e.g. "Alice · Mom  ·  Bob · Dad"
        [ObservableProperty] private Visibility _parentPlaceholderVisibility = Visibility.Visible;

        /// <summary>
        /// Empty while inactive; an active card whose OwnerChildName is N reads "Enforced on N's
        /// devices now".
        /// </summary>
        public string EnforcedOnText => IsActive
            ? (string.IsNullOrWhiteSpace(OwnerChildName)
                ? "Rules enforced on your devices now"
                : "Enforced on " + OwnerChildName + "'s devices now")
            : string.Empty;

        /// <summary>
        /// These hooks are needed because the computed property has no backing field, so bindings
        /// would otherwise never see it change.
        /// </summary>
        partial void OnOwnerChildNameChanged(string value) => OnPropertyChanged(nameof(EnforcedOnText));
        partial void OnIsActiveChanged(bool value) => OnPropertyChanged(nameof(EnforcedOnText));

        /// <summary>
        /// Rebuilds MemberCountText and MemberLine from the current ParentAvatars collection.
        /// Call this whenever ParentAvatars is modified.
        /// </summary>
        public void UpdateMemberSummary()
        {
            // A count of 0 gives an empty string, 1 gives "1 parent", and 3 gives "3 parents".
            MemberCountText = ParentAvatars.Count switch
            {
                0 => string.Empty,
                1 => "1 parent",
                _ => $"{ParentAvatars.Count} parents"
            };
            // Blank roles are dropped, so Ann/Mom plus Ben with no role gives "Ann · Mom  ·  Ben";
            // an empty collection gives an empty string.
            MemberLine = string.Join("  ·  ", ParentAvatars.Select(p =>
                string.IsNullOrWhiteSpace(p.Role) ? p.Name : p.Name + " · " + p.Role));
        }
    }
}
