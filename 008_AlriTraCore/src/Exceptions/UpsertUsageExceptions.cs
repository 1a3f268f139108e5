/*
 * The message gets an upserting prefix naming the family user id when one is given; otherwise it
 * gets only a leading space.
 */
using System;

namespace AlriTra.Core.Exceptions;

public class UpsertUsageExceptions : Exception
{
    public UpsertUsageExceptions(string message, string familyUserId = null)
        : base(string.IsNullOrWhiteSpace(familyUserId) ? $" {message}" : $"Error when upserting usage for family user: {familyUserId} {message}")
    {
    }
}
