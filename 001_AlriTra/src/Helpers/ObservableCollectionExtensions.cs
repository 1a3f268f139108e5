/*
 * Adds a sequence to an ObservableCollection one item at a time, so each item raises its own
 * change notification. UpdateRange clears the collection first and then adds.
 */
using System.Collections.ObjectModel;

namespace AlriTra.Helpers;
public static class ObservableCollectionExtensions
{
    public static void AddRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
    {
        foreach (var item in items)
        {
            collection.Add(item);
        }
    }

    public static void UpdateRange<T>(this ObservableCollection<T> collection, IEnumerable<T> items)
    {
        collection.Clear();
        collection.AddRange(items);
    }

    /// <summary>
    /// The callback is awaited after each add and before the next item, so it always sees its item
    /// already in the collection.
    /// </summary>
    public static async Task AddRangeAsync<T>(this ObservableCollection<T> collection, IEnumerable<T> items, Func<T, Task>? asyncCallback = null)
    {
        foreach (var item in items)
        {
            collection.Add(item);

            if (asyncCallback != null)
            {
                await asyncCallback(item);
            }
        }
    }
}
