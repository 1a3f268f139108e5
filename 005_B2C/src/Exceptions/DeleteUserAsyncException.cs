/*
 * Reports a failed user deletion and puts the user id into its message.
 */
namespace B2C.Exceptions
{
    public class DeleteUserAsyncException : Exception
    {
        public DeleteUserAsyncException(string userId) : base(string.Format("Error while deleting user with user id: {0}", userId))
        {
        }
    }
}
