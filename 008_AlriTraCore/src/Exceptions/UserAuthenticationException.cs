/*
 * Plain exception with no added members: empty, message, and message-plus-inner-exception
 * constructors only.
 */
using System;

namespace AlriTra.Core.Exceptions
{
    public class UserAuthenticationException : Exception
    {
        public UserAuthenticationException() { }
        public UserAuthenticationException(string message) : base(message) { }
        public UserAuthenticationException(string message, Exception inner) : base(message, inner) { }
    }
}
