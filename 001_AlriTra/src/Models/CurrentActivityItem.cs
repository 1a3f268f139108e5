using CommunityToolkit.Mvvm.ComponentModel;

namespace AlriTra.Models;

/// <summary>One child's row in the family dashboard's activity panel.</summary>
public partial class CurrentActivityItem : ObservableObject
{
    /// <summary>
    /// Segoe Fluent / MDL2 icon code points used by Glyph; the outside-allowed-hours reason reuses
    /// the break glyph rather than a glyph of its own.
    /// </summary>
    private const string GameGlyph = "\uE7FC";
    private const string ScreenGlyph = "\uE7F4";
    private const string IdleGlyph = "\uE708";
    private const string OfflineGlyph = "\uE7E8";
    private const string BreakGlyph = "\uE823";
    private const string OutOfTimeGlyph = "\uE916";
    private const string WarningGlyph = "\uE7BA";
    private const string UnknownGlyph = "\uE9CE";

    /// <summary>
    /// Set once at creation; not observable, so it is expected never to change for a row.
    /// </summary>
    public string ChildUserId { get; init; } = string.Empty;
    /// <summary>
    /// Initials is derived from the name, so it is re-raised whenever the name changes.
    /// </summary>
    [ObservableProperty, NotifyPropertyChangedFor(nameof(Initials))]
    private string _childName = string.Empty;
    [ObservableProperty] private string _profilePictureUrl = string.Empty;

    /// <summary>First letter of the display name — the avatar circle shows this.</summary>
    public string Initials => string.IsNullOrWhiteSpace(ChildName)
        ? "?"
        : ChildName.Trim()[0].ToString().ToUpperInvariant();

    /// <summary>
    /// State drives every derived member; adding a new one that depends on State needs listing here
    /// or the row will not refresh.
    /// </summary>
    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(StatusText), nameof(Glyph), nameof(IsOnline), nameof(SortRank), nameof(IsBreakViolation), nameof(IsNotBreakViolation))]
    private CurrentActivityState _state;

    /// <summary>
    /// Blank or whitespace names fall back to generic wording such as "a game" or "the computer".
    /// </summary>
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(StatusText))] private string? _currentAppOrGame;
    /// <summary>
    /// IsGaming feeds the break-violation flags and SortRank, so those must be re-raised here as
    /// well as StatusText and Glyph.
    /// </summary>
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(StatusText), nameof(Glyph), nameof(SortRank), nameof(IsBreakViolation), nameof(IsNotBreakViolation))] private bool _isGaming;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(StatusText))] private DateTime? _sinceUtc;
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(StatusText))] private DateTime? _lastSeenUtc;
    /// <summary>
    /// When this reading was taken. Durations and times in the status line are measured
    /// against it rather than against the current time.
    /// </summary>
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(StatusText))] private DateTime _dataAsOfUtc;

    /// <summary>True while the child is on a break.</summary>
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(StatusText), nameof(Glyph), nameof(SortRank), nameof(IsBreakViolation), nameof(IsNotBreakViolation))] private bool _isOnBreak;

    /// <summary>
    /// Only shown through BreakName or the on-break labels; a blank title falls back to generic
    /// wording.
    /// </summary>
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(StatusText))] private string? _breakTitle;
    /// <summary>
    /// An end at or before DataAsOfUtc is dropped from the status line rather than shown as a past
    /// time.
    /// </summary>
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(StatusText))] private DateTime? _breakEndsAtUtc;
    /// <summary>True when the break only blocks games.</summary>
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(StatusText), nameof(Glyph), nameof(SortRank))] private bool _breakGamesOnly;

    /// <summary>
    /// Why this device is offline — see <see cref="CurrentActivityRestriction"/>.
    /// Only consulted for the offline state; <c>Glyph</c> and <c>StatusText</c> ignore it
    /// for every other state.
    /// </summary>
    [ObservableProperty] [NotifyPropertyChangedFor(nameof(StatusText), nameof(Glyph))] private CurrentActivityRestriction _restriction;

    /// <summary>
    /// Order of the row in the activity panel, lowest first.
    /// </summary>
    public int SortRank => State switch
    {
        _ when IsBreakViolation => 0,                                         // playing during a break
        CurrentActivityState.Active when IsGaming => 1,                       // playing now
        CurrentActivityState.Active when IsDeviceBreak => 3,                  // on break, at the computer
        CurrentActivityState.Active => 2,                                     // in the box, not gaming
        _ when IsDeviceBreak && IsOnline => 3,                                // caught during a break
        CurrentActivityState.Idle => 4,                                       // AFK / screensaver
        CurrentActivityState.Offline => 5,                                    // out of screen time / outside hours
        _ => 6,                                                               // no data yet
    };

    /// <summary>
    /// The small status symbol over the corner of each row's avatar.
    ///
    /// Precedence (highest first):
    /// - No data yet → unknown.
    /// - Playing a game during a break → warning.
    /// - Active while playing a game → game.
    /// - On a break → break.
    /// - Active otherwise → screen.
    /// - Idle → idle.
    /// - Offline reads by reason: out of screen time, outside allowed hours, or plain offline.
    /// </summary>
    public string Glyph => State switch
    {
        CurrentActivityState.Unknown => UnknownGlyph,                            // never observed yet
        _ when IsBreakViolation => WarningGlyph,                                 // playing during their break
        CurrentActivityState.Active when IsGaming => GameGlyph,                  // playing now
        _ when IsDeviceBreak => BreakGlyph,                                      // on break
        CurrentActivityState.Active => ScreenGlyph,                              // in the box, not gaming
        CurrentActivityState.Idle => IdleGlyph,                                  // AFK
        _ when Restriction == CurrentActivityRestriction.OutOfScreenTime => OutOfTimeGlyph,
        _ when Restriction == CurrentActivityRestriction.OutsideAllowedHours => BreakGlyph,
        _ => OfflineGlyph,
    };

    /// <summary>
    /// Offline and Unknown both count as not online.
    /// </summary>
    public bool IsOnline => State is CurrentActivityState.Active or CurrentActivityState.Idle;
    /// <summary>
    /// A violation needs all three: Active, gaming and on a break. An idle child on a break is
    /// never a violation. Glyph and SortRank check this before anything else, so a games-only break
    /// still shows the warning while a game runs.
    /// </summary>
    public bool IsBreakViolation => State == CurrentActivityState.Active && IsGaming && IsOnBreak;
    /// <summary>
    /// Exposed separately so bindings can use a plain bool without a converter.
    /// </summary>
    public bool IsNotBreakViolation => !IsBreakViolation;
    /// <summary>A break that blocks more than games, not counting a violation.</summary>
    private bool IsDeviceBreak => IsOnBreak && !BreakGamesOnly && !IsBreakViolation;

    /// <summary>
    /// The row's status line. A break violation names the game being played. Durations are
    /// taken against DataAsOfUtc (the reading's time).
    /// </summary>
    public string StatusText => State switch
    {
        CurrentActivityState.Active when IsBreakViolation
            => $"Playing {(string.IsNullOrWhiteSpace(CurrentAppOrGame) ? "a game" : CurrentAppOrGame)} during {BreakName}",
        CurrentActivityState.Active when IsGaming => WithDuration(string.IsNullOrWhiteSpace(CurrentAppOrGame) ? "Playing a game" : $"Playing {CurrentAppOrGame}"),
        CurrentActivityState.Active when IsDeviceBreak
            => WithUntil(string.IsNullOrWhiteSpace(BreakTitle) ? "On break" : $"On break · {BreakTitle}", " · "),
        CurrentActivityState.Active => string.IsNullOrWhiteSpace(CurrentAppOrGame) ? "Using the computer" : $"Using {CurrentAppOrGame}",
        CurrentActivityState.Idle when IsDeviceBreak
            => WithUntil(string.IsNullOrWhiteSpace(BreakTitle) ? "On break" : $"On break · {BreakTitle}", " · "),
        CurrentActivityState.Idle => WithDuration("Idle"),
        CurrentActivityState.Offline when IsDeviceBreak => WithUntil($"Offline · {BreakName}", " "),
        CurrentActivityState.Offline when Restriction == CurrentActivityRestriction.OutOfScreenTime => "Offline · out of screen time",
        CurrentActivityState.Offline when Restriction == CurrentActivityRestriction.OutsideAllowedHours => "Offline · outside allowed hours",
        CurrentActivityState.Offline => LastSeenUtc is { } seenAt ? $"Offline · seen {FormatLocalTime(seenAt)}" : "Offline",
        _ => "Status unavailable",
    };

    /// <summary>
    /// Maps the offline-reason strings onto the enum; anything unrecognised reads as None.
    /// </summary>
    internal static CurrentActivityRestriction ParseRestriction(string? restriction) => restriction?.Trim() switch
    {
        "outOfScreenTime" => CurrentActivityRestriction.OutOfScreenTime,
        "outsideAllowedHours" => CurrentActivityRestriction.OutsideAllowedHours,
        _ => CurrentActivityRestriction.None,
    };

    /// <summary>What the break's called in the status line — the title when there is one.</summary>
    private string BreakName => string.IsNullOrWhiteSpace(BreakTitle) ? "break" : BreakTitle;

    /// <summary>
    /// Any unrecognised, empty or null state reads as Offline rather than Unknown; only the literal
    /// "unknown" maps to Unknown. Matching ignores case and surrounding spaces, unlike
    /// ParseRestriction, which is case-sensitive.
    /// </summary>
    internal static CurrentActivityState ParseState(string? state) => state?.Trim().ToLowerInvariant() switch
    {
        "active" => CurrentActivityState.Active,
        "idle" => CurrentActivityState.Idle,
        "unknown" => CurrentActivityState.Unknown,
        _ => CurrentActivityState.Offline,
    };

    internal static string FormatDuration(TimeSpan duration)
    {
        // Anything under a minute, including a zero span, reads as "just now"; negative spans
        // never reach here from WithDuration.
        if (duration < TimeSpan.FromMinutes(1))
        {
            return "just now";
        }

        if (duration < TimeSpan.FromHours(1))
        {
            return $"{(int)duration.TotalMinutes} min";
        }

        // Minutes is the 0–59 remainder after whole hours, so 125 minutes renders as "2 h 5 min"
        // and exactly 120 as "2 h". Fractions are truncated, never rounded: 59.9 minutes shows "59
        // min".
        var remainingMinutes = duration.Minutes;
        return remainingMinutes == 0
            ? $"{(int)duration.TotalHours} h"
            : $"{(int)duration.TotalHours} h {remainingMinutes} min";
    }

    /// <summary>
    /// Appends the break's end time when it lies after the reading; falls back to the bare
    /// label when there's no end.
    /// </summary>
    private string WithUntil(string label, string separator)
        => BreakEndsAtUtc is { } end && end > DataAsOfUtc ? label + separator + "until " + FormatLocalTime(end) : label;

    /// <summary>Local clock time for an instant, with the weekday when it isn't the reading's day.</summary>
    private string FormatLocalTime(DateTime instantUtc)
    {
        // SpecifyKind forces UTC so ToLocalTime converts even when the stored value came in as
        // Unspecified; without it an Unspecified value would be treated as local and shifted
        // wrongly.
        var local = DateTime.SpecifyKind(instantUtc, DateTimeKind.Utc).ToLocalTime();
        // "Today" is the local day of the reading, not of the wall clock, so an old reading still
        // shows times without a weekday for its own day; a time on another local day gets a short
        // weekday prefix such as "Tue 18:30".
        var today = DateTime.SpecifyKind(DataAsOfUtc, DateTimeKind.Utc).ToLocalTime().Date;
        var time = local.ToString("t", System.Globalization.CultureInfo.CurrentCulture);
        return local.Date == today ? time : $"{local.ToString("ddd", System.Globalization.CultureInfo.CurrentCulture)} {time}";
    }

    /// <summary>
    /// Appends nothing when SinceUtc is missing or not before DataAsOfUtc, so clock skew never
    /// yields a zero or negative duration; e.g. since 14:10, reading 15:35 gives "label · 1 h 25
    /// min".
    /// </summary>
    private string WithDuration(string label)
        => SinceUtc is { } since && DataAsOfUtc > since
            ? $"{label} · {FormatDuration(DataAsOfUtc - since)}"
            : label;
}
