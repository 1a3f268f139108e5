using AlriTra.Contracts.Services;
using CommunityToolkit.Mvvm.ComponentModel;
using System.Diagnostics.CodeAnalysis;

namespace AlriTra.Models;

// Backing fields; CommunityToolkit.Mvvm [ObservableProperty] source-generates the public
// properties IsEnabled, FrequencyHours, WarningMinutes and DurationMinutes, which raise
// property change notifications.
#pragma warning disable CS0169
public partial class BreakReminderSettings : ObservableObject
{
    /// <summary>
    /// IsEnabled and the three interval values change independently; no range check is applied
    /// here.
    /// </summary>
    [ObservableProperty]
    private bool _isEnabled;

    [ObservableProperty]
    private int _frequencyHours;

    [ObservableProperty]
    private int _warningMinutes;

    [ObservableProperty]
    private int _durationMinutes;
}
