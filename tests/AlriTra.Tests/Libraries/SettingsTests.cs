using Configurations;
using Xunit;

namespace AlriTra.Tests.Libraries;

[Collection("Backend")]
public class SettingsTests
{
    [Fact]
    public void ShippedFilesBindEverySectionTheLibrariesRead()
    {
        // A trailing slash makes relative request paths append to the base address instead of
        // replacing its last segment.
        Assert.EndsWith("/", ConfigurationManager.HttpClientSettings.BaseAddress);
        Assert.StartsWith("http://127.0.0.1", ConfigurationManager.HttpClientSettings.BaseAddress);
        Assert.True(ConfigurationManager.HttpClientSettings.TimeoutSeconds > 0);
        Assert.True(ConfigurationManager.B2C.Timeout > 0);
        Assert.StartsWith("http://127.0.0.1", ConfigurationManager.B2C.Instance);
        Assert.NotEmpty(ConfigurationManager.B2C.Scopes);
        Assert.False(string.IsNullOrEmpty(ConfigurationManager.SessionSettings.FileName));
        Assert.False(string.IsNullOrEmpty(ConfigurationManager.FullTrustProcesses.Tray));
        Assert.False(string.IsNullOrEmpty(ConfigurationManager.LocalFilePaths.Games));
        Assert.Equal("10", ConfigurationManager.GetValue("UpdateSettings:TimeoutSeconds"));
        // A missing key yields null rather than throwing.
        Assert.Null(ConfigurationManager.GetValue("HttpClientSettings:Missing"));
    }

    [Fact]
    public void MissingSectionYieldsDefaultsNotNull()
    {
        // A missing section binds to a default instance with empty strings, not to null.
        var section = ConfigurationManager.GetSection<Configurations.Core.StartupSettings_Contract>("NoSuchSection");

        Assert.Equal(string.Empty, section.Environment);
        Assert.False(section.EnableAutostart);
    }
}
