/*
 * Reads and writes files under a folder, as JSON via Newtonsoft.Json or as plain text lines,
 * through the IFile and IDirectory abstractions so the file system can be substituted. Every
 * method catches all exceptions and logs them through ILoggerService: Read then returns default,
 * ReadTXT an empty array, and the write and delete methods simply return. Save and SaveAsTXT
 * create the folder before writing.
 */
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Contracts.Services;
using Newtonsoft.Json;
using System;
using System.IO;
using System.IO.Abstractions;
using System.Text;

namespace AlriTra.Core.Services;

public class FileService : IFileService
{
    public FileService(ILoggerService logger, IFile file, IDirectory directory)
    {
        _logger = logger;
        _file = file;
        _directory = directory;
    }
    private readonly IFile _file;
    private readonly IDirectory _directory;
    private readonly ILoggerService _logger;

    public T? Read<T>(string folderPath, string fileName)
    {
        try
        {
            var path = Path.Combine(folderPath, fileName);
            // A missing file and a failed read or parse both return default(T), so callers cannot
            // tell them apart.
            if (_file.Exists(path))
            {
                var content = _file.ReadAllText(path);
                return JsonConvert.DeserializeObject<T>(content);
            }
            return default;
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            return default;
        }
    }

    public string[] ReadTXT(string folderPath, string fileName)
    {
        try
        {
            var path = Path.Combine(folderPath, fileName);
            // ReadAllLines returns one entry per line; an existing empty file gives an empty
            // array, the same as a missing one.
            if (_file.Exists(path))
                return _file.ReadAllLines(path);
            return Array.Empty<string>();
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            return Array.Empty<string>();
        }
    }

    public void Save<T>(string folderPath, string fileName, T content)
    {
        try
        {
            // Creating the folder first lets the first save into a new folder succeed instead of
            // throwing DirectoryNotFoundException.
            if (!_directory.Exists(folderPath))
            {
                _directory.CreateDirectory(folderPath);
            }
            string jsonContent = JsonConvert.SerializeObject(content);
            // WriteAllText replaces any existing file; Newtonsoft defaults apply, so null
            // properties are written and no indentation is added.
            _file.WriteAllText(Path.Combine(folderPath, fileName), jsonContent, Encoding.UTF8);
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }
    }

    public void SaveAsTXT(string folderPath, string fileName, string[] content)
    {
        try
        {
            if (!_directory.Exists(folderPath))
            {
                _directory.CreateDirectory(folderPath);
            }
            _file.WriteAllLines(Path.Combine(folderPath, fileName), content, Encoding.UTF8);

        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }
    }

    public void Delete(string folderPath, string fileName)
    {
        try
        {
            // A null fileName returns without touching the file system, and a missing file is also
            // a no-op, so Delete can be called repeatedly.
            if (fileName != null && _file.Exists(Path.Combine(folderPath, fileName)))
            {
                _file.Delete(Path.Combine(folderPath, fileName));
            }
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
        }
    }
}
