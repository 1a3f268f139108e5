/*
 * Plain exception built from a message only, with no inner exception.
 */
using System;

namespace AlriTra.Core.Exceptions;

public class GetFamilyUserException : Exception
{
    public GetFamilyUserException(string message) : base(message)
    {
    }
}
