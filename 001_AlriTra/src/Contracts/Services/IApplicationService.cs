using AlriTra.Core.Models.Usage;

namespace AlriTra.Contracts.Services;

public interface IApplicationService
{
    /// <summary>
    /// The separate exit paths below exist so that authorized and signed-out exits are
    /// distinguished from this plain one.
    /// </summary>
    void ExitApplication();
    /// <summary>
    /// Exits the application through an authorized path.
    /// </summary>
    void ExitApplicationAuthorized();
    /// <summary>
    /// Sign-out exit path.
    /// </summary>
    void ExitApplicationSignedOut();
    /// <summary>
    /// Disarms exit protection before an authorized exit.
    /// </summary>
    void DisarmProtectionForAuthorizedExit();
    void SetAsMainWindow();
    /// <summary>
    /// Defaults to an empty message, a shown notification and the TimeLimitExceeded reason.
    /// </summary>
    void ShutDownMachine(ActivityType activityType, string message = "", bool showNotification = true, AlriTra.Core.Models.Enforcement.EnforcementReason reason = AlriTra.Core.Models.Enforcement.EnforcementReason.TimeLimitExceeded);
    bool HasExistingProcess();
    void MinimizeApplication();
    /// <summary>
    /// Terminates the active game process.
    /// </summary>
    /// <param name="activityType">The activity type for system usage tracking</param>
    /// <param name="message">The message for the shutdown</param>
    /// <param name="showNotification">Whether to show a notification to the user</param>
    void ShutDownActiveGame(ActivityType activityType, string message = "", bool showNotification = true);

    /// <summary>
    /// Closes the given game processes without shutting down the machine.
    /// </summary>
    void KillGameProcesses(IReadOnlyList<int> processIds, ActivityType activityType, string message, bool showNotification = true);
    /// <summary>Cancels a pending machine shutdown.</summary>
    void CancelShutDownMachine();
    /// <summary>
    /// Cancels a pending enforced logoff.
    /// </summary>
    void CancelEnforcedLogoff();
}
