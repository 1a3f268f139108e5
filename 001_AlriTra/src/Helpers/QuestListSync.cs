using System.Collections.ObjectModel;
using AlriTra.Models;

namespace AlriTra.Helpers;

// Keeps a bound list of quest rows in step with the quests the server
// sent. When the ids arrive in the same order the bound rows are
// updated in place, so the list keeps its scroll position.
//
// Otherwise the list rebuilds by id, reusing every row that still has
// a quest.
internal static class QuestListSync
{
    public static void SyncRows(
        ObservableCollection<ChildQuestRow> target,
        IReadOnlyList<ChoreRewardItem> chores,
        DateTime utcNow,
        Func<ChoreRewardItem, DateTime, ChildQuestRow> create)
    {
        // A row keeps its record until the quest changes, so an unchanged
        // record only needs its relative times refreshed.
        if (target.Count == chores.Count &&
            Enumerable.Zip(target, chores).All(pair => pair.First.Id == pair.Second.Id))
        {
            // Ids match position by position here, so each row only takes the quest at its own
            // index.
            for (var i = 0; i < chores.Count; i++)
            {
                var row = target[i];
                // Checks for the same object, not equal values, so a fresh copy from a poll always
                // gets a full refresh.
                if (ReferenceEquals(row.Chore, chores[i]))
                    row.RefreshRelativeTimes(utcNow);
                else
                    row.Refresh(chores[i], utcNow);
            }
            return;
        }

        // ToDictionary throws if two bound rows share an id.
        var rows = target.ToDictionary(row => row.Id);
        var synced = new List<ChildQuestRow>(chores.Count);
        foreach (var chore in chores)
        {
            if (rows.TryGetValue(chore.Id, out var row))
            {
                row.Refresh(chore, utcNow);
                synced.Add(row);
            }
            else
            {
                synced.Add(create(chore, utcNow));
            }
        }
        // The bound collection is only touched here, after every row is ready, and it ends in the
        // server's order.
        CollectionSync.SyncById(target, synced, row => row.Id);
    }
}
