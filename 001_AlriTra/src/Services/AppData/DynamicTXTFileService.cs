/*
 * Keeps a case-insensitive set of text lines built from two sources: a bundled list in the install
 * Data folder, and a per-user list under local application data. The constructor merges both
 * sources once. After that, Contains, Add, Remove, Clear and the range methods work only on the
 * in-memory set. Each accepted change rewrites the whole per-user file from that set, so bundled
 * entries are copied into it after the first change. A failed load turns saving off for the
 * object's lifetime.
 */
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Contracts.Files;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Contracts.Services.AppData;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace AlriTra.Services.AppData
{
    public class DynamicTXTFileService<T> : IDynamicTXTFileService<T> where T : ITXT
    {
        private readonly IFileService _fileService;
        private readonly ILoggerService _loggerService;
        private readonly string _localApplicationData;
        private readonly HashSet<string> _data;
        private readonly string _baseDirectory = AppContext.BaseDirectory;
        private readonly string _userFileName = string.Empty;
        private const string _localFolder = "Data";
        private readonly bool _loadFailed;

        public string FilePath { get; }
        public DynamicTXTFileService()
        {
            try
            {
                // T needs a public parameterless constructor; if creating it throws, the catch
                // below marks the load as failed.
                string fileName = Activator.CreateInstance<T>().FileName;

                _loggerService = App.GetService<ILoggerService>()!;
                _fileService = App.GetService<IFileService>()!;
                // Puts the user id before the extension, e.g. "Games.txt" with id "42" becomes
                // "Games.42.txt".
                _userFileName = fileName.Replace("txt", $"{App.GetService<IUserInfoStorageService>().GetUserId()}.txt");
                _localApplicationData = Path.Combine(
                    Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
                    $"AlriTra/{_localFolder}"
                );
                FilePath = Path.Combine(_baseDirectory, _localFolder, fileName);

                // A missing bundled file reads as an empty list; the install folder is not written.
                var _dataInresource = File.Exists(FilePath) ? File.ReadAllLines(FilePath) : [];
                var _dataExternal = _fileService.ReadTXT(_localApplicationData, _userFileName);

                int index = 0;
                // Bundled lines are copied first, then user lines. The HashSet then drops later
                // duplicates that differ only in letter case, so the first one seen is kept.
                string[] combinedData = new string[_dataInresource.Length + _dataExternal.Length];

                ReadOnlySpan<string> allInResource = new(_dataInresource);
                allInResource.CopyTo(new Span<string>(combinedData).Slice(index, allInResource.Length));

                index += allInResource.Length;

                ReadOnlySpan<string> allExternal = new(_dataExternal);
                allExternal.CopyTo(new Span<string>(combinedData).Slice(index, allExternal.Length));

                index += allExternal.Length;

                _data = new HashSet<string>(combinedData, StringComparer.OrdinalIgnoreCase);
            }
            catch (Exception ex)
            {
                // Any failure while loading leaves an empty set, and the services may also remain
                // unset, so later saves are skipped to keep the stored user file intact.
                _loggerService?.LogException(ex);
                _loadFailed = true;
                _data = new HashSet<string>(StringComparer.OrdinalIgnoreCase);
            }
        }

        public bool Contains(string title)
        {
            if (!IsValid(title))
            {
                return false;
            }

            // Lookup trims the input and ignores case, while bundled lines are stored exactly as
            // read.
            return _data.Contains(title.Trim());
        }

        public void Add(string title)
        {
            if (!IsValid(title))
            {
                return;
            }

            // A duplicate or case variant leaves the set unchanged, but the file is still
            // rewritten.
            _data.Add(title.Trim());

            Save();
        }

        public void Remove(string title)
        {
            if (!IsValid(title))
            {
                return;
            }

            // Removal ignores case, so "Chess" removes "chess". A bundled entry removed here is
            // still in the bundled file, so it returns on the next load.
            _data.Remove(title.Trim());

            Save();
        }

        public void AddRange(IEnumerable<string> titles)
        {
            if (!IsValid(titles))
            {
                return;
            }

            // Each title is trimmed before merging, as in Add.
            _data.UnionWith(titles.Select(t => t.Trim()));

            Save();
        }

        public void RemoveRange(IEnumerable<string> titles)
        {
            if (!IsValid(titles))
            {
                return;
            }

            _data.ExceptWith(titles.Select(t => t.Trim()));

            Save();
        }

        public IEnumerable<string> Get()
        {
            // Returns the live set, not a copy. If Add or Remove runs while a caller is
            // enumerating it, that enumeration throws.
            return _data;
        }

        public void Clear()
        {
            // Clears without validation and saves the empty set, but bundled entries come back on
            // the next load.
            _data.Clear();

            Save();
        }

        private void Save()
        {
            if (_loadFailed)
            {
                return;
            }

            try
            {
                // Writes the full set, bundled entries included. A write error is only logged, and
                // the in-memory set keeps the change.
                _fileService.SaveAsTXT(_localApplicationData, _userFileName, _data.ToArray());
            }
            catch (Exception ex)
            {
                _loggerService.LogException(ex);
            }
        }

        private bool IsValid(string title) => !string.IsNullOrEmpty(title);
        /// <summary>
        /// A null or empty sequence skips both the change and the save.
        /// </summary>
        private bool IsValid(IEnumerable<string> titles) => titles is not null && titles.Any();
    }
}
