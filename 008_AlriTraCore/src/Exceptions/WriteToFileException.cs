/*
 * Plain exception built from a message, optionally wrapping the exception that caused it.
 */
using System;

namespace AlriTra.Core.Exceptions;

public class WriteToFileException : Exception
{
    public WriteToFileException(string message) : base(message) { }

    public WriteToFileException(string message, Exception innerException) : base(message, innerException) { }
}
