/*
 * Three access levels; ReadWrite is its own value, not a flag combination.
 */
namespace B2C.Definitions.Types;

public enum Right
{
    Read,
    Write,
    ReadWrite
}
