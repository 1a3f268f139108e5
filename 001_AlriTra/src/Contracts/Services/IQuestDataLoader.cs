namespace AlriTra.Contracts.Services;

public interface IQuestDataLoader
{
    /// <summary>
    /// Passing a child id restricts loading to that child. It defaults to null.
    /// </summary>
    System.Threading.Tasks.Task<QuestFamilySnapshot> LoadAsync(
        string? onlyChildUserId = null,
        System.Threading.CancellationToken cancellationToken = default);

    /// <summary>
    /// Loads pending review chores for <paramref name="childUserId"/>, labelled with
    /// the supplied <paramref name="childName"/>.
    /// </summary>
    System.Threading.Tasks.Task<AlriTra.Models.ChoreRewardChildGroup?> LoadChildAsync(
        string familyId,
        string childUserId,
        string childName,
        System.Threading.CancellationToken cancellationToken = default);

    /// <summary>
    /// Returns the number of pending chore-review rows.
    /// </summary>
    System.Threading.Tasks.Task<int> LoadPendingCountAsync(
        System.Threading.CancellationToken cancellationToken = default);
}
