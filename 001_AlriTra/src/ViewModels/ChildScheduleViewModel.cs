using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Services;
using AlriTra.Core.Services.DTO.V2.Settings;
using AlriTra.Core.Services.DTO.V2.SchedulePresets;
using AlriTra.Core.Services.Time;
using FluentValidation.Results;
using AlriTra.Helpers.Extensions;
using AlriTra.Models;
using AlriTra.Models.SchedulePresets;
using AlriTra.ViewModels;
using Microsoft.UI.Windowing;
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Threading.Tasks;
using WinRT.Interop;

namespace AlriTra.ViewModels
{
    public partial class ChildScheduleViewModel : ObservableObject, INavigationAware
    {
        /// <summary>
        /// These strings name the enforcement modes that DescribeEnforcement compares against.
        /// </summary>
        private const string EnforcementWarning = "Warning";
        private const string EnforcementForceShutdown = "ForceShutdown";

        private readonly ISettingsServiceV2 _settingsServiceV2;
        private readonly ITimeBankService _timeBankService;
        private readonly IFamilyServiceV2 _familyServiceV2;
        private readonly IFamilyFeaturesService _familyFeaturesService;
        private readonly ISchedulePresetService _schedulePresetService;
        private readonly ILocalSettingsService _localSettingsService;
        private readonly IScheduledInterruptionRuntimeCache _scheduledInterruptionRuntimeCache;
        private readonly ICurrentUserService _currentUserService;
        private readonly INavigationService _navigationService;
        private readonly IUsageSettingsService _usageSettingsService;
        private readonly IUsageServiceV2 _usageServiceV2;
        private readonly IScheduledInterruptionService _scheduledInterruptionService;
        private readonly IOfflineOwningDayStore _offlineOwningDayStore;
        private readonly ISystemTimeZoneDetector _timeZoneDetector;
        private readonly Microsoft.Extensions.Logging.ILogger<ChildScheduleViewModel> _logger;
        /// <summary>
        /// Null means no family time-zone source has been recorded.
        /// </summary>
        private System.Nullable<FamilyPolicyTimeZoneSource> _familyTimeZoneSource;
        private FamilyMemberCard? _card;
        private string _familyId = string.Empty;
        private AlriTra.Core.Services.DTO.V2.Settings.UsageLimitsDTO? _savedLimits;
        private AlriTra.Core.Services.DTO.V2.Settings.UpdateBreakTimerSettingsDTO? _lastBreakSettings;
        private bool _isInitializingBreakReminders;
        /// <summary>
        /// Set while the page is being filled from saved values.
        /// </summary>
        private bool _isPopulating;
        private System.Threading.CancellationTokenSource? _scheduleToastCancellationTokenSource;

        [ObservableProperty]
        [NotifyPropertyChangedFor(nameof(IsScheduleEditingEnabled), nameof(ShowScheduleActions), nameof(IsBreakReminderEditorVisible), nameof(ShowChildPageNavigator), nameof(ShowBreakTimerInBreaksTab))]
        private bool _isChildMode;
        [ObservableProperty] private bool _isLoading;
        [ObservableProperty] private bool _hasUnsavedChanges;
        [ObservableProperty] private bool _hasError;
        [ObservableProperty] private string _errorMessage = string.Empty;
        [ObservableProperty] private bool _hasTimeBankSummaryError;
        [ObservableProperty] private bool _timeBankUnavailable;
        [ObservableProperty] private bool _isPresetScheduleEnabled;
        [ObservableProperty] private bool _breakRemindersEnabled;
        [ObservableProperty] private bool _hasBreakRemindersError;
        [ObservableProperty] [NotifyPropertyChangedFor(nameof(HasDraftBreak))] private ScheduledBreakRow? _draftBreak;
        [ObservableProperty] [NotifyPropertyChangedFor(nameof(HasScheduledBreaks))] private int _scheduledBreakCount;
        [ObservableProperty]
        private bool _isScheduleToastVisible;
        [ObservableProperty] private bool _isBreakTimerExpanded;
        // The weekly allowance feeds both unsaved-change detection and save validation — it has no
        // `DayScheduleItem`, so it lives on the view model.
        [ObservableProperty] [NotifyPropertyChangedFor(nameof(IsValid), nameof(CanSave), nameof(HasWeeklyAllowanceError))] private bool _weeklyAllowanceEnabled;
        [ObservableProperty] private bool _allowedHoursEnabled;
        [ObservableProperty] [NotifyPropertyChangedFor(nameof(IsValid), nameof(CanSave), nameof(HasWeeklyAllowanceError), nameof(WeeklyScreenOption))] private int _weeklyScreenMinutes;
        [ObservableProperty] [NotifyPropertyChangedFor(nameof(IsValid), nameof(CanSave), nameof(HasWeeklyAllowanceError), nameof(WeeklyGameOption))] private int _weeklyGameMinutes;
        /// <summary>
        /// The three tab flags are derived from this single value, so exactly one tab reads as
        /// selected.
        /// </summary>
        [ObservableProperty] [NotifyPropertyChangedFor(nameof(IsLimitsTabSelected), nameof(IsAllowedHoursTabSelected), nameof(IsBreaksTabSelected))] private RulesTab _selectedRulesTab = RulesTab.Limits;
        [ObservableProperty] private int _unsavedChangeCount;

        // Header summary: where today stands.
        [ObservableProperty] private double _todayScreenProgress;
        [ObservableProperty] private double _todayGameProgress;
        [ObservableProperty] private bool _hasNextBreak;
        [ObservableProperty] private bool _hasScheduleConflicts;
        private ScheduleConflictFix? _conflictFix;
        // Guards against re-entrant week refreshes.
        private bool _refreshingWeek;
        // The family's weekday in its own time zone.
        [ObservableProperty] private System.DayOfWeek? _policyToday;

        // Family page header time card: the family's wall clock, kept current by a timer.
        [ObservableProperty] private bool _hasFamilyTimeZone;
        private Microsoft.UI.Xaml.DispatcherTimer? _clockTimer;

        // Unconfigured time-zone nudge: shown while the family has no zone on record.
        [ObservableProperty] private bool _showUnconfiguredTimeZoneNudge;
        [ObservableProperty] [NotifyPropertyChangedFor(nameof(CanSetDetectedTimeZone))] private bool _hasDetectedTimeZone;
        [ObservableProperty] [NotifyPropertyChangedFor(nameof(CanSetDetectedTimeZone))] private bool _isSavingFamilyTimeZone;
        [ObservableProperty] private bool _canEditFamilyTimeZone;

        // The selected family's current wall-clock minutes.
        [ObservableProperty] private int _familyNowMinutes;

        public FamilyMemberCard? MemberCard => _card;

        public INavigationService NavigationServiceInstance => _navigationService;

        public bool HasDraftBreak => DraftBreak is not null;

        /// <summary>Opens or closes the Break Timer editor.</summary>
        [RelayCommand]
        private void ToggleBreakTimerEditor() => IsBreakTimerExpanded = !IsBreakTimerExpanded;

        /// <summary>Opens the chosen rules tab.</summary>
        [RelayCommand]
        private void SelectRulesTab(RulesTab tab) => SelectedRulesTab = tab;

        /// <summary>
        /// Begins composing a new scheduled break. Only one editor is open at a time; any other
        /// editor collapses first.
        /// </summary>
        public void StartNewBreak(string presetKey)
        {
            // Collapsing first keeps to the rule that only one break editor is open at a time. It
            // also drops any earlier draft before the new one replaces it.
            CollapseOpenEditors();
            var draft = ScheduledBreakRow.NewDraft(presetKey);
            draft.IsEditing = true;
            DraftBreak = draft;
        }

        /// <summary>
        /// Opens a saved break for editing, collapsing whatever editor is already open. The row is
        /// expanded, and the week cards and the editor preview refresh on open.
        /// </summary>
        public void BeginEditBreak(ScheduledBreakRow row)
        {
            CollapseOpenEditors();
            // The editor is seeded before the row is marked as editing, so the open editor starts
            // from the saved rule's values.
            row.SeedEditor();
            SetBreakExpanded(row, true);
            row.IsEditing = true;
            // The week cards refresh only after IsEditing is set, so they reflect the row now
            // being edited.
            RefreshWeekOverview();
            RefreshEditorPreview(row);
        }

        /// <summary>
        /// Abandons an edit. The draft is discarded; a saved break closes and the week cards refresh.
        /// </summary>
        public void CancelEditBreak(ScheduledBreakRow row)
        {
            row.IsEditing = false;
            row.EditError = string.Empty;
            // A draft was never saved, so dropping it is enough. A saved break stays in the list
            // and only the week cards need redrawing.
            if (row == DraftBreak)
            {
                DraftBreak = null;
            }
            else
            {
                RefreshWeekOverview();
            }
        }

        /// <summary>
        /// Saves the row's open editor — the draft through its create path, a saved break through
        /// update. Validation happens before any of that.
        /// </summary>
        public async Task SaveBreakEditAsync(ScheduledBreakRow row)
        {
            // An invalid editor stops here without calling any service. The row keeps its error
            // and stays open.
            if (!row.ValidateEditor())
            {
                return;
            }

            var windows = row.BuildWindowDtos();
            if (row.IsNew)
            {
                var created = await CreateScheduledBreakAsync(row.ResolvedEditTitle, windows, row.ResolvedReminderMinutes);
                // The draft is kept when creation fails, so the parent's input is not lost and can
                // be retried.
                if (created)
                {
                    DraftBreak = null;
                }
            }
            else
            {
                var updated = await UpdateScheduledBreakAsync(row.Rule, row.ResolvedEditTitle, windows, row.ResolvedReminderMinutes);
                // The editor stays open when the update fails, so the edits remain for another
                // attempt.
                if (updated)
                {
                    row.IsEditing = false;
                }
            }
        }

        /// <summary>
        /// Opens a new draft copied from the row. The source stays untouched.
        /// </summary>
        public void DuplicateBreak(ScheduledBreakRow row)
        {
            CollapseOpenEditors();
            var draft = ScheduledBreakRow.DraftCopyOf(row);
            draft.IsEditing = true;
            DraftBreak = draft;
        }

        /// <summary>
        /// Closes whatever editor is open before another opens and discards the draft.
        /// </summary>
        private void CollapseOpenEditors()
        {
            // Each row is already closed here, so the draft's own flag is never reset before the
            // draft is dropped below.
            foreach (var row in ScheduledBreakRows.Where(r => r.IsEditing))
            {
                row.IsEditing = false;
            }

            DraftBreak = null;
        }

        /// <summary>The break row whose inline editor is currently open, if any.</summary>
        public ScheduledBreakRow? OpenEditorRow => DraftBreak ?? ScheduledBreakRows.FirstOrDefault(r => r.IsEditing);

        /// <summary>
        /// Sets the row's expansion and remembers it by rule id so it survives a refresh.
        /// </summary>
        public void SetBreakExpanded(ScheduledBreakRow row, bool expanded)
        {
            row.IsExpanded = expanded;
            // A row without a rule id can't be matched again after a refresh, so its expansion is
            // set on the row but not remembered.
            if (string.IsNullOrEmpty(row.Rule.Id))
            {
                return;
            }

            if (expanded)
            {
                _expandedBreakIds.Add(row.Rule.Id);
            }
            else
            {
                _expandedBreakIds.Remove(row.Rule.Id);
            }
        }

        /// <summary>Flips the row's expansion.</summary>
        public void ToggleBreakExpanded(ScheduledBreakRow row)
        {
            SetBreakExpanded(row, !row.IsExpanded);
        }

        /// <summary>
        /// Kept as the inverse of HasNoScheduledBreaks, which RefreshScheduledBreaks sets from the
        /// rule count.
        /// </summary>
        public bool HasScheduledBreaks => !HasNoScheduledBreaks;

        /// <summary>Rebuilds the break rows from the rules, ordered by earliest start and then title,
        /// and refreshes the summaries that depend on them.</summary>
        private void RefreshScheduledBreaks()
        {
            // Clearing and rebuilding replaces every row object. A row's expansion survives only
            // through _expandedBreakIds, and an editing state is not carried over.
            ScheduledBreakRows.Clear();
            var rows = ScheduledInterruptionRules
                .Select(ScheduledBreakRow.FromRule)
                .OrderBy(r => r.EarliestStartMinutes)
                .ThenBy(r => r.Title, StringComparer.CurrentCultureIgnoreCase);
            foreach (var row in rows)
            {
                // Each rebuilt row gets its own EditorChanged subscription. The cleared rows are
                // not unsubscribed here.
                row.EditorChanged += OnBreakEditorChanged;
                row.IsExpanded = !string.IsNullOrEmpty(row.Rule.Id) && _expandedBreakIds.Contains(row.Rule.Id);
                ScheduledBreakRows.Add(row);
            }

            // The count comes from the rules rather than the rows, and the empty flag is derived
            // from that count.
            ScheduledBreakCount = ScheduledInterruptionRules.Count;
            HasNoScheduledBreaks = ScheduledBreakCount == 0;
            // The dependent summaries are refreshed after the rows and count are settled, so they
            // read the new list.
            RefreshEnforcementSummary();
            RefreshNextBreak();
            RefreshWeekOverview();
        }

        /// <summary>
        /// The time choices offered by the break editor's pickers.
        /// </summary>
        public IReadOnlyList<string> ScheduledBreakTimeOptions => DayScheduleItem.TimeWindowOptions;

        /// <summary>
        /// In child mode the page is a read-only mirror, so editing and the schedule actions are
        /// hidden. Only the child's break reminder editor is shown.
        /// </summary>
        public bool IsScheduleEditingEnabled => !IsChildMode;

        public bool ShowScheduleActions => !IsChildMode;

        public bool IsBreakReminderEditorVisible => IsChildMode;

        /// <summary>The Break Timer is editable on every page.</summary>
        public bool IsBreakTimerEditable => true;

        public bool ShowBreakTimerInBreaksTab => !IsChildMode;

        /// <summary>
        /// A start offset of zero or less reads as "from the start". For example, 5, 30 and 0 give
        /// "A 5 min break every 30 min of play, from the start."
        /// </summary>
        public string BreakTimerSummaryText => string.Concat(
            $"A {BreakDurationMinutes} min break every {BreakFrequencyMinutes} min of play, ",
            BreakStartAfterMinutes <= 0 ? "from the start." : $"starting {BreakStartAfterMinutes} min in.");

        public bool ShowChildPageNavigator => !IsChildMode;

        public bool HasScheduleToastDetail => !string.IsNullOrWhiteSpace(ScheduleToastDetail);

        /// <summary>
        /// The weekly allowance's enforcement described for the Limits summary.
        /// </summary>
        public string WeeklyEnforcementText => DescribeEnforcement(WeeklyAllowanceEnabled, WeeklyEnforcement);

        /// <summary>
        /// The daily limits' enforcement described for the Limits summary.
        /// </summary>
        public string DailyEnforcementText => DescribeEnforcement(DailyLimitsEnabled, DailyEnforcement);

        /// <summary>
        /// The allowed hours' enforcement described for the Allowed-hours summary.
        /// </summary>
        public string AllowedHoursEnforcementText => DescribeEnforcement(AllowedHoursEnabled, AllowedHoursEnforcement);

        /// <summary>
        /// The hint shown with the Break Timer, naming the child when known.
        /// </summary>
        public string BreakTimerChildHintText => string.IsNullOrWhiteSpace(ChildName)
            ? "Your child can adjust these on their own schedule page."
            : ChildName + " can adjust these on their own schedule page.";

        /// <summary>
        /// The weekly allowance's screen-time choices.
        /// </summary>
        public IReadOnlyList<WeeklyAllowanceOption> WeeklyScreenOptions => _weeklyScreenOptions;

        /// <summary>The weekly allowance's game-time choices.</summary>
        public IReadOnlyList<WeeklyAllowanceOption> WeeklyGameOptions => _weeklyGameOptions;

        /// <summary>The weekly screen allowance as the option whose value is bound — the pickable selection.
        /// Setting one writes its minutes into the bound <see cref="WeeklyScreenMinutes"/>.</summary>
        public WeeklyAllowanceOption WeeklyScreenOption
        {
            // Falls back to the first option when the bound minutes match no choice, so the picker
            // always shows a selection. This assumes the option list is never empty, or indexing
            // throws.
            get => _weeklyScreenOptions.FirstOrDefault(o => o.Minutes == WeeklyScreenMinutes) ?? _weeklyScreenOptions[0];
            set
            {
                // Writing only on a real change avoids a redundant property-changed cycle when the
                // picker echoes back the option it was just given. A null selection from the
                // control is ignored rather than clearing the minutes.
                if (value is not null && value.Minutes != WeeklyScreenMinutes)
                {
                    WeeklyScreenMinutes = value.Minutes;
                }
            }
        }

        /// <summary>The weekly game allowance as the option whose value is bound — the pickable selection.
        /// Setting one writes its minutes into the bound <see cref="WeeklyGameMinutes"/>.</summary>
        public WeeklyAllowanceOption WeeklyGameOption
        {
            // Falls back to the first game option when the bound minutes match no choice. Like the
            // screen list, the game option list must not be empty.
            get => _weeklyGameOptions.FirstOrDefault(o => o.Minutes == WeeklyGameMinutes) ?? _weeklyGameOptions[0];
            set
            {
                // Null is ignored and an unchanged value is skipped, so the picker's echo doesn't
                // raise the change notifications for WeeklyGameMinutes again.
                if (value is not null && value.Minutes != WeeklyGameMinutes)
                {
                    WeeklyGameMinutes = value.Minutes;
                }
            }
        }

        /// <summary>
        /// The weekly allowance makes no sense when the game budget exceeds the screen budget. Always true
        /// while the weekly allowance is off; flags a bad pairing when it is on.
        /// </summary>
        public bool IsWeeklyAllowanceValid => !WeeklyAllowanceEnabled || WeeklyGameMinutes <= 0
            || (WeeklyScreenMinutes > 0 && WeeklyGameMinutes <= WeeklyScreenMinutes);

        public bool HasWeeklyAllowanceError => !IsWeeklyAllowanceValid;

        /// <summary>The rules surface's three tabs, one open at a time.</summary>
        public bool IsLimitsTabSelected => SelectedRulesTab == RulesTab.Limits;
        public bool IsAllowedHoursTabSelected => SelectedRulesTab == RulesTab.AllowedHours;
        public bool IsBreaksTabSelected => SelectedRulesTab == RulesTab.Breaks;

        /// <summary>
        /// Every day's game limit fits within its screen limit, and the weekly allowance is valid.
        /// </summary>
        public bool IsValid => Days.All(d => d.GameTimeLimitMinutes <= d.ScreenTimeLimitMinutes) && IsWeeklyAllowanceValid;

        /// <summary>
        /// Saving needs both a pending change and a valid state, so an invalid edit can't be saved
        /// and an untouched page can't be saved either.
        /// </summary>
        public bool CanSave => HasUnsavedChanges && IsValid;
    }
}
