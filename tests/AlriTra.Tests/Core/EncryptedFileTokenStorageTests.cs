using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Services;
using AlriTra.Core.Services.DTO.Auth;
using ApplicationInsights.Core.Interfaces;
using Xunit;

namespace AlriTra.Tests.Core;

// DPAPI is Windows-only: here every protect call fails, which exercises the write-failure paths.
public sealed class EncryptedFileTokenStorageTests : IDisposable
{
    /// <summary>
    /// Empty tokens are what an empty store returns, not null.
    /// </summary>
    private static readonly Tokens None = new(string.Empty, string.Empty);
    private readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
    }

    private sealed class Logger : ILoggerService
    {
        public List<Exception> Exceptions { get; } = new();
        public void LogInformation(string message, params object[] args) { }
        public void LogException(Exception e) => Exceptions.Add(e);
        public Exception LogAndReturnException(Exception e) => e;
        public void LogEvent(string eventName, Dictionary<string, string>? properties = null) { }
        public void LogMetric(string metricName, double value) { }
        public void Dispose() { }
    }

    /// <summary>
    /// Only retrieving and removing are expected; any other call throws and fails the test.
    /// </summary>
    private sealed class Legacy(Tokens tokens) : ITokenStorageService
    {
        public Tokens Tokens { get; private set; } = tokens;
        public int Reads { get; private set; }
        public Tokens? RetrieveTokens() { Reads++; return Tokens; }
        public void RemoveTokens() => Tokens = None;
        public void StoreTokens(Tokens tokens) => throw new NotSupportedException();
        public void StoreAccessToken(string accesToken) => throw new NotSupportedException();
        public void StoreRefreshToken(string refreshToken) => throw new NotSupportedException();
        public string? RetrieveAccessToken() => throw new NotSupportedException();
        public string? RetrieveRefreshToken() => throw new NotSupportedException();
        public void RemoveAccessToken() => throw new NotSupportedException();
        public void RemoveRefreshToken() => throw new NotSupportedException();
    }

    [Fact]
    public void FailedWriteKeepsTheSessionInMemoryAndLeavesNothingOnDisk()
    {
        var logger = new Logger();
        var storage = new EncryptedFileTokenStorage(_dir, logger);
        Assert.Equal(None, storage.RetrieveTokens());

        storage.StoreTokens(new Tokens("access", "refresh"));
        storage.StoreAccessToken("access2");

        // Storing the access token alone keeps the earlier refresh token in memory.
        Assert.Equal(new Tokens("access2", "refresh"), storage.RetrieveTokens());
        // Each of the two failed writes is logged once as a TokenStorageException.
        Assert.Equal(2, logger.Exceptions.OfType<TokenStorageException>().Count());
        // The folder may or may not be created; either way it holds no file.
        Assert.False(Directory.Exists(_dir) && Directory.EnumerateFiles(_dir).Any());
        // A fresh instance finds nothing, so nothing was persisted.
        Assert.Equal(None, new EncryptedFileTokenStorage(_dir, logger).RetrieveTokens());
    }

    [Fact]
    public void LegacyTokensAreKeptUntilWrittenOutAndAnEmptyLegacyStoreIsAskedOnce()
    {
        var legacy = new Legacy(new Tokens("old-access", "old-refresh"));
        var marker = Path.Combine(_dir, "auth-tokens.migrated");
        var storage = new EncryptedFileTokenStorage(_dir, new Logger(), legacy);

        // The read falls through to the legacy store, which is not cleared because the write
        // failed, so no marker is written yet.
        Assert.Equal("old-refresh", storage.RetrieveRefreshToken());
        Assert.Equal(new Tokens("old-access", "old-refresh"), legacy.Tokens);
        Assert.False(File.Exists(marker));

        // Removing tokens clears the legacy store as well.
        storage.RemoveTokens();
        Assert.Equal(None, legacy.Tokens);

        // This read finds the legacy store empty and writes the marker, even though protecting
        // fails here. The next instance then skips the legacy store, which makes two reads in all.
        Assert.Equal(None, new EncryptedFileTokenStorage(_dir, new Logger(), legacy).RetrieveTokens());
        new EncryptedFileTokenStorage(_dir, new Logger(), legacy).RetrieveTokens();
        Assert.True(File.Exists(marker));
        Assert.Equal(2, legacy.Reads);
    }
}
