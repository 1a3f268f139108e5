namespace AlriTra.Core.Contracts.Services;

/// <summary>
/// Writes a small ACL-protected file that the watchdog's monitor loop polls.
/// When the file exists and its deadline is still in the future, the watchdog
/// skips its kill/prune cycle for a bounded window. The file is deleted by the
/// watchdog on resume; expired files are ignored by readers.
///
/// Used by the platform-native Suspend Supervision action.
/// </summary>
public interface IWatchdogSuspendStore
{
    /// <summary>
    /// Duration is the length of the window; the watchdog skips enforcement only until that
    /// deadline.
    /// </summary>
    void WriteSuspendRequest(TimeSpan duration);
}
