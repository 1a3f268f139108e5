using AlriTra.Core.Services.DTO.Usage.UsageV2;

namespace AlriTra.Core.Contracts.Services.V2
{
    public interface IUsageServiceV2
    {
        Task UpsertSessionAsync(UsageSessionsDTO usage);
        /// <summary>
        /// This overload takes a list DTO, so one call can send several sessions in a batch.
        /// </summary>
        Task UpsertSessionAsync(UsageSessionsListDTO usages);
        Task AddScreenTimeSessionAsync(string userId, UsageSessionDTO stUsage);
        Task AddGameTimeSessionAsync(string userId, UsageSessionDTO gtUsage);

        Task<TimeSpan> GetTotalDurationAsync(string userId);
        Task<TimeSpan> GetTotalScreenTimeDurationAsync(string userId);
        Task<TimeSpan> GetTotalGameTimeDurationAsync(string userId);
        /// <summary>Today's cumulative usage, optionally scoped to a family.</summary>
        Task<TimeSpan> GetTodayUsageAsync(string userId, string limitType, string? familyId = null);

        /// <summary>
        /// Gets total usage duration by platform.
        /// </summary>
        Task<TimeSpan> GetTotalDurationByPlatformAsync(string userId);

        /// <summary>
        /// Gets total usage duration by device type.
        /// </summary>
        Task<TimeSpan> GetTotalDurationByDeviceAsync(string userId);

        /// <summary>
        /// Gets the user's daily usage statistics for the last 7 days, optionally scoped to a family.
        /// </summary>
        Task<List<DailySummaryDTO>> GetLast7DaysStatisticsAsync(string userId, string? familyId = null);

        /// <summary>
        /// Gets the user's daily usage statistics for a specific date, optionally scoped to a family.
        /// </summary>
        Task<DailySummaryDTO> GetDailyStatisticsAsync(string userId, string date, string? familyId = null);

        /// <summary>
        /// Today's top apps by usage, optionally scoped to a family.
        /// </summary>
        Task<TopAppsTodayDTO> GetTopAppsTodayAsync(string userId, string? familyId = null);
    }
}
