/*
 * Contract for a list of string titles tied by the ITXT type T to one FilePath, with single and
 * bulk add, remove, lookup, read and clear.
 */
using AlriTra.Core.Contracts.Files;

namespace AlriTra.Core.Contracts.Services.AppData;

public interface IDynamicTXTFileService<T> where T : ITXT
{
    string FilePath { get; }
    bool Contains(string title);
    void Add(string title);
    void Remove(string title);
    void AddRange(IEnumerable<string> titles);
    void RemoveRange(IEnumerable<string> titles);
    IEnumerable<string> Get();
    void Clear();
}
