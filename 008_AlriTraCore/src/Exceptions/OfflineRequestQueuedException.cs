using System;

namespace AlriTra.Core.Exceptions;

/// <summary>
/// Synthetic signal raised by <see cref="HttpRequestHandler"/> when a mutating call has been
/// captured by <see cref="OfflineQueueStore"/> instead of going to the network. The client treats
/// this as "the action was accepted, but it will only take effect once we reconnect".
/// </summary>
public class OfflineRequestQueuedException : Exception
{
    /// <summary>
    /// The default message is shown to the user, so it should stay readable.
    /// </summary>
    public const string DefaultMessage = "Action queued offline. It will sync when you're back online.";

    public OfflineRequestQueuedException() : base(DefaultMessage)
    {
    }

    public OfflineRequestQueuedException(string message) : base(message)
    {
    }

    public OfflineRequestQueuedException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
