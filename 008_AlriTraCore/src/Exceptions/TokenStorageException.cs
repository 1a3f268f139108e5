/*
 * Plain exception with no added members: empty, message, and message-plus-inner-exception
 * constructors.
 */
using System;

namespace AlriTra.Core.Exceptions
{
    public class TokenStorageException : Exception
    {
        public TokenStorageException() { }
        public TokenStorageException(string message) : base(message) { }
        public TokenStorageException(string message, Exception inner) : base(message, inner) { }
    }
}
