namespace B2C.Exceptions;

public partial class PasswordException : Exception
{
}
