using System;

namespace AlriTra.Core.Exceptions;

/// <summary>
/// Thrown when the parent cannot start child enforcement (GDI overlay, runtime ordering, and similar).
/// The message is user-oriented so the shell can show a clear password error instead of a generic message.
/// </summary>
public class ChildEnforcementInitializationException : Exception
{
    /// <summary>
    /// Only an inner-exception constructor exists, so the underlying cause is always kept.
    /// </summary>
    public ChildEnforcementInitializationException(string message, Exception innerException)
        : base(message, innerException)
    {
    }
}
