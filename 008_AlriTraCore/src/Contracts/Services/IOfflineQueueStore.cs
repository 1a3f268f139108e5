/*
 * Contract for a store of OfflineQueueEntry items with enqueue, read all, remove by entry id,
 * clear and count.
 */
using AlriTra.Core.Models;

namespace AlriTra.Core.Contracts.Services;

public interface IOfflineQueueStore
{
    void Enqueue(OfflineQueueEntry entry);
    IReadOnlyList<OfflineQueueEntry> GetAll();
    void Remove(string entryId);
    void Clear();
    int Count { get; }
}
