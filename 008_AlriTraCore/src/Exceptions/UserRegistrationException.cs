/*
 * Plain exception with no added members: empty, message, and message-plus-inner constructors.
 */
using System;

namespace AlriTra.Core.Exceptions;

public class UserRegistrationException : Exception
{
    public UserRegistrationException() { }
    public UserRegistrationException(string message) : base(message) { }
    public UserRegistrationException(string message, Exception inner) : base(message, inner) { }
}
