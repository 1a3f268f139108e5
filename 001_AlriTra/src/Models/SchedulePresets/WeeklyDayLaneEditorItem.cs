/*
 * Tracks whether one day of a weekly schedule follows a daily preset or is custom, and keeps that
 * choice in step with edits to the day. Picking a preset copies its definition into the shared
 * DayScheduleItem. Any later change to the day's two limits or its window lists switches the
 * choice back to Custom. The _applyingLink flag keeps these two directions from triggering each
 * other, and ToSlotDto writes either the link or the day's current values. The constructor
 * subscribes to the day, and Dispose removes those subscriptions.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using AlriTra.Core.Services.DTO.V2.SchedulePresets;
using System;
using System.Collections.Generic;
using System.Linq;

namespace AlriTra.Models.SchedulePresets;

/// <summary>
/// Editable source selection for one day in a weekly schedule.
/// </summary>
public partial class PresetDaySlotEditor : ObservableObject, IDisposable
{
    private readonly DayScheduleItem _day;
    /// <summary>
    /// Set while a link is being applied or restored. Day events raised in the meantime are not
    /// user edits and must not detach.
    /// </summary>
    private bool _applyingLink;
    private bool _disposed;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(IsLinked))]
    [NotifyPropertyChangedFor(nameof(SourceLabel))]
    [NotifyPropertyChangedFor(nameof(LinkedPresetName))]
    private DailyPresetChoice _selectedChoice;

    public PresetDaySlotEditor(DayScheduleItem day, IReadOnlyList<DailySchedulePresetDTO> availableDailyPresets)
    {
        _day = day;
        // Custom always comes first, so Choices[0] is the starting choice and the one Detach falls
        // back to.
        Choices = new List<DailyPresetChoice> { DailyPresetChoice.Custom }
            .Concat(availableDailyPresets.Select(preset => new DailyPresetChoice(preset)))
            .ToList();
        // Assigned to the field so the change handler does not run and nothing is copied during
        // construction.
        _selectedChoice = Choices[0];

        _day.PropertyChanged += OnDayPropertyChanged;
        _day.ScreenWindows.CollectionChanged += OnWindowsChanged;
        _day.GameWindows.CollectionChanged += OnWindowsChanged;
    }

    public DayScheduleItem Day => _day;

    public string DayName => _day.DayName;

    /// <summary>
    /// Three letter abbreviation for the day name.
    /// </summary>
    public string DayAbbreviation => _day.DayAbbreviation;

    public IReadOnlyList<DailyPresetChoice> Choices { get; }

    /// <summary>
    /// Raised when the user selects a different source.
    /// </summary>
    public event EventHandler? SourceChanged;

    public bool IsLinked => SelectedChoice?.Preset != null;

    public string SourceLabel => IsLinked ? "Linked" : "Custom";

    public string LinkedPresetName => SelectedChoice?.Preset?.Name ?? string.Empty;

    /// <summary>
    /// Restores a saved link without copying the preset into the day or raising SourceChanged.
    /// </summary>
    public void RestoreLink(string dailyPresetId)
    {
        var choice = Choices.FirstOrDefault(choice => choice.Preset?.Id == dailyPresetId);
        if (choice == null)
        {
            return;
        }

        // With the flag set, OnSelectedChoiceChanged returns at once, so the day keeps its loaded
        // values and no SourceChanged is raised. An unknown id leaves the current choice
        // unchanged.
        _applyingLink = true;
        try
        {
            SelectedChoice = choice;
        }
        finally
        {
            _applyingLink = false;
        }
    }

    public WeeklySchedulePresetSlotDTO ToSlotDto()
    {
        var preset = SelectedChoice?.Preset;
        if (preset != null)
        {
            return new WeeklySchedulePresetSlotDTO
            {
                Day = DayName,
                Source = WeeklySchedulePresetSlotSource.DailyPreset,
                DailyPresetId = preset.Id,
                InlineDefinition = null
            };
        }

        // Custom slots carry the day's current values, which may still be the ones copied from a
        // preset the user has left.
        return new WeeklySchedulePresetSlotDTO
        {
            Day = DayName,
            Source = WeeklySchedulePresetSlotSource.Custom,
            DailyPresetId = null,
            InlineDefinition = PresetEditorMapper.ToDayDto(_day)
        };
    }

    private void OnDayPropertyChanged(object? sender, System.ComponentModel.PropertyChangedEventArgs e)
    {
        if (e.PropertyName is nameof(DayScheduleItem.ScreenTimeLimitMinutes) or nameof(DayScheduleItem.GameTimeLimitMinutes))
        {
            Detach();
        }
    }

    private void OnWindowsChanged(object? sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
    {
        Detach();
    }

    private void Detach()
    {
        // Only a linked day detaches; edits to a custom day change nothing.
        if (_applyingLink || !IsLinked)
        {
            return;
        }

        // Setting the property runs the change handler, which sees Custom, copies nothing and
        // raises SourceChanged.
        SelectedChoice = Choices[0];
    }

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        // Repeat calls return early; unsubscribing means the day's events no longer hold a
        // reference to this editor.
        _disposed = true;
        _day.PropertyChanged -= OnDayPropertyChanged;
        _day.ScreenWindows.CollectionChanged -= OnWindowsChanged;
        _day.GameWindows.CollectionChanged -= OnWindowsChanged;
    }

    partial void OnSelectedChoiceChanged(DailyPresetChoice value)
    {
        if (_applyingLink)
        {
            return;
        }

        if (value?.Preset != null)
        {
            // Fill raises day events, and the flag stops Detach from resetting the choice partway
            // through the copy.
            _applyingLink = true;
            try
            {
                PresetEditorMapper.Fill(_day, value.Preset.Definition);
            }
            finally
            {
                _applyingLink = false;
            }
        }

        // Raised for presets and Custom alike; choosing Custom leaves the day's values in place.
        SourceChanged?.Invoke(this, EventArgs.Empty);
    }
}

/// <summary>
/// A day-specific source chip value.
/// </summary>
public sealed class DailyPresetChoice : IEquatable<DailyPresetChoice>
{
    /// <summary>
    /// The single shared Custom choice; its null Preset produces the "Custom" label.
    /// </summary>
    public static readonly DailyPresetChoice Custom = new();

    private DailyPresetChoice()
    {
    }

    public DailyPresetChoice(DailySchedulePresetDTO preset)
    {
        Preset = preset;
    }

    public DailySchedulePresetDTO? Preset { get; }

    public string Label => Preset?.Name ?? "Custom";

    /// <summary>
    /// Choices compare by preset id, so a choice rebuilt from fresh data still matches, and
    /// assigning an equal choice raises no property change.
    /// </summary>
    public bool Equals(DailyPresetChoice? other)
        => other != null && other.Preset?.Id == Preset?.Id;

    public override bool Equals(object? obj)
        => Equals(obj as DailyPresetChoice);

    public override int GetHashCode()
        => Preset?.Id?.GetHashCode() ?? 0;
}
