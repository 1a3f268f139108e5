using AlriTra.Models;

namespace AlriTra.Helpers;

/// <summary>Keeps one stable row object per chore so approval cards can animate in place.</summary>
internal static class ApprovalRows
{
    /// <summary>
    /// Reuses the caller's row for each chore id and adds new ones to the dictionary, so the same
    /// object survives refreshes; newest first by completion time, falling back to creation time.
    /// </summary>
    public static List<ApprovalRowItem> Build(
        Dictionary<string, ApprovalRowItem> rows,
        IEnumerable<ChoreRewardItem> waiting,
        DateTime utcNow)
    {
        return waiting
            .OrderByDescending(c => c.CompletedAt ?? c.CreatedAt)
            .Select(chore =>
            {
                if (!rows.TryGetValue(chore.Id, out var row))
                {
                    return rows[chore.Id] = new ApprovalRowItem(chore, utcNow);
                }

                // An existing row is updated in place rather than replaced, keeping the card bound
                // to the same instance.
                row.Refresh(chore, utcNow);
                // A chore that came back from reject / mark-used is waiting again, not
                // resolving — clear any stale outcome so its card shows the buttons.
                row.Outcome = ApprovalOutcome.None;
                return row;
            })
            .ToList();
    }

    /// <summary>
    /// Drops rows whose chore id is no longer waiting, compared ordinally, so the dictionary does
    /// not grow across refreshes.
    /// </summary>
    public static void Prune(Dictionary<string, ApprovalRowItem> rows, IEnumerable<ChoreRewardItem> stillWaiting)
    {
        var ids = stillWaiting.Select(c => c.Id).ToHashSet(StringComparer.Ordinal);
        // Keys are copied to a list first because removing while enumerating the dictionary's keys
        // would throw.
        foreach (var id in rows.Keys.Where(id => !ids.Contains(id)).ToList())
        {
            rows.Remove(id);
        }
    }
}
