namespace AlriTra.Models;

using System;
using System.Collections.Generic;
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Core.Services.DTO.V2.ChoreRewards;
using AlriTra.Helpers;

/// <summary>
/// A quest badge as a view model. The DTO is the API's shape (a nullable timestamp and
/// "two_weeks"-style keys); here the glyph is already resolved and the caption already a
/// date, so the item template only binds.
/// </summary>
public partial class QuestBadge : ObservableObject
{
    public string Key { get; private set; } = string.Empty;
    public string Name { get; private set; } = string.Empty;
    public string Hint { get; private set; } = string.Empty;

    public QuestBadge(QuestBadgeDTO badge)
    {
        // Apply does the initial fill too, so construction and update never drift apart.
        Apply(badge);
    }

    /// <summary>
    /// In place rather than rebuilt, so an open client re-binds the cards it already has.
    /// </summary>
    internal void Apply(QuestBadgeDTO badge)
    {
        Key = badge.Key;
        Name = badge.Name;
        Hint = badge.Hint;
        // Setting Earned and EarnedAtUtc through the generated properties raises IsLocked and
        // Caption themselves; only plain properties are raised below.
        Earned = badge.Earned;
        EarnedAtUtc = badge.EarnedAtUtc;

        OnPropertyChanged(nameof(Key));
        OnPropertyChanged(nameof(Name));
        OnPropertyChanged(nameof(Hint));
        // Glyph depends on Key, so it must be raised whenever Key changes.
        OnPropertyChanged(nameof(Glyph));
    }

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsLocked), nameof(Caption))]
    private bool _earned;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(Caption))]
    private DateTime? _earnedAtUtc;

    public bool IsLocked => !Earned;

    /// <summary>
    /// An unknown key falls back to the first_quest glyph rather than showing nothing.
    /// </summary>
    public string Glyph => Glyphs.TryGetValue(Key, out var glyph) ? glyph : "\uE930";

    /// <summary>
    /// The date it was earned, or what it would take: a locked badge stays on screen so the kid
    /// has something to aim at.
    /// </summary>
    public string Caption => Earned
        ? EarnedAtUtc.HasValue ? "Earned " + UtcDateTimeDisplay.Format(EarnedAtUtc, "MMM d") : "Earned"
        : Hint;

    /// <summary>
    /// Ordinal keys: the API keys must match exactly, including case.
    /// </summary>
    private static readonly Dictionary<string, string> Glyphs = new(StringComparer.Ordinal)
    {
        ["first_quest"] = "\uE930",
        ["five_in_a_row"] = "\uE735",
        ["early_bird"] = "\uE823",
        ["helping_hand"] = "\uE716",
        ["big_effort"] = "\uE83D",
        ["two_weeks"] = "\uE787",
        ["time_saver"] = "\uE8C7",
        ["level_ten"] = "\uE9D2",
    };
}

/// <summary>
/// One day of the KID's own week, a single pip rather than a bar height.
/// </summary>
public partial class QuestStreakPip : ObservableObject
{
    /// <summary>
    /// Monday-first week; index 0 is Monday.
    /// </summary>
    private static readonly string[] Letters = ["M", "T", "W", "T", "F", "S", "S"];

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsTodayOpen), nameof(IsMissed), nameof(AccessibleName))]
    private bool _turnedIn;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsTodayOpen), nameof(IsMissed), nameof(AccessibleName))]
    private bool _isToday;

    public string Letter { get; private set; } = string.Empty;
    public string Date { get; private set; } = string.Empty;

    public QuestStreakPip(QuestWeekDayDTO day, int index)
    {
        Apply(day, index);
    }

    /// <summary>Today, still to earn: enough to draw the dotted outline and nothing else.</summary>
    public bool IsTodayOpen => IsToday && !TurnedIn;

    /// <summary>A past day with nothing on it.</summary>
    public bool IsMissed => !TurnedIn && !IsToday
        && DateOnly.TryParse(Date, System.Globalization.CultureInfo.InvariantCulture, out var d)
        && d < DateOnly.FromDateTime(DateTime.Today);

    public string AccessibleName
    {
        get
        {
            // The date arrives as a string, so it is parsed invariantly and read out in the
            // user's own culture.
            var label = DateOnly.TryParse(Date, System.Globalization.CultureInfo.InvariantCulture, out var d)
                ? d.ToString("ddd MMM d", System.Globalization.CultureInfo.CurrentCulture)
                : Date;

            // Turned in wins over today, so today's pip reads "turned in" once earned.
            return TurnedIn ? label + ", turned in" : IsToday ? label + ", today" : label;
        }
    }

    /// <summary>
    /// In place rather than rebuilt, so an open client re-binds the pips it already has.
    /// </summary>
    internal void Apply(QuestWeekDayDTO day, int index)
    {
        // Clamped so an index outside 0 to 6 takes the nearest end letter instead of throwing.
        Letter = Letters[Math.Clamp(index, 0, 6)];
        Date = day.Date;
        // These go through generated setters, which also raise IsTodayOpen, IsMissed and
        // AccessibleName.
        TurnedIn = day.TurnedIn;
        IsToday = day.IsToday;

        OnPropertyChanged(nameof(Letter));
        OnPropertyChanged(nameof(Date));
        // Raised again because AccessibleName and IsMissed also depend on Date, which is a plain property.
        OnPropertyChanged(nameof(AccessibleName));
        OnPropertyChanged(nameof(IsMissed));
    }
}
