/*
 * Represents an approve-or-reject decision on a chore and the outcome of committing it. It also
 * defines a bindable bundle of time-usage values. QuestDecisionCommittedEventArgs wraps a
 * QuestDecision with the error, if any, and whether the decision was queued offline. TimeUsageData
 * exposes its fields as change-notifying properties that the MVVM toolkit generates.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using System;

namespace AlriTra.Contracts.Services;
public sealed record QuestDecision(
    string ChoreId,
    string ChildUserId,
    string FamilyId,
    string Title,
    bool IsApproved,
    string? Note = null
);

public sealed class QuestDecisionCommittedEventArgs : EventArgs
{
    /// <summary>
    /// A null error means success, so Succeeded is derived from Error rather than stored.
    /// </summary>
    public QuestDecisionCommittedEventArgs(QuestDecision decision, Exception? error, bool queuedOffline)
    {
        Decision = decision;
        Error = error;
        QueuedOffline = queuedOffline;
    }

    public QuestDecision Decision { get; }
    public Exception? Error { get; } // null on success
    public bool QueuedOffline { get; }

    // Convenience
    public bool Succeeded => Error is null;

    /// <summary>
    /// Unlike the other members, this one is settable, so a subscriber can mark the event as dealt
    /// with.
    /// </summary>
    public bool Handled { get; set; }
}

public partial class TimeUsageData : ObservableObject
{
    public TimeUsageData() { }

    [ObservableProperty] private TimeSpan _timeUsed;

    [ObservableProperty]
    public double _timeProgress;

    [ObservableProperty]
    public string _timeProgressText = "";

    [ObservableProperty]
    public TimeSpan _timeLimit;

    [ObservableProperty]
    public AlriTra.Core.Models.Family.TimeRange _timeRange = new();

    [ObservableProperty]
    public WarningsData _warnings = new();

    [ObservableProperty]
    public bool _isUsingTimeBank = false;

    [ObservableProperty]
    public string _timeBankStatusText = "";

    [ObservableProperty]
    public bool _hasLoadedLimits = false;
}
