/*
 * Describes what the preset editor should open, and supplies the weekly allowance choices.
 * PresetEditorRequest pairs a kind with an optional id, and its factories cover create and edit
 * for daily and weekly presets. WeeklyAllowanceOption holds a clamped minute count and builds the
 * hourly option list with the current value merged in.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AlriTra.Core.Services.DTO.V2.SchedulePresets;

namespace AlriTra.Models.SchedulePresets;

/// <summary>
/// Type-safe intent for the preset editor.
/// A null or empty PresetId means Create. Any other PresetId means Edit.
/// </summary>
public sealed record PresetEditorRequest(SchedulePresetKind Kind, string? PresetId)
{
    /// <summary>
    /// An empty string counts as create, just like null.
    /// </summary>
    public bool IsCreate => string.IsNullOrEmpty(PresetId);
    public bool IsWeekly => Kind == SchedulePresetKind.Weekly;

    public static PresetEditorRequest CreateDaily() => new(SchedulePresetKind.Daily, null);

    public static PresetEditorRequest CreateWeekly() => new(SchedulePresetKind.Weekly, null);

    public static PresetEditorRequest EditDaily(string presetId) => new(SchedulePresetKind.Daily, presetId);

    public static PresetEditorRequest EditWeekly(string presetId) => new(SchedulePresetKind.Weekly, presetId);
}

/// <summary>
/// A selectable limit option for a weekly allowance field.
/// </summary>
public sealed class WeeklyAllowanceOption : IEquatable<WeeklyAllowanceOption>
{
    /// <summary>
    /// 3600 minutes, i.e. 60 hours; this is the top of both the clamp and the hourly list.
    /// </summary>
    public const int MaxMinutes = 60 * 60;

    public WeeklyAllowanceOption(int minutes)
    {
        Minutes = Math.Clamp(minutes, 0, MaxMinutes);
    }

    public int Minutes { get; }

    public bool IsNotSet => Minutes <= 0;

    public string DisplayText => IsNotSet ? "Not set" : DailyLimitOption.FormatDuration(Minutes);

    public static List<WeeklyAllowanceOption> BuildOptions(int currentMinutes)
    {
        // The sorted set keeps options ascending and drops duplicates. A current value of 90 is
        // inserted between 60 and 120, while 120 or 5000 (clamped to 3600) adds nothing new.
        var set = new SortedSet<int>(BaseMinutes) { 0 };
        if (currentMinutes > 0)
        {
            set.Add(Math.Clamp(currentMinutes, 0, MaxMinutes));
        }

        return set.Select(m => new WeeklyAllowanceOption(m)).ToList();
    }

    private static int[] BuildBaseMinutes()
    {
        var list = new List<int> { 0 };
        for (var m = 60; m <= MaxMinutes; m += 60)
        {
            list.Add(m);
        }

        return list.ToArray();
    }

    /// <summary>
    /// Holds 0 and every multiple of 60 up to 3600, 61 values in all.
    /// </summary>
    private static readonly int[] BaseMinutes = BuildBaseMinutes();

    /// <summary>
    /// Equality is by Minutes alone, so an option built for the current value matches its twin in
    /// the list.
    /// </summary>
    public bool Equals(WeeklyAllowanceOption? other) => other != null && other.Minutes == Minutes;

    public override bool Equals(object? obj) => Equals(obj as WeeklyAllowanceOption);

    public override int GetHashCode() => Minutes;
}
