/*
 * Signals token failures. A null message becomes empty, and the second constructor keeps the
 * underlying cause.
 */
namespace B2C.Exceptions
{
    public class AzureAdTokenException : Exception
    {
        public AzureAdTokenException(string? message) : base(message ?? "")
        {
        }

        public AzureAdTokenException(string message, Exception innerException) : base(message, innerException)
        {
        }
    }
}
