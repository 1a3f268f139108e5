/*
 * Plain exception built from a message, optionally wrapping the exception that caused it.
 */
using System;

namespace AlriTra.Core.Exceptions;

public class ReadFromFileException : Exception
{
    public ReadFromFileException(string message) : base(message) { }

    public ReadFromFileException(string message, Exception innerException) : base(message, innerException) { }
}
