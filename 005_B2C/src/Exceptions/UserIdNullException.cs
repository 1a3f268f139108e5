/*
 * Carries a message from the caller about a missing user id.
 */
namespace B2C.Exceptions
{
    public class UserIdNullException : Exception
    {
        public UserIdNullException(string message) : base(message)
        {
        }
    }
}
