namespace AlriTra.Contracts.Services;

public interface IApprovalCommitQueue
{
    System.TimeSpan UndoWindow { get; }
    /// <summary>
    /// Decisions commit after UndoWindow unless they are undone through the returned handle or
    /// flushed early.
    /// </summary>
    IQuestDecisionHandle Enqueue(System.Collections.Generic.IReadOnlyList<QuestDecision> decisions);
    bool IsQueued(string choreId);
    /// <summary>Commits queued decisions without waiting for the undo window.</summary>
    System.Threading.Tasks.Task FlushAsync();
    /// <summary>Fires once a queued decision has been committed.</summary>
    event System.EventHandler<QuestDecisionCommittedEventArgs>? Committed;
}
