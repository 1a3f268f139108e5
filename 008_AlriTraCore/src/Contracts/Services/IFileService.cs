/*
 * Contract for typed and text-line reads and writes by folder path and file name, plus deletion.
 * Both read methods return nullable results.
 */
namespace AlriTra.Core.Contracts.Services;

public interface IFileService
{
    T? Read<T>(string folderPath, string fileName);
    string[]? ReadTXT(string folderPath, string fileName);
    void Save<T>(string folderPath, string fileName, T content);
    void SaveAsTXT(string folderPath, string fileName, string[] content);
    void Delete(string folderPath, string fileName);
}
