/*
 * Pushes screen and game usage to the local store or the database, either with no arguments or
 * with explicit durations.
 */
namespace AlriTra.Contracts.Services
{
    public interface IUsageSyncService
    {
        Task SyncUsageToLocalStore();
        Task SyncUsageToLocalStore(TimeSpan screenTimeUsage, TimeSpan gameTimeUsage);
        Task SyncScreenTimeToLocalStore(TimeSpan screenTimeUsage);
        Task SyncGameTimeToLocalStore(TimeSpan gameTimeUsage);
        Task SyncUsageToDatabase();
        Task SyncUsageToDatabase(TimeSpan screenTimeUsage, TimeSpan gameTimeUsage);
    }
}
