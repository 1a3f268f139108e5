namespace AlriTra.Contracts.Services;

public interface IQuestDecisionHandle
{
    /// <summary>
    /// The decisions that TryUndo would cancel.
    /// </summary>
    System.Collections.Generic.IReadOnlyList<QuestDecision> Decisions { get; }
    /// <summary>Cancels the pending commit. Returns false when undo is no longer possible.</summary>
    bool TryUndo();
}
