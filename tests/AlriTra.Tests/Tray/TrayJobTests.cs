using System.Diagnostics;
using AlriTra.Core.Services;
using Configurations;
using Xunit;

namespace AlriTra.Tests.Tray;

public class TrayJobTests
{
    [Fact]
    public void SessionFileIsCreatedActiveAndCarriesLockStateToTheApp()
    {
        var settings = ConfigurationManager.SessionSettings;
        // The service joins the folder with backslashes: nested folders on Windows, one folder named
        // "Packages\AlriTra\LocalState" on Linux. Either way the file is found again at this path.
        var path = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData),
            $@"{settings.BaseDirectory}\{settings.PackageName}\{settings.TargetFolder}",
            settings.FileName);
        var folderExisted = Directory.Exists(Path.GetDirectoryName(path));
        var saved = File.Exists(path) ? File.ReadAllBytes(path) : null;
        try
        {
            if (saved != null) File.Delete(path);

            var service = new UserSessionFileService(); // tray start-up
            Assert.True(File.Exists(path));
            Assert.Equal("True", service.ReadFile(settings.FileName));

            service.WriteFile(false.ToString(), settings.FileName); // session lock
            Assert.Equal("False", new UserSessionFileService().ReadFile(settings.FileName));
            Assert.DoesNotContain("False", File.ReadAllText(path));
            var written = File.ReadAllBytes(path);
            service.WriteFile(false.ToString(), settings.FileName);
            Assert.NotEqual(written, File.ReadAllBytes(path)); // no two writes share a key stream

            File.WriteAllText(path, "not encrypted");
            Assert.Equal(string.Empty, service.ReadFile(settings.FileName));
            File.Delete(path);
            Assert.False(service.FileExists(settings.FileName)); // the tray's 50 s timer re-creates it
            Assert.Equal(string.Empty, service.ReadFile(settings.FileName));
        }
        finally
        {
            if (saved != null) File.WriteAllBytes(path, saved);
            else if (!folderExisted) Directory.Delete(Path.GetDirectoryName(path)!, recursive: true);
            else if (File.Exists(path)) File.Delete(path);
        }
    }

    [Fact]
    public void LookupByNameNeverReturnsTheCallingProcess()
    {
        // The tray exits at start-up when another process already has its name.
        var self = Process.GetCurrentProcess();
        var service = new ProcessService();

        Assert.DoesNotContain(service.GetByName(self.ProcessName), p => p.Id == self.Id);
        Assert.NotEqual(self.Id, service.GetExistingProcess(self.ProcessName)?.Id);
        Assert.NotEqual(self.Id, service.GetCurrentProcess(self.ProcessName)?.Id);
    }

    [Fact]
    public void MainAppIsRelaunchedOnlyOnceItsProcessIsGone()
    {
        // A copy of sleep stands in for the main app, under a name of its own so that no other
        // process (another test's) shares it.
        var name = "at" + Guid.NewGuid().ToString("N")[..8];
        var folder = Directory.CreateTempSubdirectory("alritra-t2-").FullName;
        var exe = Path.Combine(folder, name);
        File.Copy("/bin/sleep", exe);
        var service = new ProcessService();
        using var app = Process.Start(exe, "30");
        try
        {
            Assert.Equal(app.Id, service.GetCurrentProcess(name)?.Id);

            app.Kill();
            app.WaitForExit();
            Assert.Null(service.GetExistingProcess(name));
        }
        finally
        {
            if (!app.HasExited)
            {
                app.Kill();
            }

            Directory.Delete(folder, recursive: true);
        }
    }
}
