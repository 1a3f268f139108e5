/*
 * Contract for writing, reading and checking the existence of session files by file name.
 */
namespace AlriTra.Core.Contracts.Services;

public interface IUserSessionFileService
{
    void WriteFile(string value, string fileName);
    string ReadFile(string fileName);
    bool FileExists(string fileName);
}
