/*
 * Raises a one-time warning when a signed-in child uses an administrator Windows account.
 * CheckAndWarnAsync asks ShouldWarn, which checks both conditions under a lock and sets the warned
 * flag in the same step, so concurrent calls produce at most one warning for each instance. The
 * warning is always logged, and it is sent as a child usage notification only when a notification
 * client was supplied. Sending errors are logged, not thrown.
 */
using System.Text.Json;
using ApplicationInsights.Core.Interfaces;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Services;
using AlriTra.Services.DTO.Notifications;

namespace AlriTra.Services;

/// <summary>
/// Warns the parent (via a system notification) when a child's Windows account is an administrator. An
/// administrator account can bypass every AlriTra enforcement (close app, kill game), so time limits are
/// advisory until the child is moved to a standard user.
/// </summary>
public sealed class ChildAccountSecurityMonitor
{
    private readonly IWindowsAccountSecurity _accountSecurity;
    private readonly ICurrentUserService _currentUserService;
    private readonly ILoggerService _logger;
    private readonly INotificationApiClient _notificationApiClient;
    /// <summary>
    /// Set once and never cleared, so each instance warns at most once.
    /// </summary>
    private bool _warned;
    private readonly object _sync = new();

    public ChildAccountSecurityMonitor(
        IWindowsAccountSecurity accountSecurity,
        ICurrentUserService currentUserService,
        ILoggerService logger,
        INotificationApiClient notificationApiClient = null)
    {
        _accountSecurity = accountSecurity;
        _currentUserService = currentUserService;
        _logger = logger;
        // Optional; when it is null, the warning is only logged.
        _notificationApiClient = notificationApiClient;
    }

    public async Task CheckAndWarnAsync()
    {
        if (!ShouldWarn())
        {
            return;
        }

        _logger.LogInformation("Child is signed in to an administrator Windows account. Enforcement can be bypassed; move the child to a standard user account.");

        if (_notificationApiClient is null)
        {
            return;
        }

        try
        {
            // The explanation goes in as a single-entry dictionary serialized to JSON for the
            // Metadata field.
            var metadata = JsonSerializer.Serialize(new Dictionary<string, string>
            {
                ["AdminAccount"] = "The child is signed in to an administrator Windows account, which can bypass AlriTra enforcement. Move them to a standard user account."
            });

            // Uses the child usage notification shape with fixed values, and zero remaining
            // minutes, to mark a security event instead of a time violation.
            await _notificationApiClient.CreateChildUsageNotificationAsync(new CreateChildUsageNotificationRequest
            {
                GameName = "Windows account",
                UsageType = "Security",
                RemainingMinutes = 0,
                ViolationReason = "SecurityEvent",
                Metadata = metadata
            });
        }
        catch (Exception ex)
        {
            // Not retried: the warned flag is already set, so a failed send stays unsent for this
            // instance.
            _logger.LogException(ex);
        }
    }

    private bool ShouldWarn()
    {
        lock (_sync)
        {
            if (_warned)
            {
                return false;
            }

            // A non-child or non-administrator check leaves the flag unset, so later calls check
            // again and can still warn if conditions change.
            if (!_currentUserService.IsChild() || !_accountSecurity.IsCurrentAccountAdministrator())
            {
                return false;
            }

            _warned = true;
            return true;
        }
    }
}
