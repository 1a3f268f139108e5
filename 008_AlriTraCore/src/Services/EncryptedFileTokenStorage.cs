using System.Runtime.Versioning;
using System.Security.Cryptography;
using System.Text;
using System.Text.Json;
using ApplicationInsights.Core.Interfaces;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Services.DTO.Auth;

namespace AlriTra.Core.Services;

/// <summary>
/// <see cref="ITokenStorageService"/> backed by a DPAPI-protected file in the given directory.
/// </summary>
[SupportedOSPlatform("windows")]
public sealed class EncryptedFileTokenStorage(
    string directory,
    ILoggerService logger,
    ITokenStorageService? legacyStorage = null,
    TimeSpan? readFailureBackoff = null) : ITokenStorageService
{
    internal const string FileName = "auth-tokens.dat";
    internal const string MigrationMarkerFileName = "auth-tokens.migrated";

    // Mixed into DPAPI key derivation (not a secret on its own) so another local DPAPI
    // consumer cannot decrypt our token file and vice versa.
    private static readonly byte[] Entropy = Encoding.UTF8.GetBytes("AlriTra.AuthTokens.v1");

    private const int ReadAttempts = 3;

    // Antivirus scanners don't reliably release their handle right after opening the file.
    // The backoff is what actually matters, so each failed read below costs 2 x 50 ms.
    private static readonly TimeSpan ReadRetryDelay = TimeSpan.FromMilliseconds(50);

    internal static readonly TimeSpan DefaultReadFailureBackoff = TimeSpan.FromSeconds(2);

    // How long to treat the file as unreadable after a read failure; see ReadAllBytesWithRetry.
    private readonly TimeSpan _readFailureBackoff = readFailureBackoff ?? DefaultReadFailureBackoff;

    private readonly string _directory = directory;
    private readonly string _path = Path.Combine(directory, FileName);
    private readonly string _migrationMarkerPath = Path.Combine(directory, MigrationMarkerFileName);
    private readonly ILoggerService _logger = logger;
    private readonly ITokenStorageService? _legacyStorage = legacyStorage;

    private readonly object _gate = new();
    private StoredTokens? _cache;

    // Environment.TickCount64 before which we don't retry reading an existing, readable-in-
    // principle file; see ReadAllBytesWithRetry.
    private long _readBlockedUntilTicks;

    public void StoreTokens(Tokens tokens)
    {
        // Replaces both tokens outright and ignores whatever was stored before.
        Update(_ => new StoredTokens(tokens.AccessToken, tokens.RefreshToken));
        ReportTokenSizes("signIn", tokens.AccessToken, tokens.RefreshToken);
    }

    public void StoreAccessToken(string accessToken) => Update(current => current with { AccessToken = accessToken });

    public void StoreRefreshToken(string refreshToken) => Update(current => current with { RefreshToken = refreshToken });

    public Tokens RetrieveTokens()
    {
        var stored = Load();
        return new Tokens(stored.AccessToken ?? string.Empty, stored.RefreshToken ?? string.Empty);
    }

    public string RetrieveAccessToken() => Load().AccessToken ?? string.Empty;

    public string RetrieveRefreshToken() => Load().RefreshToken ?? string.Empty;

    public void RemoveTokens()
    {
        lock (_gate)
        {
            // Caching Empty first stops later loads in this process from reading the file or
            // re-running migration.
            _cache = StoredTokens.Empty;
            // Can't delete means most likely another process currently reading or holding (a
            // backup tool, an overly aware AV). The next launch would pick up the old
            // signed-in session, so overwrite with empty tokens instead of leaving it behind.
            if (!TryDeleteFile())
            {
                TryOverwriteInPlace(StoredTokens.Empty);
            }
        }

        // Runs outside the lock. Clearing legacy storage keeps an old session from being migrated
        // back in if the marker is missing.
        RemoveLegacyTokens();
    }

    public void RemoveAccessToken() => Update(current => current with { AccessToken = null });

    public void RemoveRefreshToken() => Update(current => current with { RefreshToken = null });

    // A corrupt or unreadable file is worse than a missing one (it blocks every future sign-in),
    // so read failures are treated as "no session" rather than propagated.
    private void Update(Func<StoredTokens, StoredTokens> change)
    {
        lock (_gate)
        {
            StoredTokens current;
            try
            {
                current = LoadLocked();
            }
            catch (TokenStorageException exception)
            {
                _logger.LogException(exception);
                current = StoredTokens.Empty;
            }

            // After a failed load the change is applied to Empty. StoreAccessToken then persists
            // only the access token, and the refresh token is lost.
            var updated = change(current);
            // The cache is set before persisting, so this process keeps the new tokens even when
            // the disk write fails.
            _cache = updated;
            TryPersist(updated);
        }
    }

    private StoredTokens Load()
    {
        lock (_gate)
        {
            return LoadLocked();
        }
    }

    private StoredTokens LoadLocked()
    {
        if (_cache is not null)
        {
            return _cache;
        }

        // The file wins over legacy storage, and legacy is consulted only when no usable file
        // exists. Caching Empty means a missing file is not checked again until the next Update or
        // RemoveTokens.
        _cache = ReadFile() ?? MigrateFromLegacy() ?? StoredTokens.Empty;
        return _cache;
    }

    // Null when the file is missing or could not be decrypted.
    private StoredTokens? ReadFile()
    {
        if (!File.Exists(_path))
        {
            return null;
        }

        var bytes = ReadAllBytesWithRetry();
        try
        {
            // A JSON null literal deserializes to null and is mapped to Empty, so it reads as "no
            // session" rather than as a discard.
            return JsonSerializer.Deserialize<StoredTokens>(
                ProtectedData.Unprotect(bytes, Entropy, DataProtectionScope.CurrentUser)) ?? StoredTokens.Empty;
        }
        catch (Exception exception) when (exception is CryptographicException or JsonException)
        {
            // Not transient (wrong machine/user account or a corrupted file); discard so the
            // user can sign in again instead of being stuck with a file nothing can read.
            _logger.LogException(new TokenStorageException("Token file could not be decrypted; discarding it.", exception));
            TryDeleteFile();
            return null;
        }
    }

    private byte[] ReadAllBytesWithRetry()
    {
        // While blocked, Update catches this and writes fresh tokens. Retrieve* callers get the
        // exception instead. _cache stays null, so the first call after the window reads the file
        // again.
        if (Environment.TickCount64 < _readBlockedUntilTicks)
        {
            throw new TokenStorageException("Token file could not be read moments ago; not retrying yet.");
        }

        // attempt runs 1..ReadAttempts, so there are at most three reads and two sleeps before
        // giving up.
        var attempt = 1;
        while (true)
        {
            try
            {
                return File.ReadAllBytes(_path);
            }
            catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
            {
                // Transient sharing violations (another process still releasing the file) are worth retrying...
                if (attempt >= ReadAttempts)
                {
                    // ...until they aren't: stop hammering a stuck handle just to declare failure.
                    _readBlockedUntilTicks = Environment.TickCount64 + (long)_readFailureBackoff.TotalMilliseconds;
                    throw new TokenStorageException("Token file exists but could not be read.", exception);
                }

                Thread.Sleep(ReadRetryDelay);
                attempt++;
            }
        }
    }

    // One-time migration from the legacy storage; see MigrationMarkerFileName.
    private StoredTokens? MigrateFromLegacy()
    {
        if (_legacyStorage is null || File.Exists(_migrationMarkerPath))
        {
            return null;
        }

        Tokens tokens;
        try
        {
            tokens = _legacyStorage.RetrieveTokens();
        }
        catch (Exception exception)
        {
            _logger.LogException(exception);
            return null;
        }

        // Nothing to move, so the marker is written now and legacy storage is not queried on later
        // loads.
        if (string.IsNullOrEmpty(tokens.RefreshToken) && string.IsNullOrEmpty(tokens.AccessToken))
        {
            TryWriteMigrationMarker();
            return null;
        }

        var stored = new StoredTokens(tokens.AccessToken, tokens.RefreshToken);
        // On success TryPersist also writes the marker, which ends the migration.
        if (TryPersist(stored))
        {
            RemoveLegacyTokens();
            _logger.LogEvent("TokenStorageMigrated");
        }

        // Even if the write-out failed, return the tokens so this session still works; the next
        // load retries the migration because the marker was never written.
        ReportTokenSizes("migration", tokens.AccessToken, tokens.RefreshToken);
        return stored;
    }

    // Token sizes are reported so their growth can be watched.
    private void ReportTokenSizes(string source, string? accessToken, string? refreshToken) =>
        _logger.LogEvent("TokensStored", new Dictionary<string, string>
        {
            ["source"] = source,
            ["accessTokenLength"] = (accessToken?.Length ?? 0).ToString(),
            ["refreshTokenLength"] = (refreshToken?.Length ?? 0).ToString()
        });

    // Write-then-rename so a crash or power loss mid-write can't leave a truncated file where
    // the previous valid one was.
    private bool TryPersist(StoredTokens tokens)
    {
        // The temporary file sits beside the target so File.Move is a rename within the same
        // directory.
        var temporaryPath = _path + ".tmp";
        try
        {
            var protectedBytes = ProtectedData.Protect(
                JsonSerializer.SerializeToUtf8Bytes(tokens), Entropy, DataProtectionScope.CurrentUser);

            Directory.CreateDirectory(_directory);

            using (var stream = new FileStream(temporaryPath, FileMode.Create, FileAccess.Write, FileShare.None))
            {
                stream.Write(protectedBytes);
                // Flush(true) forces the bytes to disk before the rename makes them the live file.
                stream.Flush(true);
            }

            // overwrite: true replaces the previous file in a single step.
            File.Move(temporaryPath, _path, overwrite: true);
            TryWriteMigrationMarker();
            return true;
        }
        catch (Exception exception)
        {
            _logger.LogException(new TokenStorageException("Tokens could not be written to disk.", exception));
            TryDelete(temporaryPath);
            return false;
        }
    }

    // Fallback for when the file can't be deleted (most likely still being opened by another
    // process); the next launch then sees empty tokens instead of the previous session.
    private void TryOverwriteInPlace(StoredTokens tokens)
    {
        try
        {
            var protectedBytes = ProtectedData.Protect(
                JsonSerializer.SerializeToUtf8Bytes(tokens), Entropy, DataProtectionScope.CurrentUser);

            using var stream = new FileStream(
                _path, FileMode.Create, FileAccess.Write,
                FileShare.ReadWrite | FileShare.Delete);
            stream.Write(protectedBytes);
            stream.Flush(true);
        }
        catch (Exception exception)
        {
            _logger.LogException(new TokenStorageException("Token file could not be deleted or cleared on sign-out.", exception));
        }
    }

    // Presence (not contents) is what matters here.
    private void TryWriteMigrationMarker()
    {
        if (File.Exists(_migrationMarkerPath))
        {
            return;
        }

        try
        {
            Directory.CreateDirectory(_directory);
            // An empty file is enough because only its existence is checked.
            File.WriteAllBytes(_migrationMarkerPath, []);
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            _logger.LogException(exception);
        }
    }

    private void RemoveLegacyTokens()
    {
        try
        {
            _legacyStorage?.RemoveTokens();
        }
        catch (Exception exception)
        {
            _logger.LogException(exception);
        }
    }

    private bool TryDeleteFile() => TryDelete(_path);

    // A file handle another process still holds fails the delete; callers treat that as
    // best-effort rather than an error.
    private bool TryDelete(string path)
    {
        try
        {
            File.Delete(path);
            return true;
        }
        catch (Exception exception) when (exception is IOException or UnauthorizedAccessException)
        {
            _logger.LogException(exception);
            return false;
        }
    }

    /// <summary>
    /// A null field means that token was removed; the Retrieve* methods turn it into an empty
    /// string.
    /// </summary>
    private sealed record StoredTokens(string? AccessToken, string? RefreshToken)
    {
        public static readonly StoredTokens Empty = new(null, null);
    }
}
