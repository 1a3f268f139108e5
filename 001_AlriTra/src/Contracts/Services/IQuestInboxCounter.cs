namespace AlriTra.Contracts.Services;

/// <summary>
/// Shared count of pending chore reviews for the parent-side Approval Inbox badge.
/// </summary>
public interface IQuestInboxCounter
{
    int Count { get; }

    /// <summary>
    /// Carries the new count.
    /// </summary>
    event Action<int>? CountChanged;

    System.Threading.Tasks.Task RefreshAsync();

    /// <summary>
    /// Publishes a count the caller has already obtained.
    /// </summary>
    void Report(int count);
}
