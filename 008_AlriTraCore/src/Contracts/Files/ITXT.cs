/*
 * Contract exposing a read-only file name; implementers supply only this property.
 */
namespace AlriTra.Core.Contracts.Files;

public interface ITXT
{
    string FileName { get; }
}
