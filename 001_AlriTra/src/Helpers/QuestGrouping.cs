using AlriTra.Models;

namespace AlriTra.Helpers;

/// The approval queue shows one card per submission. Each child's quest
/// is its own record, so records submitted together are grouped back
/// together here.
public static class QuestGrouping
{
    /// Child quests submitted together share a title, a reward and a
    /// moment they were posted, within this window of each other.
    public static readonly TimeSpan SameCreationWindow = TimeSpan.FromMinutes(2);

    public static IReadOnlyList<IReadOnlyList<ChoreRewardItem>> Group(
        IEnumerable<ChoreRewardItem> chores)
    {
        // Titles match ignoring case and surrounding spaces, and both gaming spellings count as
        // one reward kind.
        static (string Title, bool Gaming, int Minutes) Key(ChoreRewardItem chore) =>
            (chore.Title.Trim().ToUpperInvariant(), QuestFormat.IsGamingTime(chore.RewardLimitType), chore.RewardMinutes);

        var groups = new List<IReadOnlyList<ChoreRewardItem>>();
        foreach (var entry in chores.GroupBy(Key))
        {
            List<ChoreRewardItem>? current = null;
            var previous = default(DateTime);
            // The window is measured from the previous quest, not the first, so quests posted a
            // minute apart keep chaining into one card.
            foreach (var chore in entry.OrderBy(c => c.CreatedAt))
            {
                // A card that already holds this child starts a new card,
                // so one child never shows twice on the same card.
                if (current is null || chore.CreatedAt - previous > SameCreationWindow ||
                    current.Any(c => c.ChildUserId == chore.ChildUserId))
                    groups.Add(current = new List<ChoreRewardItem>());

                current.Add(chore);
                previous = chore.CreatedAt;
            }
        }
        // Newest card first, ordered by its earliest quest.
        return groups.OrderByDescending(g => g[0].CreatedAt).ToList();
    }
}
