/*
 * The message is prefixed with the family user id when one is given; otherwise it gets only a
 * leading space.
 */
using System;

namespace AlriTra.Core.Exceptions;

public class GetUsageExceptions : Exception
{
    public GetUsageExceptions(string message, string familyUserId = null)
        : base(string.IsNullOrWhiteSpace(familyUserId) ? $" {message}" : $"Error when fetching usage for family user: {familyUserId} {message}")
    {
    }
}
