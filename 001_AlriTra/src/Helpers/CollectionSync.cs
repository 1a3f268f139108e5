using System.Collections.ObjectModel;

namespace AlriTra.Helpers;

/// <summary>
/// Order-aware sync of an ObservableCollection to a desired order, preserving identity for kept
/// items (in-place replacement when an id keeps its position) so bound cards aren't torn down on
/// each refresh.
/// </summary>
internal static class CollectionSync
{
    public static void SyncById<T>(
        ObservableCollection<T> target,
        IReadOnlyList<T> desired,
        Func<T, string> key)
    {
        var desiredIds = desired.Select(key).ToHashSet(StringComparer.Ordinal);

        // Remove those no longer present
        for (var i = target.Count - 1; i >= 0; i--)
        {
            if (!desiredIds.Contains(key(target[i])))
            {
                target.RemoveAt(i);
            }
        }

        // Bring to the desired order
        for (var i = 0; i < desired.Count; i++)
        {
            var d = desired[i];
            if (i < target.Count && key(target[i]) == key(d))
            {
                // Same id at this position — replace in place to keep references
                if (!ReferenceEquals(target[i], d))
                {
                    target[i] = d;
                }
                continue;
            }

            // Find where this id currently lives and move it here
            var currentIndex = IndexOf(target, key(d), i + 1, key);
            if (currentIndex >= 0)
            {
                target.RemoveAt(currentIndex);
            }
            target.Insert(i, d);
        }
    }

    private static int IndexOf<T>(ObservableCollection<T> items, string id, int start, Func<T, string> key)
    {
        for (var i = start; i < items.Count; i++)
        {
            if (key(items[i]) == id)
            {
                return i;
            }
        }
        return -1;
    }
}
