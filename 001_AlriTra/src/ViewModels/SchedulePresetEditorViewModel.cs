using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Services.DTO.V2.SchedulePresets;
using AlriTra.Core.Services.DTO.V2.Settings;
using AlriTra.Models;
using AlriTra.Models.SchedulePresets;
using Microsoft.Extensions.Logging;

namespace AlriTra.ViewModels;

/// <summary>
/// Drives the preset editor - the create / edit flow for both kinds of preset.
/// </summary>
/// <remarks>
/// <para>
/// One editor, two surfaces: a daily preset carries a single day ("This day"),
/// a weekly preset carries the whole 7-day set and the three weekly controls.
/// The day strip is not used here - a preset's days are a reusable shape, not a
/// dated commitment, so every cell is always present.
/// </para>
/// </remarks>
public partial class SchedulePresetEditorViewModel : ObservableObject, INavigationAware
{
    /// <summary>
    /// The empty string is the editor's "Keep". ToWire sends it as null.
    /// </summary>
    public const string EnforcementKeep = "";
    public const string EnforcementWarning = "Warning";
    public const string EnforcementForceShutdown = "ForceShutdown";

    private const int NameMaxLength = 80;
    private const int DescriptionMaxLength = 160;

    private readonly ISchedulePresetService _presetService;
    private readonly IFamilyServiceV2 _familyServiceV2;
    private readonly IFamilyFeaturesService _familyFeaturesService;
    private readonly ICurrentUserService _currentUserService;
    private readonly INavigationService _navigationService;
    private readonly ILogger<SchedulePresetEditorViewModel> _logger;

    /// <summary>The family's daily presets - a weekly slot picks from these presets specifically.</summary>
    private readonly System.Collections.Generic.List<DailySchedulePresetDTO> _availableDailyPresets = new();

    private string? _familyId;

    /// <summary>
    /// Until OnNavigatedTo runs, the editor behaves as a blank weekly create.
    /// </summary>
    private PresetEditorRequest _request = PresetEditorRequest.CreateWeekly();

    /// <summary>True while a draft is being rebuilt from a loaded preset.</summary>
    /// <remarks>
    /// Property writes made then are not user edits: the bindings otherwise flag the editor Dirty simply
    /// for carrying a loaded preset's values, and the Back guard then asks to discard changes on a preset
    /// the user never touched.
    /// </remarks>
    private bool _isLoadingDraft;

    /// <summary>
    /// The loaded preset's per-control enable state, kept aside because the wire form is nullable and the
    /// Switch property collapses null to a plain value. Both DTOs are nullable on the wire (the Flutter app
    /// writes null for "inherit"), so collapsing them would re-write every untouched control as an explicit
    /// value on save.
    /// </summary>
    private bool? _loadedAllowedHoursEnabled;

    private bool? _loadedDailyLimitEnabled;

    /// <summary>True once the user toggles the preset's AllowedHoursEnabled in this editor.</summary>
    private bool _allowedHoursEnabledTouched;

    /// <summary>True once the user toggles the preset's DailyLimitEnabled in this editor.</summary>
    private bool _dailyLimitEnabledTouched;

    /// <summary>
    /// Whether the loaded weekly preset defined a weekly allowance at all. A preset that never had one saves
    /// as null, so the Flutter app keeps enforcing its own family weekly allowance rather than this
    /// create-time default.
    /// </summary>
    private bool _loadedWeeklyAllowance;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanSave))]
    private bool _isLoading;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasLoadError))]
    [NotifyPropertyChangedFor(nameof(CanSave))]
    private string? _loadError;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasSaveError))]
    private string? _saveError;

    /// <summary>True when a day's linked daily preset no longer exists.</summary>
    [ObservableProperty]
    private bool _hasBrokenDailyPresetLink;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanSave))]
    private bool _isBusy;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(NameError))]
    [NotifyPropertyChangedFor(nameof(HasNameError))]
    [NotifyPropertyChangedFor(nameof(CanSave))]
    private string _name = string.Empty;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(DescriptionError))]
    [NotifyPropertyChangedFor(nameof(HasDescriptionError))]
    [NotifyPropertyChangedFor(nameof(CanSave))]
    private string _description = string.Empty;

    /// <summary>The family's allowed-hours window cap per day; the editor's shared cards reference it.</summary>
    [ObservableProperty]
    private int _allowedHoursWindowCap = 1;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanSave))]
    [NotifyPropertyChangedFor(nameof(HasWeeklyAllowanceError))]
    private bool _weeklyAllowanceEnabled;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanSave))]
    [NotifyPropertyChangedFor(nameof(HasWeeklyAllowanceError))]
    [NotifyPropertyChangedFor(nameof(WeeklyScreenOption))]
    private int _weeklyScreenMinutes;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(CanSave))]
    [NotifyPropertyChangedFor(nameof(HasWeeklyAllowanceError))]
    [NotifyPropertyChangedFor(nameof(WeeklyGameOption))]
    private int _weeklyGameMinutes;

    [ObservableProperty]
    private bool _isDirty;

    [ObservableProperty]
    private bool _confirmingDelete;

    [ObservableProperty]
    private bool _confirmingDiscard;

    /// <summary>The days being edited - one for a daily preset, seven for a weekly one.</summary>
    public ObservableCollection<DayScheduleItem> Days { get; } = new();

    /// <summary>
    /// One day slot per weekday for a weekly preset - each either links a daily preset or carries its
    /// own definition. Empty for a daily preset.
    /// </summary>
    public ObservableCollection<PresetDaySlotEditor> Slots { get; } = new();

    [ObservableProperty]
    private bool _allowedHoursEnabled = true;

    [ObservableProperty]
    private string _allowedHoursEnforcement = EnforcementKeep;

    [ObservableProperty]
    private bool _dailyLimitEnabled = true;

    [ObservableProperty]
    private string _dailyLimitEnforcement = EnforcementKeep;

    [ObservableProperty]
    private string _weeklyAllowanceEnforcement = EnforcementWarning;

    /// <summary>
    /// The lists start built for 0 so the option getters have a list to read before any preset
    /// loads.
    /// </summary>
    private System.Collections.Generic.List<WeeklyAllowanceOption> _weeklyScreenOptions = WeeklyAllowanceOption.BuildOptions(0);

    private System.Collections.Generic.List<WeeklyAllowanceOption> _weeklyGameOptions = WeeklyAllowanceOption.BuildOptions(0);

    /// <summary>The allowed-hours and daily-limit enforcement choices - nothing at all is a deliberate option.</summary>
    public System.Collections.Generic.IReadOnlyList<PresetEnforcementOption> EnforcementOptions { get; } =
        new[]
        {
            new PresetEnforcementOption("Keep", EnforcementKeep),
            new PresetEnforcementOption("Warn", EnforcementWarning),
            new PresetEnforcementOption("Force stop", EnforcementForceShutdown),
        };

    /// <summary>The weekly allowance's own choices - it has no "keep", because an enabled allowance has no nothing state.</summary>
    public System.Collections.Generic.IReadOnlyList<PresetEnforcementOption> WeeklyEnforcementOptions { get; } =
        new[]
        {
            new PresetEnforcementOption("Warn", EnforcementWarning),
            new PresetEnforcementOption("Force stop", EnforcementForceShutdown),
        };

    public SchedulePresetEditorViewModel(
        ISchedulePresetService presetService,
        IFamilyServiceV2 familyServiceV2,
        IFamilyFeaturesService familyFeaturesService,
        ICurrentUserService currentUserService,
        INavigationService navigationService,
        ILogger<SchedulePresetEditorViewModel> logger)
    {
        _presetService = presetService;
        _familyServiceV2 = familyServiceV2;
        _familyFeaturesService = familyFeaturesService;
        _currentUserService = currentUserService;
        _navigationService = navigationService;
        _logger = logger;
        // This is subscribed once for the editor's lifetime, so days added by any draft build are
        // hooked up for dirty tracking and revalidation.
        Days.CollectionChanged += OnDaysCollectionChanged;
    }

    /// <summary>True for a weekly preset, false for a daily one.</summary>
    public bool IsWeekly => _request.IsWeekly;

    /// <summary>True when the user chose a blank "New" entry rather than editing one.</summary>
    public bool IsCreate => _request.IsCreate;

    /// <summary>True when the editor opened on an existing preset.</summary>
    public bool IsEdit => !_request.IsCreate;

    public string Title => IsCreate
        ? (IsWeekly ? "New weekly preset" : "New daily preset")
        : (IsWeekly ? "Edit weekly preset" : "Edit daily preset");

    public string Intro => IsWeekly
        ? "A weekly preset carries the whole week: the three controls, their levels and the schedule."
        : "A daily preset carries one reusable day: its time limits and allowed hours.";

    public string PrimaryActionLabel => IsCreate
        ? (IsWeekly ? "Create weekly preset" : "Create daily preset")
        : "Save";

    public string AllowedHoursDescription => IsWeekly
        ? "When the device may be used. A day with no window is unrestricted, and a window may cross midnight."
        : "When the device may be used on this day. No window means an unrestricted clock.";

    public string DailyLimitDescription => IsWeekly
        ? "How much per day, for each weekday."
        : "Minutes allowed on this day.";

    public bool HasLoadError => !string.IsNullOrEmpty(LoadError);

    public bool HasSaveError => !string.IsNullOrEmpty(SaveError);

    /// <summary>The weekly screen-time allowance's choices, rebuilt around the loaded amount.</summary>
    public System.Collections.Generic.IReadOnlyList<WeeklyAllowanceOption> WeeklyScreenOptions => _weeklyScreenOptions;

    public System.Collections.Generic.IReadOnlyList<WeeklyAllowanceOption> WeeklyGameOptions => _weeklyGameOptions;

    /// <summary>The weekly-screen amount as the control binds it.</summary>
    public WeeklyAllowanceOption WeeklyScreenOption
    {
        // If the current minutes match no option, this falls back to the first option. BuildWeekly
        // rebuilds the lists around the loaded amounts so that a loaded value is found.
        get => _weeklyScreenOptions.FirstOrDefault(o => o.Minutes == WeeklyScreenMinutes) ?? _weeklyScreenOptions[0];
        set
        {
            // Writing only on a real difference keeps the binding's echo of the current value from
            // marking the draft dirty.
            if (value is not null && value.Minutes != WeeklyScreenMinutes)
                WeeklyScreenMinutes = value.Minutes;
        }
    }

    /// <summary>The weekly-games amount as the control binds it.</summary>
    public WeeklyAllowanceOption WeeklyGameOption
    {
        get => _weeklyGameOptions.FirstOrDefault(o => o.Minutes == WeeklyGameMinutes) ?? _weeklyGameOptions[0];
        set
        {
            if (value is not null && value.Minutes != WeeklyGameMinutes)
                WeeklyGameMinutes = value.Minutes;
        }
    }

    /// <summary>Blank or over-long name - null once the name reads.</summary>
    public string? NameError
    {
        get
        {
            if (string.IsNullOrWhiteSpace(Name))
                return "A preset needs a name.";
            // The name is trimmed before it is measured, matching the trimmed name that is saved.
            // Description is measured untrimmed.
            if (Name.Trim().Length > NameMaxLength)
                return $"Name must be {NameMaxLength} characters or fewer.";
            return null;
        }
    }

    public bool HasNameError => NameError is not null;

    /// <summary>Over-long description - null once the description is within the cap.</summary>
    public string? DescriptionError => (Description?.Length ?? 0) <= DescriptionMaxLength
        ? null
        : $"Description must be {DescriptionMaxLength} characters or fewer.";

    public bool HasDescriptionError => DescriptionError is not null;

    /// <summary>
    /// A weekly allowance with games above its own screen time is self-contradictory,
    /// so save is blocked and the error shown - never silently clamped.
    /// </summary>
    public bool IsWeeklyAllowanceValid =>
        !IsWeekly ||
        !WeeklyAllowanceEnabled ||
        WeeklyGameMinutes <= 0 ||
        (WeeklyScreenMinutes > 0 && WeeklyGameMinutes <= WeeklyScreenMinutes);

    public bool HasWeeklyAllowanceError => !IsWeeklyAllowanceValid;

    /// <summary>
    /// The same shape of invariant, per day: a day's games above its own screen time is
    /// self-contradictory, so the editor blocks the save.
    /// </summary>
    public bool AreDailyLimitsValid => Days.All(day => day.GameTimeLimitMinutes <= day.ScreenTimeLimitMinutes);

    /// <summary>
    /// Each input listed here raises CanSave when it changes, either through
    /// NotifyPropertyChangedFor or the day handlers. A new condition needs the same notification,
    /// or the button will not refresh.
    /// </summary>
    public bool CanSave =>
        !IsBusy &&
        !IsLoading &&
        !HasLoadError &&
        Days.Count > 0 &&
        NameError is null &&
        DescriptionError is null &&
        IsWeeklyAllowanceValid &&
        AreDailyLimitsValid;

    public Task OnNavigatedToTask { get; private set; }

    public void OnNavigatedTo(object parameter)
    {
        // Any parameter that is not a request opens a blank weekly create.
        _request = parameter as PresetEditorRequest ?? PresetEditorRequest.CreateWeekly();
        // Title, labels and IsWeekly depend on _request, so they are refreshed before the load
        // starts.
        RaiseShapeNotifications();
        // The load task is exposed so that callers can await the navigation's load.
        OnNavigatedToTask = LoadAsync();
    }

    public void OnNavigatedFrom() { }

    private void RaiseShapeNotifications()
    {
        OnPropertyChanged(nameof(IsWeekly));
        OnPropertyChanged(nameof(IsCreate));
        OnPropertyChanged(nameof(IsEdit));
        OnPropertyChanged(nameof(Title));
        OnPropertyChanged(nameof(Intro));
        OnPropertyChanged(nameof(PrimaryActionLabel));
        OnPropertyChanged(nameof(AllowedHoursDescription));
        OnPropertyChanged(nameof(DailyLimitDescription));
    }

    /// <summary>
    /// Loads the family (for the definition window cap), the preset being edited, and - always -
    /// the family's daily presets, which a weekly day slot picks from.
    /// </summary>
    private async Task LoadAsync()
    {
        IsLoading = true;
        LoadError = null;
        SaveError = null;
        try
        {
            var family = await _familyServiceV2.GetFamilyAsync();
            // If the family record has no Id, this falls back to the signed-in user's family id.
            // If both are blank, loading stops with an error.
            _familyId = !string.IsNullOrWhiteSpace(family?.Id) ? family.Id : _currentUserService.GetFamilyId();
            if (string.IsNullOrWhiteSpace(_familyId))
            {
                LoadError = "Could not load family data.";
                return;
            }

            // Best effort - the cap only bounds how many windows the drafted defaults may carry.
            try
            {
                // A failed cap lookup leaves the editor usable with a cap of one window per day.
                AllowedHoursWindowCap = await _familyFeaturesService.GetAllowedHoursWindowsPerDayMaxAsync(_familyId);
            }
            catch
            {
                AllowedHoursWindowCap = 1;
            }

            var presets = await _presetService.GetPresetsAsync(_familyId);

            _availableDailyPresets.Clear();
            // A null list is treated as no daily presets. It is always loaded, because weekly
            // slots pick from it.
            _availableDailyPresets.AddRange(presets.DailyPresets ?? Array.Empty<DailySchedulePresetDTO>());

            if (IsWeekly)
            {
                var weekly = _request.IsCreate
                    ? null
                    : (presets.WeeklyPresets ?? Array.Empty<WeeklySchedulePresetDTO>())
                        .FirstOrDefault(p => p.Id == _request.PresetId);

                // Editing an id that is no longer in the list shows an error instead of opening a
                // blank draft under the old id.
                if (!_request.IsCreate && weekly is null)
                {
                    LoadError = "This preset no longer exists.";
                    return;
                }
                BuildWeekly(weekly);
            }
            else
            {
                var daily = _request.IsCreate
                    ? null
                    : _availableDailyPresets.FirstOrDefault(p => p.Id == _request.PresetId);

                if (!_request.IsCreate && daily is null)
                {
                    LoadError = "This preset no longer exists.";
                    return;
                }
                BuildDaily(daily);
            }
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to load the preset editor.");
            LoadError = "Could not load this preset. Tap retry.";
        }
        finally
        {
            // IsLoading is cleared on every path, including the early returns, so CanSave can
            // recover.
            IsLoading = false;
        }
    }

    /// <summary>Draft for a daily preset - one "This day" cell, all days applying.</summary>
    private void BuildDaily(DailySchedulePresetDTO? dto)
    {
        // The flag is raised before ClearDraft so that clearing and refilling the fields is not
        // taken as user edits. The finally block resets it even if the mapping throws.
        _isLoadingDraft = true;
        try
        {
            ClearDraft();
            Name = dto?.Name ?? string.Empty;
            Description = dto?.Description ?? string.Empty;

            Days.Add(PresetEditorMapper.ToDayItem(
                "This day", "This day", dto?.Definition, 0, 1));
        }
        finally
        {
            _isLoadingDraft = false;
        }

        // Loading a preset is not a user edit - nothing the user did yet.
        IsDirty = false;
        RaiseValidationNotifications();
    }

    /// <summary>Draft for a weekly preset - all seven days plus the weekly controls.</summary>
    private void BuildWeekly(WeeklySchedulePresetDTO? dto)
    {
        // This follows the same load-flag protocol as BuildDaily.
        _isLoadingDraft = true;
        try
        {
        ClearDraft();
        Name = dto?.Name ?? string.Empty;
        Description = dto?.Description ?? string.Empty;

        var hadBrokenLink = false;
        for (var i = 0; i < PresetEditorMapper.DayNames.Length; i++)
        {
            var dayName = PresetEditorMapper.DayNames[i];
            // Days match case-insensitively. A weekday with no slot gets a null definition, which
            // the mapper builds a default day from.
            var slotDto = dto?.Slots?.FirstOrDefault(s =>
                string.Equals(s.Day, dayName, StringComparison.OrdinalIgnoreCase));

            // A linked daily preset that no longer exists is flagged - the slot falls back to its
            // own inline definition instead.
            var linkedDaily = slotDto?.Source == WeeklySchedulePresetSlotSource.DailyPreset
                ? _availableDailyPresets.FirstOrDefault(p => p.Id == slotDto.DailyPresetId)
                : null;
            if (slotDto?.Source == WeeklySchedulePresetSlotSource.DailyPreset && linkedDaily is null)
                hadBrokenLink = true;

            // A live linked daily preset's definition wins over the slot's inline one. A broken
            // link falls back to the inline definition.
            var slotDefinition = linkedDaily?.Definition ?? slotDto?.InlineDefinition;
            var item = PresetEditorMapper.ToDayItem(
                dayName, PresetEditorMapper.DayAbbreviations[i], slotDefinition, i, PresetEditorMapper.DayNames.Length);
            Days.Add(item);

            var slotEditor = new PresetDaySlotEditor(item, _availableDailyPresets);
            // The link is restored only when the daily preset still exists, so a broken slot opens
            // as an inline definition.
            if (linkedDaily is not null)
                slotEditor.RestoreLink(linkedDaily.Id);
            slotEditor.SourceChanged += OnSlotSourceChanged;
            Slots.Add(slotEditor);
        }

        HasBrokenDailyPresetLink = hadBrokenLink;

        // A new preset counts as having loaded "true" for both controls, so a create always writes
        // the Switch values explicitly instead of inheriting.
        _loadedAllowedHoursEnabled = _request.IsCreate ? true : dto?.AllowedHours?.IsEnabled;
        _loadedDailyLimitEnabled = _request.IsCreate ? true : dto?.DailyLimit?.IsEnabled;
        _allowedHoursEnabledTouched = false;
        _dailyLimitEnabledTouched = false;

        // A null (inherit) on the wire shows as an enabled Switch. The nullable original stays in
        // the _loaded fields for the save.
        AllowedHoursEnabled = _loadedAllowedHoursEnabled ?? true;
        AllowedHoursEnforcement = Normalize(dto?.AllowedHours?.Enforcement);
        DailyLimitEnabled = _loadedDailyLimitEnabled ?? true;
        DailyLimitEnforcement = Normalize(dto?.DailyLimit?.Enforcement);

        var allowance = dto?.WeeklyAllowance;
        _loadedWeeklyAllowance = allowance is not null;
        WeeklyAllowanceEnabled = allowance?.IsEnabled == true;
        WeeklyScreenMinutes = allowance?.ScreenTimeMinutes ?? 0;
        WeeklyGameMinutes = allowance?.GameTimeMinutes ?? 0;
        // Blank falls back to Warning rather than Keep, because the weekly choices have no Keep
        // option for the picker to select.
        WeeklyAllowanceEnforcement = string.IsNullOrWhiteSpace(allowance?.Enforcement)
            ? EnforcementWarning
            : allowance!.Enforcement!;

        // Rebuilt from the loaded preset - a stale current amount may sit outside the common options.
        _weeklyScreenOptions = WeeklyAllowanceOption.BuildOptions(WeeklyScreenMinutes);
        _weeklyGameOptions = WeeklyAllowanceOption.BuildOptions(WeeklyGameMinutes);
        OnPropertyChanged(nameof(WeeklyScreenOptions));
        OnPropertyChanged(nameof(WeeklyGameOptions));
        OnPropertyChanged(nameof(WeeklyScreenOption));
        OnPropertyChanged(nameof(WeeklyGameOption));
        }
        finally
        {
            _isLoadingDraft = false;
        }

        // A freshly built weekly draft always starts clean.
        IsDirty = false;
        RaiseValidationNotifications();
    }

    /// <summary>An unset enforcement reads as the editor's "Keep" (nothing extra), whatever the wire held.</summary>
    private static string Normalize(string? enforcement) =>
        string.IsNullOrWhiteSpace(enforcement) ? EnforcementKeep : enforcement;

    private void ClearDraft()
    {
        // The handler is detached before each slot is disposed and the list cleared, so a
        // discarded slot can no longer mark this editor dirty.
        foreach (var slot in Slots)
        {
            slot.SourceChanged -= OnSlotSourceChanged;
            slot.Dispose();
        }
        Slots.Clear();
        // Days.Clear raises a Reset whose OldItems is null, so OnDaysCollectionChanged cannot
        // unsubscribe the old days. They have to be unsubscribed here first.
        foreach (var day in Days)
            UnsubscribeDay(day);
        Days.Clear();
        HasBrokenDailyPresetLink = false;
        _loadedAllowedHoursEnabled = null;
        _loadedDailyLimitEnabled = null;
        _allowedHoursEnabledTouched = false;
        _dailyLimitEnabledTouched = false;
        _loadedWeeklyAllowance = false;
    }

    // A day added or dropped after the draft was built joins or leaves the revalidation list -
    // otherwise the new day's limits are never checked against CanSave.
    private void OnDaysCollectionChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        foreach (var day in e.NewItems?.OfType<DayScheduleItem>() ?? Enumerable.Empty<DayScheduleItem>())
            SubscribeDay(day);
        foreach (var day in e.OldItems?.OfType<DayScheduleItem>() ?? Enumerable.Empty<DayScheduleItem>())
            UnsubscribeDay(day);

        OnPropertyChanged(nameof(AreDailyLimitsValid));
        OnPropertyChanged(nameof(CanSave));
    }

    private void SubscribeDay(DayScheduleItem day)
    {
        day.PropertyChanged += OnDayChanged;
        day.ScreenWindows.CollectionChanged += OnDayWindowsChanged;
        day.GameWindows.CollectionChanged += OnDayWindowsChanged;
    }

    private void UnsubscribeDay(DayScheduleItem day)
    {
        day.PropertyChanged -= OnDayChanged;
        day.ScreenWindows.CollectionChanged -= OnDayWindowsChanged;
        day.GameWindows.CollectionChanged -= OnDayWindowsChanged;
    }

    private void OnDayChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only the two limit amounts dirty the draft and affect validation here. Window edits
        // arrive through OnDayWindowsChanged instead.
        if (e.PropertyName is not (nameof(DayScheduleItem.ScreenTimeLimitMinutes)
            or nameof(DayScheduleItem.GameTimeLimitMinutes)))
            return;

        MarkDirty();
        OnPropertyChanged(nameof(AreDailyLimitsValid));
        OnPropertyChanged(nameof(CanSave));
    }

    private void OnDayWindowsChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        => MarkDirty();

    private void OnSlotSourceChanged(object? sender, EventArgs e)
        => MarkDirty();

    /// <summary>Marks the draft changed - ignored while a draft is being loaded.</summary>
    public void MarkDirty()
    {
        if (_isLoadingDraft)
            return;
        IsDirty = true;
    }

    /// <summary>
    /// The draft's own editable properties - a change to any of them outside a load marks the editor dirty.
    /// </summary>
    private static readonly System.Collections.Generic.HashSet<string> DirtyingProperties = new()
    {
        nameof(Name),
        nameof(Description),
        nameof(AllowedHoursEnabled),
        nameof(AllowedHoursEnforcement),
        nameof(DailyLimitEnabled),
        nameof(DailyLimitEnforcement),
        nameof(WeeklyAllowanceEnabled),
        nameof(WeeklyAllowanceEnforcement),
        nameof(WeeklyScreenMinutes),
        nameof(WeeklyGameMinutes),
    };

    protected override void OnPropertyChanged(PropertyChangedEventArgs e)
    {
        base.OnPropertyChanged(e);
        // The CommunityToolkit-generated setters raise change through this overload, so any listed
        // property written outside a load marks the draft dirty. IsDirty is not in the set, so
        // setting it here does not loop back.
        if (!_isLoadingDraft && e.PropertyName is not null && DirtyingProperties.Contains(e.PropertyName))
            IsDirty = true;
    }

    /// <summary>
    /// Records that the user toggled the allowed-hours Switch. The hook only fires on a real value change,
    /// and a load writes the value while the draft is loading, so loading never marks it touched.
    /// </summary>
    partial void OnAllowedHoursEnabledChanged(bool value)
    {
        if (!_isLoadingDraft)
            _allowedHoursEnabledTouched = true;
    }

    /// <summary>Records that the user toggled the daily-limit Switch.</summary>
    partial void OnDailyLimitEnabledChanged(bool value)
    {
        if (!_isLoadingDraft)
            _dailyLimitEnabledTouched = true;
    }

    /// <summary>Re-evaluates the validation properties once a draft is built.</summary>
    private void RaiseValidationNotifications()
    {
        OnPropertyChanged(nameof(AreDailyLimitsValid));
        OnPropertyChanged(nameof(IsWeeklyAllowanceValid));
        OnPropertyChanged(nameof(HasWeeklyAllowanceError));
        OnPropertyChanged(nameof(CanSave));
    }

    [RelayCommand]
    private async Task RetryAsync() => await LoadAsync();

    [RelayCommand]
    private async Task SaveAsync()
    {
        // The guard re-checks here as well, because the command can run even when the button's
        // binding has not refreshed.
        if (!CanSave || string.IsNullOrWhiteSpace(_familyId))
            return;

        IsBusy = true;
        SaveError = null;

        try
        {
            if (IsWeekly)
            {
                var dto = BuildWeeklyRequest();
                if (_request.IsCreate)
                    await _presetService.CreateWeeklyAsync(_familyId, dto);
                else
                    await _presetService.UpdateWeeklyAsync(_familyId, _request.PresetId, ToWeeklyUpdate(dto));
            }
            else
            {
                var dto = BuildDailyRequest();
                if (_request.IsCreate)
                    await _presetService.CreateDailyAsync(_familyId, dto);
                else
                    await _presetService.UpdateDailyAsync(_familyId, _request.PresetId, ToDailyUpdate(dto));
            }

            // Dirty is cleared before navigating so the unsaved-changes guard does not prompt on
            // the way out.
            IsDirty = false;
            GoBack();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to save the preset.");
            // A 403 gets its own permission message. Every other failure keeps the user in the
            // editor with a retry message.
            SaveError = ex is RequestException { HttpStatusCode: HttpStatusCode.Forbidden }
                ? "You don't have permission to manage presets."
                : "Could not save the preset. Please try again.";
        }
        finally
        {
            IsBusy = false;
        }
    }

    // Delete asks for confirmation first.

    [RelayCommand]
    private void Delete() => ConfirmingDelete = true;

    [RelayCommand]
    private void CancelDelete() => ConfirmingDelete = false;

    [RelayCommand]
    private async Task ConfirmDeleteAsync()
    {
        // Deletion needs a loaded family. It uses the request's PresetId directly and does not
        // depend on the draft's validity.
        if (string.IsNullOrWhiteSpace(_familyId))
            return;

        IsBusy = true;
        SaveError = null;

        try
        {
            if (IsWeekly)
                await _presetService.DeleteWeeklyAsync(_familyId, _request.PresetId);
            else
                await _presetService.DeleteDailyAsync(_familyId, _request.PresetId);

            // Dirty is cleared so leaving after the delete does not trigger a discard prompt.
            IsDirty = false;
            GoBack();
        }
        catch (Exception ex)
        {
            _logger.LogWarning(ex, "Failed to delete the preset.");
            SaveError = ex is RequestException { HttpStatusCode: HttpStatusCode.Forbidden }
                ? "You don't have permission to manage presets."
                : "Could not delete this preset.";
        }
        finally
        {
            IsBusy = false;
        }
    }

    [RelayCommand]
    private void Cancel()
    {
        // A clean draft leaves at once. A dirty one opens the discard confirmation instead.
        if (IsDirty)
        {
            ConfirmingDiscard = true;
            return;
        }
        GoBack();
    }

    /// <summary>Asks for confirmation when the user tries to navigate away from a preset with unsaved changes.</summary>
    public void RequestDiscardConfirmation() => ConfirmingDiscard = true;

    [RelayCommand]
    private void KeepEditing() => ConfirmingDiscard = false;

    [RelayCommand]
    private void DiscardChanges()
    {
        ConfirmingDiscard = false;
        // Dirty is cleared before GoBack so the discard does not ask again.
        IsDirty = false;
        GoBack();
    }

    /// <summary>
    /// Back to the previous page, or - when there is no navigation history - to the presets list.
    /// </summary>
    private void GoBack()
    {
        if (_navigationService.CanGoBack)
            _navigationService.GoBack();
        else
            _navigationService.NavigateTo(typeof(SchedulePresetsViewModel).FullName!);
    }

    // ---- mapping ------------------------------------------------------------

    public CreateDailySchedulePresetRequestDTO BuildDailyRequest()
    {
        return new CreateDailySchedulePresetRequestDTO
        {
            Name = Name.Trim(),
            Description = (Description ?? string.Empty).Trim(),
            Definition = PresetEditorMapper.ToDayDto(Days[0]),
        };
    }

    public CreateWeeklySchedulePresetRequestDTO BuildWeeklyRequest()
    {
        return new CreateWeeklySchedulePresetRequestDTO
        {
            Name = Name.Trim(),
            Description = (Description ?? string.Empty).Trim(),
            Slots = Slots.Select(slot => slot.ToSlotDto()).ToArray(),
            WeeklyAllowance = BuildWeeklyAllowance(),
            DailyLimit = new SchedulePresetControlV2DTO
            {
                IsEnabled = ToWire(_loadedDailyLimitEnabled, _dailyLimitEnabledTouched, DailyLimitEnabled),
                Enforcement = ToWire(DailyLimitEnforcement),
            },
            AllowedHours = new SchedulePresetControlV2DTO
            {
                IsEnabled = ToWire(_loadedAllowedHoursEnabled, _allowedHoursEnabledTouched, AllowedHoursEnabled),
                Enforcement = ToWire(AllowedHoursEnforcement),
            },
        };
    }

    /// <summary>
    /// A blank weekly-allowance amount means "not set", so it is sent as null rather than zero. A preset
    /// that never had a weekly allowance keeps the whole block null - writing a disabled allowance of its
    /// own would override the family one the Flutter app still applies.
    /// </summary>
    private WeeklyAllowanceDTO? BuildWeeklyAllowance()
    {
        if (WeeklyAllowanceEnabled)
        {
            return new WeeklyAllowanceDTO
            {
                IsEnabled = true,
                Enforcement = WeeklyAllowanceEnforcement,
                ScreenTimeMinutes = WeeklyScreenMinutes > 0 ? WeeklyScreenMinutes : null,
                GameTimeMinutes = WeeklyGameMinutes > 0 ? WeeklyGameMinutes : null,
            };
        }

        // A preset that loaded with no weekly allowance at all saves none back - writing a disabled
        // allowance of its own would override the family one the Flutter app still applies.
        if (!_loadedWeeklyAllowance)
            return null;

        // A loaded allowance that is now off is written as disabled, keeping its enforcement
        // level.
        return new WeeklyAllowanceDTO { IsEnabled = false, Enforcement = WeeklyAllowanceEnforcement };
    }

    /// <summary>'' (the editor's "Keep") travels as null - the Flutter app's inherit, distinct from an enforcement.</summary>
    private static string? ToWire(string enforcement) =>
        string.IsNullOrEmpty(enforcement) ? null : enforcement;

    /// <summary>
    /// The nullable wire Switch for a per-control toggle: the current Switch value when the preset loaded
    /// one or the user touched it, null (inherit) otherwise.
    /// </summary>
    private static bool? ToWire(bool? loaded, bool touched, bool current) =>
        loaded is not null || touched ? current : null;

    private static UpdateDailySchedulePresetRequestDTO ToDailyUpdate(CreateDailySchedulePresetRequestDTO dto)
    {
        return new UpdateDailySchedulePresetRequestDTO
        {
            Name = dto.Name,
            Description = dto.Description,
            Definition = dto.Definition,
        };
    }

    private static UpdateWeeklySchedulePresetRequestDTO ToWeeklyUpdate(CreateWeeklySchedulePresetRequestDTO dto)
    {
        return new UpdateWeeklySchedulePresetRequestDTO
        {
            Name = dto.Name,
            Description = dto.Description,
            Slots = dto.Slots,
            WeeklyAllowance = dto.WeeklyAllowance,
            DailyLimit = dto.DailyLimit,
            AllowedHours = dto.AllowedHours,
        };
    }
}
