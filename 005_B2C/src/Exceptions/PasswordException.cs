namespace B2C.Exceptions;

public partial class PasswordException : Exception
{
    /// <summary>
    /// Names each complexity requirement that the password misses.
    /// </summary>
    public PasswordException(List<string> missingRequirements)
        : base("The password needs at least one " + string.Join(", ", missingRequirements) + ".")
    {
    }
}
