namespace AlriTra.Core.Exceptions;

/// <summary>
/// Carries only a message, with no inner exception or error code.
/// </summary>
public class CreateFamilyException : Exception
{
    public CreateFamilyException(string message) : base(message)
    {
    }
}
