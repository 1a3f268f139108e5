/*
 * Derives from B2CException, so a handler that catches B2CException also catches request failures.
 */
namespace B2C.Exceptions
{
    public class RequestException : B2CException
    {
        public RequestException(string message, Exception innerException) : base(message, innerException)
        {
        }

        public RequestException(string message) : base(message)
        {
        }
    }
}
