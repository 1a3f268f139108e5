/*
 * Moves usage totals between the local store and the V2 usage API. The local-store methods write
 * the given totals straight through. SyncUsageToLocalStore() pulls today's remote totals and
 * raises the local values only where the remote one is larger, and writes nothing if UsageHelper
 * judges the pair corrupted. SyncUsageToDatabase uploads the screen-time difference between local
 * and server as one session ending now, through the session sync service when one is injected and
 * directly through the API otherwise. User ids are hashed before they are logged, and failures are
 * logged without being rethrown.
 */
using System.Security.Cryptography;
using System.Text;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.V2;
using AlriTra.Core.Services.DTO.Usage.UsageV2;
using AlriTra.Helpers.Usage;
using ApplicationInsights.Core.Interfaces;
using AlriTra.Tray.Services.Interfaces;

namespace AlriTra.Services;

public class UsageSyncService(
    IUsageService usageService,
    IUsageServiceV2 usageServiceV2,
    IUsageStorageService usageStorageService,
    ICurrentUserService currentUserService,
    ICommonDataService commonDataService,
    ILoggerService logger,
    ISessionSyncService? sessionSyncService = null) : IUsageSyncService
{
    /// <summary>
    /// The save is synchronous; the method returns an already completed task.
    /// </summary>
    public async Task SyncGameTimeToLocalStore(TimeSpan gameTimeUsage)
    {
        usageStorageService.SaveGameUsageInfo(gameTimeUsage);
        await Task.CompletedTask;
    }

    public async Task SyncScreenTimeToLocalStore(TimeSpan screenTimeUsage)
    {
        usageStorageService.SaveScreenTimeUsageInfo(screenTimeUsage);
        await Task.CompletedTask;
    }

    public async Task SyncUsageToLocalStore(TimeSpan screenTimeUsage, TimeSpan gameTimeUsage)
    {
        usageStorageService.SaveScreenTimeUsageInfo(screenTimeUsage);
        usageStorageService.SaveGameUsageInfo(gameTimeUsage);
        await Task.CompletedTask;
    }

    public async Task SyncUsageToLocalStore()
    {
        string userId = string.Empty;
        string maskedUserId = string.Empty;

        try
        {
            // User id lookup order: family member id, then reload the current user and retry, then
            // the OId; sync stops if all of these are blank.
            userId = currentUserService.GetFamilyMemberUserId();
            if (string.IsNullOrWhiteSpace(userId))
            {
                await currentUserService.SetCurrentUser();
                userId = currentUserService.GetFamilyMemberUserId();
            }

            if (string.IsNullOrWhiteSpace(userId))
            {
                userId = currentUserService.GetOId();
            }

            if (string.IsNullOrWhiteSpace(userId))
            {
                logger.LogEvent("UsageSync_V2API_Skipped", new Dictionary<string, string>
                {
                    ["Reason"] = "EmptyUserId"
                });
                return;
            }

            maskedUserId = MaskUserId(userId);
            logger.LogEvent("UsageSync_V2API_Started", new Dictionary<string, string>
            {
                ["UserIdHash"] = maskedUserId,
                ["Operation"] = "SyncUsageToLocalStore"
            });
            var familyId = currentUserService.GetFamilyId();
            var remoteScreenTime = await usageServiceV2.GetTodayUsageAsync(userId, V2UsageType.ScreenTime, familyId);
            var remoteGameTime = await usageServiceV2.GetTodayUsageAsync(userId, V2UsageType.GameTime, familyId);

            var localGameTime = usageStorageService.LoadGameUsageInfo();
            var localScreenTime = usageStorageService.LoadScreenTimeUsageInfo();
            var localUsages = new UsagesTimeSpans(localScreenTime, localGameTime);
            var serverUsages = new UsagesTimeSpans(remoteScreenTime, remoteGameTime);

            // When the pair is judged corrupted, the method logs both sides and returns before
            // writing, so the local values stay as they are.
            if (UsageHelper.IsUsageCorrupted(localUsages, serverUsages))
            {
                logger.LogEvent("UsageSync_V2API_Corrupted", new Dictionary<string, string>
                {
                    ["UserIdHash"] = maskedUserId,
                    ["LocalScreenTime"] = localScreenTime?.ToString(@"hh\:mm\:ss") ?? "null",
                    ["LocalGameTime"] = localGameTime?.ToString(@"hh\:mm\:ss") ?? "null",
                    ["RemoteScreenTime"] = remoteScreenTime.ToString(@"hh\:mm\:ss"),
                    ["RemoteGameTime"] = remoteGameTime.ToString(@"hh\:mm\:ss")
                });
                return;
            }

            // Local values are only raised. For example, with 40 local minutes and 35 remote, 40
            // is kept; with 50 remote, 50 is saved. A missing local value counts as zero, so any
            // positive remote value is saved.
            var shouldUpdateScreenTime = remoteScreenTime > (localScreenTime ?? TimeSpan.Zero);
            var shouldUpdateGameTime = remoteGameTime > (localGameTime ?? TimeSpan.Zero);

            if (shouldUpdateScreenTime)
            {
                usageStorageService.SaveScreenTimeUsageInfo(remoteScreenTime);
            }

            if (shouldUpdateGameTime)
            {
                usageStorageService.SaveGameUsageInfo(remoteGameTime);
            }

            logger.LogEvent("UsageSync_V2API_Success", new Dictionary<string, string>
            {
                ["UserIdHash"] = maskedUserId,
                ["ScreenTime"] = remoteScreenTime.ToString(@"hh\:mm\:ss"),
                ["GameTime"] = remoteGameTime.ToString(@"hh\:mm\:ss"),
                ["UpdatedScreenTime"] = shouldUpdateScreenTime.ToString(),
                ["UpdatedGameTime"] = shouldUpdateGameTime.ToString()
            });
        }
        catch (Exception e)
        {
            // Masking may not have happened yet if the failure came before the user id was
            // resolved; "unknown" marks a failure with no id at all.
            if (string.IsNullOrEmpty(maskedUserId))
            {
                maskedUserId = string.IsNullOrEmpty(userId) ? "unknown" : MaskUserId(userId);
            }

            logger.LogException(new Exception($"V2 API sync failed for userIdHash: {maskedUserId}. Local tracking will continue.", e));
            logger.LogEvent("UsageSync_V2API_Failed", new Dictionary<string, string>
            {
                ["UserIdHash"] = maskedUserId,
                ["ErrorType"] = e.GetType().Name
            });
        }
    }

    public async Task SyncUsageToDatabase()
    {
        var gameTime = usageStorageService.LoadGameUsageInfo();
        var screenTime = usageStorageService.LoadScreenTimeUsageInfo();

        // Uploads only when both totals exist for today; otherwise nothing is sent.
        if (gameTime == null || screenTime == null)
            return;

       await SyncUsageToDatabase(screenTime.Value, gameTime.Value);
    }

    public async Task SyncUsageToDatabase(TimeSpan screenTimeUsage, TimeSpan gameTimeUsage)
    {
        await SyncUsageToV2Database(screenTimeUsage, gameTimeUsage);
    }

    /// <summary>
    /// Only screen time is uploaded here.
    /// </summary>
    private async Task SyncUsageToV2Database(TimeSpan localScreenTime, TimeSpan _localGameTimeUnused)
    {
        var userId = currentUserService.GetFamilyMemberUserId();
        if (string.IsNullOrEmpty(userId))
        {
            userId = currentUserService.GetOId();
        }

        // Returns silently, without logging, when neither id is available.
        if (string.IsNullOrEmpty(userId))
        {
            return;
        }
        var maskedUserId = MaskUserId(userId);

        var familyId = currentUserService.GetFamilyId();
        // A family id is needed for the server query and for the session, so the sync is skipped
        // and logged without one.
        if (string.IsNullOrEmpty(familyId))
        {
            logger.LogEvent("UsageSync_V2Database_Skipped", new Dictionary<string, string>
            {
                ["UserIdHash"] = maskedUserId,
                ["Reason"] = "EmptyFamilyId"
            });
            return;
        }

        try
        {
            var serverScreenTime = await usageServiceV2.GetTodayUsageAsync(userId, V2UsageType.ScreenTime, familyId);
            // Example: 2 h local minus 1 h 30 min on the server gives a 30-minute delta. The delta
            // is negative when the server is ahead, and then nothing is sent.
            var deltaScreenTime = localScreenTime - serverScreenTime;

            // Cap delta to maximum 12 hours to prevent corrupted uploads
            var maxDelta = TimeSpan.FromHours(12);
            // A 15-hour delta, for example, is logged and reduced to 12 hours.
            if (deltaScreenTime > maxDelta)
            {
                logger.LogEvent("UsageSync_V2Database_DeltaCapped", new Dictionary<string, string>
                {
                    ["UserIdHash"] = maskedUserId,
                    ["Type"] = "ScreenTime",
                    ["OriginalDeltaMinutes"] = deltaScreenTime.TotalMinutes.ToString(),
                    ["CappedDeltaMinutes"] = maxDelta.TotalMinutes.ToString()
                });
                deltaScreenTime = maxDelta;
            }

          // Deltas of 10 seconds or less, including zero and negative ones, are not uploaded.
          if (deltaScreenTime.TotalSeconds > 10)
                {
                    var now = DateTime.UtcNow;
                    // The session is placed at the end of the day's usage, spanning from now minus
                    // the delta to now, in UTC.
                    var startTime = now.Subtract(deltaScreenTime);
                    
                    // VALIDATE: Check for corrupted timestamp
                    var minValidTimestamp = new DateTime(2020, 1, 1, 0, 0, 0, DateTimeKind.Utc);
                    if (startTime < minValidTimestamp)
                    {
                        logger.LogEvent("UsageSync_V2Database_CorruptedTimestamp", new Dictionary<string, string>
                        {
                            ["UserIdHash"] = maskedUserId,
                            ["Type"] = "ScreenTime",
                            ["DeltaMinutes"] = deltaScreenTime.TotalMinutes.ToString(),
                            ["CalculatedStartTime"] = startTime.ToString("o"),
                            ["Reason"] = "StartTime before minimum valid date"
                        });
                        return; // Skip corrupted record
                    }
                    
                    // Sessions go through the injected sync service when it exists; otherwise one
                    // DTO is posted straight to the API.
                    if (sessionSyncService != null)
                    {
                        var session = Core.Contracts.Session.Session.Create(false, deltaScreenTime, startTime, now);
                        sessionSyncService.AddSession(session);
                    }
                    else
                    {
                        // Start and end times are sent as round-trip ("o") UTC strings.
                        var sessionDto = new UsageSessionDTO
                        {
                            FamilyId = familyId,
                            DeviceId = commonDataService.CommonData.DeviceId,
                            PlatformOS = "Windows",
                            StartTime = startTime.ToString("o"),
                            EndTime = now.ToString("o")
                        };
                        await usageServiceV2.AddScreenTimeSessionAsync(userId, sessionDto);
                    }
                }
        }
        catch (Exception e)
        {
            logger.LogException(new Exception($"V2 database sync failed for userIdHash: {maskedUserId}", e));
        }
    }

    /// <summary>
    /// Returns the first 6 bytes of the SHA-256 hash of the UTF-8 id as 12 lowercase hex
    /// characters, or "empty" for a null or empty id.
    /// </summary>
    private static string MaskUserId(string userId)
    {
        if (string.IsNullOrEmpty(userId))
        {
            return "empty";
        }

        var bytes = SHA256.HashData(Encoding.UTF8.GetBytes(userId));
        var builder = new StringBuilder(12);
        for (int i = 0; i < 6; i++)
        {
            builder.Append(bytes[i].ToString("x2"));
        }

        return builder.ToString();
    }

    /// <summary>
    /// Reloads the current user before reading, so the family user id reflects the latest stored
    /// state.
    /// </summary>
    private async Task<string> GetFamlyUserId()
    {
        await currentUserService.SetCurrentUser();
        return currentUserService.GetFamilyUserId();
    }
}
