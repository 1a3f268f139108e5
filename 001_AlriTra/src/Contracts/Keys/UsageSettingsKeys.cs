/*
 * Public setting-key constants covering usage limits, warnings, breaks, notification presentation
 * and app tracking filtering.
 */
namespace AlriTra.Contracts.Keys;

public static class UsageSettingsKeys
{
    /// <summary>
    /// Each value comes from nameof, so the stored key equals the constant's name; renaming a
    /// constant changes the key and earlier saved values under the old name are no longer found.
    /// </summary>
    public const string Backup = nameof(Backup);
    public const string UsageLimitsId = nameof(UsageLimitsId);
    public const string ScreenTimeLimit = nameof(ScreenTimeLimit);
    public const string GameTimeLimit = nameof(GameTimeLimit);
    public const string IsWarningEnabled = nameof(IsWarningEnabled);
    public const string WarningLeadTime = nameof(WarningLeadTime);
    public const string ForceShutdown = nameof(ForceShutdown);
    /// <summary>
    /// The break keys group the on/off flag with interval, lead time, duration and enforcement
    /// settings.
    /// </summary>
    public const string IsBreakEnabled = nameof(IsBreakEnabled);
    public const string BreakInterval = nameof(BreakInterval);
    public const string BreakLeadTime = nameof(BreakLeadTime);
    public const string BreakDuration = nameof(BreakDuration);
    public const string BreakEnforcement = nameof(BreakEnforcement);
    /// <summary>
    /// Keys from here to the thresholds cover notification display, sound, duration, acknowledgment
    /// and appearance.
    /// </summary>
    public const string FullscreenNotificationsEnabled = nameof(FullscreenNotificationsEnabled);
    public const string NotificationSoundEnabled = nameof(NotificationSoundEnabled);
    public const string NotificationSoundPath = nameof(NotificationSoundPath);
    public const string CriticalNotificationDuration = nameof(CriticalNotificationDuration);
    public const string NormalNotificationDuration = nameof(NormalNotificationDuration);
    public const string RequireAcknowledgmentForCritical = nameof(RequireAcknowledgmentForCritical);
    public const string NotificationOpacity = nameof(NotificationOpacity);
    public const string NotificationTheme = nameof(NotificationTheme);
    public const string NotificationCornerPosition = nameof(NotificationCornerPosition);
    public const string CustomWarningThresholdsEnabled = nameof(CustomWarningThresholdsEnabled);
    public const string WarningThresholds = nameof(WarningThresholds);
    public const string CriticalThresholds = nameof(CriticalThresholds);
    public const string AppTrackingFilterMode = nameof(AppTrackingFilterMode);
}
