/*
 * Backs one row of the scheduled-breaks list. It pairs a read-only view of a stored HouseRuleDTO
 * with an in-place editor that stages changes. FromRule, NewDraft and DraftCopyOf build rows, and
 * the constructor computes the summary texts and earliest start from the rule's windows once. The
 * editor keeps seven day toggles and a list of window drafts, and their change events all funnel
 * into RefreshEditorDerived, which recomputes notes and the header time and raises EditorChanged.
 * Per-day windows that share a clock range collapse into one draft on the way in. BuildWindowDtos
 * expands them again for each selected day on the way out.
 */
using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Core.Services.DTO.V2.Settings;

namespace AlriTra.Models;

/// <summary>
/// Parent breaks screen row: one scheduled break rule, its summary texts and its in-place editor state.
/// </summary>
public sealed partial class ScheduledBreakRow : ObservableObject
{
    /// <summary>
    /// Display names of every preset, in the order ScheduledBreakPresets.All lists them;
    /// OnEditKindChanged maps a chosen name back to its preset by exact ordinal match.
    /// </summary>
    public static IReadOnlyList<string> KindOptions { get; } = ScheduledBreakPresets.All
        .Select(p => p.DisplayName)
        .ToList();

    /// <summary>
    /// Monday-first week order used for chips, toggles, day descriptions and day lists; ChipLabels
    /// and DayButtonLabels are index-aligned with it, so all three arrays must stay the same length
    /// and order.
    /// </summary>
    public static readonly DayOfWeek[] WeekOrder =
    [
        DayOfWeek.Monday,
        DayOfWeek.Tuesday,
        DayOfWeek.Wednesday,
        DayOfWeek.Thursday,
        DayOfWeek.Friday,
        DayOfWeek.Saturday,
        DayOfWeek.Sunday
    ];

    private static readonly string[] ChipLabels = ["M", "T", "W", "T", "F", "S", "S"];
    private static readonly string[] DayButtonLabels = ["Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun"];
    /// <summary>
    /// Used by Classify and MatchPreset to recognise a Monday–Friday selection, and by
    /// ApplyDayPreset to fill one.
    /// </summary>
    private static readonly DayOfWeek[] WeekdaysOnly =
    [
        DayOfWeek.Monday,
        DayOfWeek.Tuesday,
        DayOfWeek.Wednesday,
        DayOfWeek.Thursday,
        DayOfWeek.Friday
    ];
    private static readonly DayOfWeek[] WeekendOnly = [DayOfWeek.Saturday, DayOfWeek.Sunday];

    /// <summary>True only on the placeholder row created by the + add button — it stays out of the
    /// schedule until it has been saved.</summary>
    public bool IsNew { get; private init; }

    /// <summary>
    /// Takes the resolved day set alongside the raw windows because the windows may be "Everyday"
    /// entries that the summary texts need expanded to seven days.
    /// </summary>
    private ScheduledBreakRow(
        HouseRuleDTO rule,
        string iconGlyph,
        ScheduledBreakRecurrence recurrence,
        IReadOnlyList<ScheduledBreakDayChip> dayChips,
        IReadOnlyList<ScheduledTimeWindowDTO> windows,
        HashSet<DayOfWeek> days)
    {
        Rule = rule;
        IconGlyph = iconGlyph;
        Recurrence = recurrence;
        DayChips = dayChips;

        // Duplicate clock ranges are collapsed first, so two windows Monday 12:00–13:00 and
        // Tuesday 12:00–13:00 count as one window in every text below.
        IReadOnlyList<ScheduledTimeWindowDTO> parsedWindows = DistinctWindows(windows);
        TimeRangeText = BuildTimeRangeText(parsedWindows);
        MetaText = BuildMetaText(parsedWindows, days, rule);
        Summary = parsedWindows.Count == 0
            ? "No time window set"
            : TimeRangeText + " · " + DescribeDays(days);
        // With no windows this is int.MaxValue rather than 0; a start that fails to parse counts
        // as 0.
        EarliestStartMinutes = parsedWindows.Count == 0
            ? int.MaxValue
            : parsedWindows.Min(w => AllowedHourWindow.TryParse(w.Start) ?? 0);
        // Must run last in construction: it creates the day toggles and hooks the window
        // collection that the editor methods depend on.
        BuildEditorCollections();
    }

    public HouseRuleDTO Rule { get; }
    public string Title => string.IsNullOrWhiteSpace(Rule.Title)
        ? "Break"
        : Rule.Title;
    public string Summary { get; }
    public string TimeRangeText { get; }
    public string MetaText { get; }
    public int EarliestStartMinutes { get; }
    public string IconGlyph { get; }
    public bool Enabled => Rule.Enabled;
    public ScheduledBreakRecurrence Recurrence { get; }
    public IReadOnlyList<ScheduledBreakDayChip> DayChips { get; }

    /// <summary>
    /// A missing Parameters or ScheduledInterruption yields an empty window list, which gives an
    /// empty day set, SpecificDays recurrence and "No time window set" texts.
    /// </summary>
    public static ScheduledBreakRow FromRule(HouseRuleDTO rule)
    {
        List<ScheduledTimeWindowDTO> windows = rule.Parameters?.ScheduledInterruption?.Windows ?? [];
        HashSet<DayOfWeek> days = ResolveDays(windows);
        return new ScheduledBreakRow(
            rule,
            ResolveGlyph(rule.Title),
            Classify(days),
            BuildChips(days),
            windows,
            days);
    }

    /// <summary>
    /// An unknown key falls back to the preset keyed "Other", which must exist or the
    /// null-forgiving access fails.
    /// </summary>
    public static ScheduledBreakRow NewDraft(string presetKey)
    {
        ScheduledBreakPresets.BreakPreset preset = ScheduledBreakPresets.FindByKey(presetKey)
            ?? ScheduledBreakPresets.FindByKey("Other")!;
        var rule = new HouseRuleDTO
        {
            Title = preset.Title,
            Enabled = true
        };
        HashSet<DayOfWeek> allDays = new();
        foreach (DayOfWeek day in WeekOrder)
        {
            allDays.Add(day);
        }

        // The draft starts with no stored windows and all seven days; IsExpanded is set so the
        // editor card opens straight away.
        ScheduledBreakRow row = new(
            rule,
            ResolveGlyph(preset.Title),
            ScheduledBreakRecurrence.EveryDay,
            BuildChips(allDays),
            [],
            new HashSet<DayOfWeek>(WeekOrder))
        {
            IsNew = true,
            IsExpanded = true
        };
        // Seeding here is what fills the editor: with no stored windows it selects all days and
        // adds one window at the preset's start and end.
        row.SeedEditor();
        return row;
    }

    /// <summary>
    /// The copy begins as a NewDraft for the source's matching preset and then overwrites title,
    /// days, windows and reminder from the source's stored rule, not from its unsaved editor state.
    /// </summary>
    public static ScheduledBreakRow DraftCopyOf(ScheduledBreakRow source)
    {
        string presetKey = (ScheduledBreakPresets.FindByTitle(source.Rule.Title)
            ?? ScheduledBreakPresets.FindByKey("Other")!).Key;

        ScheduledBreakRow row = NewDraft(presetKey);
        row.EditTitle = source.Title + " copy";
        // If the source has no stored windows, SavedDays is empty and every day toggle ends up
        // unselected.
        row.ApplyDays(source.SavedDays().ToArray());

        IReadOnlyList<ScheduledTimeWindowDTO> savedWindows = source.SavedWindows();
        // Only replaces the preset's seeded window when the source actually has stored windows;
        // otherwise the preset window stays.
        if (savedWindows.Count > 0)
        {
            row.ClearWindowDrafts();
            foreach (ScheduledTimeWindowDTO window in savedWindows)
            {
                row.AddWindowDraft(new ScheduledBreakWindowDraft(
                    TimeOnlyStringJsonConverter.Normalize(window.Start),
                    TimeOnlyStringJsonConverter.Normalize(window.End)));
            }
        }

        row.EditReminderMinutes = source.Rule.Parameters?.ScheduledInterruption?.ReminderMinutesBefore ?? 0;
        row.RefreshEditorDerived();
        return row;
    }

    // ---- editor state ----

    public event EventHandler? EditorChanged;

    /// <summary>
    /// Toggling editing changes which header texts and buttons apply, so every dependent flag is
    /// notified along with it.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HeaderTime))]
    [NotifyPropertyChangedFor(nameof(HeaderSummary))]
    [NotifyPropertyChangedFor(nameof(IsEditorVisible))]
    [NotifyPropertyChangedFor(nameof(ShowsRowActionButtons))]
    [NotifyPropertyChangedFor(nameof(ShowsEnabledToggle))]
    [NotifyPropertyChangedFor(nameof(ShowsExpandToggle))]
    private bool _isEditing;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsCollapsed))]
    [NotifyPropertyChangedFor(nameof(ChevronGlyph))]
    [NotifyPropertyChangedFor(nameof(IsEditorVisible))]
    [NotifyPropertyChangedFor(nameof(ShowsRowActionButtons))]
    [NotifyPropertyChangedFor(nameof(ShowsEnabledToggle))]
    [NotifyPropertyChangedFor(nameof(ExpandToggleLabel))]
    private bool _isExpanded;

    // ---- derived presentation flags ----

    /// <summary>The summary strip doubles as the expander.</summary>
    public bool IsCollapsed => !IsExpanded;
    public string ChevronGlyph => IsExpanded
        ? "\uE70E"
        : "\uE70D";
    public string ExpandToggleLabel => IsExpanded
        ? (IsEditing
            ? "Hide the editor"
            : "Collapse break")
        : (IsEditing
            ? "Show the editor"
            : "Expand break");
    public bool IsEditorVisible => IsEditing && IsExpanded;
    /// <summary>Per-row action buttons: shown only while the card is open, never while its editor is.</summary>
    public bool ShowsRowActionButtons => IsExpanded && !IsNew && !IsEditing;
    /// <summary>The add-card placeholder has no schedule to switch off.</summary>
    public bool ShowsEnabledToggle => !IsNew;
    /// <summary>The expander toggle stays out of the add-card placeholder unless it is editing.</summary>
    public bool ShowsExpandToggle => !IsNew || IsEditing;
    /// <summary>
    /// These three flags drive the preset buttons' selected look; None leaves all three false.
    /// </summary>
    public bool IsEveryDayPreset => EditDayPreset == ScheduledBreakDayPreset.EveryDay;
    public bool IsWeekdaysPreset => EditDayPreset == ScheduledBreakDayPreset.Weekdays;
    public bool IsWeekendPreset => EditDayPreset == ScheduledBreakDayPreset.Weekend;
    public bool HasEditError => !string.IsNullOrEmpty(EditError);

    public string HeaderTitle => IsNew
        ? (string.IsNullOrWhiteSpace(EditTitle)
            ? "New break"
            : EditTitle)
        : Title;

    /// <summary>
    /// While editing, the header follows the staged windows instead of the stored TimeRangeText,
    /// showing a dash when no window exists.
    /// </summary>
    public string HeaderTime => IsEditing
        ? (string.IsNullOrEmpty(EditTimeSummary)
            ? "—"
            : EditTimeSummary)
        : TimeRangeText;

    public string HeaderSummary => IsEditing
        ? "Editing"
        : (IsNew
            ? "Not saved yet"
            : MetaText);

    /// <summary>
    /// A new row's glyph follows the title being typed; an existing row keeps the glyph chosen from
    /// its stored title.
    /// </summary>
    public string HeaderGlyph => IsNew
        ? ResolveGlyph(EditTitle)
        : IconGlyph;

    public bool IsExistingRow => !IsNew;

    /// <summary>Stored break's rule id; empty when the rule has none yet.</summary>
    public string PreviewRuleId => Rule.Id ?? string.Empty;

    // ---- editable state ----

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsEveryDayPreset))]
    [NotifyPropertyChangedFor(nameof(IsWeekdaysPreset))]
    [NotifyPropertyChangedFor(nameof(IsWeekendPreset))]
    private ScheduledBreakDayPreset _editDayPreset;

    public ObservableCollection<ScheduledBreakDayToggle> EditDays { get; } = new();

    /// <summary>Every contiguous window the break covers in one day — a break can interrupt more
    /// than once.</summary>
    public ObservableCollection<ScheduledBreakWindowDraft> EditWindows { get; } = new();

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HeaderTime))]
    private string _editTimeSummary = string.Empty;

    [ObservableProperty]
    private string _editConsequenceText = string.Empty;

    [ObservableProperty]
    private double _editReminderMinutes;

    [ObservableProperty]
    private ScheduleDayLane? _previewLane;

    [ObservableProperty]
    private string _previewDayLabel = string.Empty;

    [ObservableProperty]
    private string _previewAllowedText = string.Empty;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasEditError))]
    private string _editError = string.Empty;

    [ObservableProperty]
    private string _editKind = string.Empty;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HeaderTitle))]
    [NotifyPropertyChangedFor(nameof(HeaderGlyph))]
    private string _editTitle = string.Empty;

    /// <summary>
    /// Choosing a kind sets the title to the preset's title, and only on a new row with at least
    /// one window also moves the first window to the preset's times; existing rows keep their
    /// windows. During NewDraft seeding this runs while EditWindows is still empty, so it returns
    /// before touching windows.
    /// </summary>
    partial void OnEditKindChanged(string value)
    {
        ScheduledBreakPresets.BreakPreset? preset = ScheduledBreakPresets.All
            .FirstOrDefault(p => string.Equals(p.DisplayName, value, StringComparison.Ordinal));
        if (preset is null)
        {
            return;
        }

        EditTitle = preset.Title;
        if (!IsNew || EditWindows.Count == 0)
        {
            return;
        }

        EditWindows[0].From = preset.Start;
        EditWindows[0].To = preset.End;
    }

    /// <summary>
    /// The reminder is not part of RefreshEditorDerived, so its change raises EditorChanged
    /// directly.
    /// </summary>
    partial void OnEditReminderMinutesChanged(double value)
    {
        EditorChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Builds one toggle per WeekOrder day, pairing the long button label and the one-letter chip
    /// label by index.
    /// </summary>
    private void BuildEditorCollections()
    {
        for (int i = 0; i < WeekOrder.Length; i++)
        {
            var day = new ScheduledBreakDayToggle(WeekOrder[i], DayButtonLabels[i], ChipLabels[i]);
            day.PropertyChanged += OnDayToggleChanged;
            EditDays.Add(day);
        }

        // Any add, remove or clear of window drafts recomputes the derived editor texts.
        EditWindows.CollectionChanged += (_, _) => RefreshEditorDerived();
    }

    /// <summary>
    /// Only selection changes matter. When a toggle changes by hand the preset is re-matched at
    /// once; during ApplyDays the matching is deferred until all seven toggles are set.
    /// </summary>
    private void OnDayToggleChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(ScheduledBreakDayToggle.IsSelected))
        {
            return;
        }

        if (!_applyingPreset)
        {
            EditDayPreset = MatchPreset(SelectedDays());
        }

        RefreshEditorDerived();
    }

    /// <summary>
    /// Listens to each draft's From and To, subscribed in AddWindowDraft and removed when the draft
    /// leaves the list.
    /// </summary>
    private void OnWindowDraftChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(ScheduledBreakWindowDraft.From) or nameof(ScheduledBreakWindowDraft.To))
        {
            RefreshEditorDerived();
        }
    }

    /// <summary>
    /// Set only inside ApplyDays so the per-toggle handler does not re-match the preset on each of
    /// the seven intermediate selections, for example a passing state with Saturday cleared but
    /// Monday not yet set.
    /// </summary>
    private bool _applyingPreset;

    /// <summary>
    /// Resets the editor from the stored rule. EditKind is set before EditTitle so the title the
    /// kind change writes is then replaced by the rule's own title when it has one.
    /// </summary>
    public void SeedEditor()
    {
        List<ScheduledTimeWindowDTO> windows = Rule.Parameters?.ScheduledInterruption?.Windows ?? [];
        ScheduledBreakPresets.BreakPreset preset = ScheduledBreakPresets.FindByTitle(Rule.Title)
            ?? ScheduledBreakPresets.FindByKey("Other")!;

        EditKind = preset.DisplayName;
        EditTitle = string.IsNullOrWhiteSpace(Rule.Title) ? preset.Title : Rule.Title;

        // A rule with no windows opens with every day selected rather than none.
        HashSet<DayOfWeek> days = windows.Count == 0
            ? new HashSet<DayOfWeek>(WeekOrder)
            : ResolveDays(windows);
        ApplyDays(days);

        ClearWindowDrafts();
        // Drafts are added in start-time order, one per distinct clock range.
        foreach (ScheduledTimeWindowDTO window in DistinctWindows(windows))
        {
            AddWindowDraft(new ScheduledBreakWindowDraft(
                TimeOnlyStringJsonConverter.Normalize(window.Start),
                TimeOnlyStringJsonConverter.Normalize(window.End)));
        }

        if (EditWindows.Count == 0)
        {
            AddWindowDraft(new ScheduledBreakWindowDraft(preset.Start, preset.End));
        }

        EditReminderMinutes = Rule.Parameters?.ScheduledInterruption?.ReminderMinutesBefore ?? 0;
        EditError = string.Empty;
        RefreshEditorDerived();
    }

    /// <summary>
    /// The finally block clears the flag even if a toggle handler throws, so later hand edits still
    /// re-match the preset.
    /// </summary>
    private void ApplyDays(IReadOnlyCollection<DayOfWeek> days)
    {
        _applyingPreset = true;
        try
        {
            foreach (ScheduledBreakDayToggle toggle in EditDays)
            {
                toggle.IsSelected = days.Contains(toggle.Day);
            }
        }
        finally
        {
            _applyingPreset = false;
        }

        EditDayPreset = MatchPreset(SelectedDays());
    }

    /// <summary>Preset buttons overwrite whatever the picker holds — one tap instead of seven.</summary>
    public void ApplyDayPreset(ScheduledBreakDayPreset preset)
    {
        // None and any other value select the whole week.
        DayOfWeek[] days = preset switch
        {
            ScheduledBreakDayPreset.EveryDay => WeekOrder,
            ScheduledBreakDayPreset.Weekdays => WeekdaysOnly,
            ScheduledBreakDayPreset.Weekend => WeekendOnly,
            _ => WeekOrder
        };

        ApplyDays(new HashSet<DayOfWeek>(days));
        // ApplyDays does not raise EditorChanged on its own once the preset is matched, so the
        // notes are refreshed here after the preset is set.
        RefreshEditorDerived();
    }

    /// <summary>Add-window button: copies the last window, 12:00 to 13:00 the first time around.</summary>
    public void AddWindowDraft()
    {
        // Clone copies the last draft's times, so a new window starts identical to the previous
        // one until edited.
        ScheduledBreakWindowDraft? last = EditWindows.LastOrDefault();
        AddWindowDraft(last is null
            ? new ScheduledBreakWindowDraft("12:00", "13:00")
            : last.Clone());
    }

    /// <summary>
    /// Subscribes before adding so the new draft's later time edits are tracked; the add itself
    /// also triggers the collection handler.
    /// </summary>
    private void AddWindowDraft(ScheduledBreakWindowDraft draft)
    {
        draft.PropertyChanged += OnWindowDraftChanged;
        EditWindows.Add(draft);
        RefreshEditorDerived();
    }

    /// <summary>
    /// Removal is refused while one draft or fewer remains, so the editor always keeps at least one
    /// window through this path.
    /// </summary>
    public void RemoveWindowDraft(ScheduledBreakWindowDraft draft)
    {
        if (EditWindows.Count <= 1)
        {
            return;
        }

        draft.PropertyChanged -= OnWindowDraftChanged;
        EditWindows.Remove(draft);
        RefreshEditorDerived();
    }

    /// <summary>
    /// Unsubscribes every draft before clearing so discarded drafts can no longer trigger
    /// refreshes; Clear itself fires the collection handler once.
    /// </summary>
    private void ClearWindowDrafts()
    {
        foreach (ScheduledBreakWindowDraft draft in EditWindows)
        {
            draft.PropertyChanged -= OnWindowDraftChanged;
        }

        EditWindows.Clear();
    }

    /// <summary>Recomputes the per-window notes and the collapsed strip label from the staged edit
    /// state — every editor change funnels through here.</summary>
    private void RefreshEditorDerived()
    {
        // Every window note shares the same day phrase, since days apply to all windows alike.
        // With Mon–Fri picked and a 90-minute window the note reads "Weekdays · 1 h 30 m".
        string dayPhrase = DescribeDays(SelectedDays());
        foreach (ScheduledBreakWindowDraft draft in EditWindows)
        {
            draft.CanRemove = EditWindows.Count > 1;
            draft.Note = dayPhrase + " · " + FormatDuration(draft.DurationMinutes);
        }

        // One window shows its RangeText; three windows show the first window's RangeText followed
        // by " +2".
        EditTimeSummary = EditWindows.Count switch
        {
            0 => string.Empty,
            1 => EditWindows[0].RangeText,
            _ => $"{EditWindows[0].RangeText} +{EditWindows.Count - 1}"
        };
        EditorChanged?.Invoke(this, EventArgs.Empty);
    }

    /// <summary>
    /// Returned in WeekOrder order, Monday first, because EditDays was built in that order.
    /// </summary>
    public IReadOnlyList<DayOfWeek> SelectedDayList()
    {
        return EditDays
            .Where(d => d.IsSelected)
            .Select(d => d.Day)
            .ToList();
    }

    private HashSet<DayOfWeek> SelectedDays()
    {
        HashSet<DayOfWeek> days = new();
        foreach (DayOfWeek day in SelectedDayList())
        {
            days.Add(day);
        }

        return days;
    }

    /// <summary>
    /// Checks run in order and stop at the first failure, whose message lands in EditError: no
    /// windows, then no days, then a window whose From and To text are identical. The last check
    /// compares the raw text ordinally, not normalized times.
    /// </summary>
    public bool ValidateEditor()
    {
        if (EditWindows.Count == 0)
        {
            EditError = "Add at least one time window.";
            return false;
        }

        if (!EditDays.Any(d => d.IsSelected))
        {
            EditError = "Pick at least one day.";
            return false;
        }

        foreach (ScheduledBreakWindowDraft draft in EditWindows)
        {
            if (string.Equals(draft.From, draft.To, StringComparison.Ordinal))
            {
                EditError = $"{draft.From} starts and ends at the same time.";
                return false;
            }
        }

        EditError = string.Empty;
        return true;
    }

    /// <summary>
    /// A blank or whitespace title becomes "Custom break"; otherwise surrounding spaces are
    /// trimmed.
    /// </summary>
    public string ResolvedEditTitle
    {
        get
        {
            if (!string.IsNullOrWhiteSpace(EditTitle))
            {
                return EditTitle.Trim();
            }

            return "Custom break";
        }
    }

    /// <summary>
    /// NaN, zero or negative values mean no reminder. Math.Round rounds halves to even, so 2.5
    /// gives 2 and 3.5 gives 4.
    /// </summary>
    public int? ResolvedReminderMinutes
    {
        get
        {
            if (!double.IsNaN(EditReminderMinutes) && EditReminderMinutes > 0)
            {
                return (int)Math.Round(EditReminderMinutes);
            }

            return null;
        }
    }

    /// <summary>One everyday window per draft when all seven days are picked, otherwise one window
    /// per draft and selected day.</summary>
    public IReadOnlyList<ScheduledTimeWindowDTO> BuildWindowDtos()
    {
        // Seven selected days is the only case that writes "Everyday" entries.
        IReadOnlyList<DayOfWeek> selectedDays = SelectedDayList();
        bool everyday = selectedDays.Count == WeekOrder.Length;

        List<ScheduledTimeWindowDTO> windows = [];
        foreach (ScheduledBreakWindowDraft draft in EditWindows)
        {
            string start = TimeOnlyStringJsonConverter.Normalize(draft.From);
            string end = TimeOnlyStringJsonConverter.Normalize(draft.To);
            if (everyday)
            {
                windows.Add(new ScheduledTimeWindowDTO { Day = "Everyday", Start = start, End = end });
                continue;
            }

            // Order is draft first, then day. Two drafts with Monday and Wednesday selected give
            // four entries: draft 1 Monday, draft 1 Wednesday, draft 2 Monday, draft 2 Wednesday.
            foreach (DayOfWeek day in selectedDays)
            {
                windows.Add(new ScheduledTimeWindowDTO
                {
                    Day = day.ToString(),
                    Start = start,
                    End = end
                });
            }
        }

        return windows;
    }

    /// <summary>
    /// "Everyday" matches in any case and adds all seven days. Other Day strings are parsed
    /// case-insensitively as DayOfWeek names, and any that fail to parse are skipped.
    /// </summary>
    private static HashSet<DayOfWeek> ResolveDays(IReadOnlyList<ScheduledTimeWindowDTO> windows)
    {
        HashSet<DayOfWeek> days = new();
        foreach (ScheduledTimeWindowDTO window in windows)
        {
            if (string.Equals(window.Day, "Everyday", StringComparison.OrdinalIgnoreCase))
            {
                foreach (DayOfWeek day in WeekOrder)
                {
                    days.Add(day);
                }
            }
            else if (Enum.TryParse(window.Day, true, out DayOfWeek day))
            {
                days.Add(day);
            }
        }

        return days;
    }

    /// <summary>Distinct start+end windows in time order — per-day windows that carry the same clock
    /// range read as one window.</summary>
    private static IReadOnlyList<ScheduledTimeWindowDTO> DistinctWindows(
        IReadOnlyList<ScheduledTimeWindowDTO> windows)
    {
        // Grouping uses normalized times so "9:00" and "09:00" can land in one group; the first
        // window of each group is kept, and unparsable starts sort as 0.
        return windows
            .GroupBy(w => (
                TimeOnlyStringJsonConverter.Normalize(w.Start),
                TimeOnlyStringJsonConverter.Normalize(w.End)))
            .Select(group => group.First())
            .OrderBy(w => AllowedHourWindow.TryParse(w.Start) ?? 0)
            .ToList();
    }

    /// <summary>
    /// Reads the stored rule, not the editor toggles, so unsaved day changes do not show here.
    /// </summary>
    public IReadOnlyList<DayOfWeek> SavedDays()
    {
        return ResolveDays(Rule.Parameters?.ScheduledInterruption?.Windows ?? []).ToArray();
    }

    public IReadOnlyList<ScheduledTimeWindowDTO> SavedWindows()
    {
        return DistinctWindows(Rule.Parameters?.ScheduledInterruption?.Windows ?? []);
    }

    /// <summary>
    /// Unlike MatchPreset this has no weekend case, so Saturday plus Sunday classifies as
    /// SpecificDays.
    /// </summary>
    private static ScheduledBreakRecurrence Classify(HashSet<DayOfWeek> days)
    {
        if (days.Count == WeekOrder.Length)
        {
            return ScheduledBreakRecurrence.EveryDay;
        }

        // The count check plus containment means exactly Monday to Friday; adding Saturday makes
        // six days and fails the count.
        if (days.Count == WeekdaysOnly.Length && WeekdaysOnly.All(days.Contains))
        {
            return ScheduledBreakRecurrence.Weekdays;
        }

        return ScheduledBreakRecurrence.SpecificDays;
    }

    private static ScheduledBreakDayPreset MatchPreset(HashSet<DayOfWeek> days)
    {
        if (days.Count == WeekOrder.Length)
        {
            return ScheduledBreakDayPreset.EveryDay;
        }

        if (days.Count == WeekdaysOnly.Length && WeekdaysOnly.All(days.Contains))
        {
            return ScheduledBreakDayPreset.Weekdays;
        }

        if (days.Count == WeekendOnly.Length && WeekendOnly.All(days.Contains))
        {
            return ScheduledBreakDayPreset.Weekend;
        }

        return ScheduledBreakDayPreset.None;
    }

    /// <summary>
    /// One chip per WeekOrder day, marked filled when that day is in the set.
    /// </summary>
    private static IReadOnlyList<ScheduledBreakDayChip> BuildChips(HashSet<DayOfWeek> days)
    {
        return WeekOrder
            .Select((day, index) => new ScheduledBreakDayChip(ChipLabels[index], days.Contains(day)))
            .ToList();
    }

    /// <summary>
    /// Only the first window is shown, which after DistinctWindows is the one with the earliest
    /// start; MetaText reports how many windows there are.
    /// </summary>
    private static string BuildTimeRangeText(IReadOnlyList<ScheduledTimeWindowDTO> windows)
    {
        if (windows.Count == 0)
        {
            return "—";
        }

        ScheduledTimeWindowDTO first = windows[0];
        return first.Start + " – " + first.End;
    }

    /// <summary>
    /// Joins the parts with " · ". Mon–Fri, two windows, one of them 22:00–06:00, and a 10-minute
    /// reminder give "Weekdays · 2 time windows · crosses midnight · remind 10 min before".
    /// </summary>
    private static string BuildMetaText(
        IReadOnlyList<ScheduledTimeWindowDTO> windows,
        HashSet<DayOfWeek> days,
        HouseRuleDTO rule)
    {
        if (windows.Count == 0)
        {
            return "No time window set";
        }

        List<string> parts = [DescribeDays(days)];
        if (windows.Count > 1)
        {
            parts.Add($"{windows.Count} time windows");
        }

        if (windows.Any(CrossesMidnight))
        {
            parts.Add("crosses midnight");
        }

        int? reminder = rule.Parameters?.ScheduledInterruption?.ReminderMinutesBefore;
        if (reminder.HasValue && reminder.Value > 0)
        {
            parts.Add($"remind {reminder} min before");
        }

        return string.Join(" · ", parts);
    }

    /// <summary>
    /// An end at or before the start counts as crossing, so 22:00–06:00 does, and so does a window
    /// whose start and end are equal.
    /// </summary>
    private static bool CrossesMidnight(ScheduledTimeWindowDTO window)
    {
        int start = AllowedHourWindow.TryParse(window.Start) ?? 0;
        int end = AllowedHourWindow.TryParse(window.End) ?? 0;
        return end <= start;
    }

    /// <summary>
    /// Sets that are neither every day nor weekdays list three-letter names in week order. Saturday
    /// and Sunday give "Sat, Sun", and an empty set gives "No days set".
    /// </summary>
    private static string DescribeDays(HashSet<DayOfWeek> days)
    {
        ScheduledBreakRecurrence recurrence = Classify(days);
        return recurrence switch
        {
            ScheduledBreakRecurrence.EveryDay => "Every day",
            ScheduledBreakRecurrence.Weekdays => "Weekdays",
            _ => days.Count == 0
                ? "No days set"
                : string.Join(", ", WeekOrder.Where(days.Contains).Select(d => d.ToString()[..3]))
        };
    }

    /// <summary>
    /// Splits into whole hours and leftover minutes. 95 gives "1 h 35 m", 60 gives "1 h", 45 gives
    /// "45 m", and zero or negative gives "0 m".
    /// </summary>
    public static string FormatDuration(int totalMinutes)
    {
        if (totalMinutes <= 0)
        {
            return "0 m";
        }

        int hours = totalMinutes / 60;
        int minutes = totalMinutes % 60;
        if (hours == 0)
        {
            return $"{minutes} m";
        }

        return minutes == 0
            ? $"{hours} h"
            : $"{hours} h {minutes} m";
    }

    /// <summary>Glyph shown against a preset title, so meal/bedtime/homework read apart at a glance.</summary>
    public static string GlyphFor(string title) => ResolveGlyph(title);

    /// <summary>
    /// The glyph is chosen by the preset key found for the title, so a title matching no preset, or
    /// a preset outside these four keys, gets the default glyph.
    /// </summary>
    private static string ResolveGlyph(string title) => ScheduledBreakPresets.FindByTitle(title)?.Key switch
    {
        "Lunch" or "Dinner" => "\uEC32",
        "Homework" => "\uE82D",
        "Bedtime" => "\uE72E",
        _ => "\uE710"
    };
}
