/*
 * Finds the folder an MSIX package is installed in, and derives file paths and an application user
 * model id from it. ResolveInstallRoot tries three sources in order and caches the first hit. The
 * sources are the parent of the running service's folder, then a configured package family name
 * under Program Files\WindowsApps, then any WindowsApps folder holding AlriTra\AlriTra.exe.
 * ResolveExecutablePath and ResolveAppUserModelId both start from that cached root, so a wrong
 * root affects both. A static helper separately reads a family name from the registry package
 * repository.
 */
using System;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Logging;
using Microsoft.Win32;

namespace AlriTra.Service.Services;

public sealed class MsixInstallPathResolver
{
	private const string PackageFolderSeparator = "__";
	private static readonly Regex PackageIdentityRegex = new(
		"^(?<name>.+)_\\d+\\.\\d+\\.\\d+\\.\\d+_[^_]+$",
		RegexOptions.Compiled | RegexOptions.CultureInvariant);

	private readonly ILogger<MsixInstallPathResolver> _logger;
	private readonly string? _configuredPackageFamilyName;
	/// <summary>
	/// Reused only while its directory still exists. A null result is stored too, but because it is
	/// blank the next call looks the root up again.
	/// </summary>
	private string? _cachedInstallRoot;

	public MsixInstallPathResolver(IConfiguration configuration, ILogger<MsixInstallPathResolver> logger)
	{
		_logger = logger;
		_configuredPackageFamilyName = configuration["Watchdog:PackageFamilyName"];
	}

	public string? ResolveInstallRoot()
	{
		if (!string.IsNullOrWhiteSpace(_cachedInstallRoot) && Directory.Exists(_cachedInstallRoot))
		{
			return _cachedInstallRoot;
		}

		_cachedInstallRoot = TryResolveFromServiceLocation()
			?? TryResolveFromConfiguredFamilyName()
			?? TryResolveFromWindowsApps();
		return _cachedInstallRoot;
	}

	private string? TryResolveFromServiceLocation()
	{
		// The trailing separator is trimmed because Directory.GetParent on a path ending in a
		// separator returns that same folder instead of its parent.
		var serviceRoot = AppContext.BaseDirectory.TrimEnd(
			Path.DirectorySeparatorChar,
			Path.AltDirectorySeparatorChar);
		var candidate = Directory.GetParent(serviceRoot)?.FullName;
		if (string.IsNullOrWhiteSpace(candidate))
		{
			return null;
		}

		// A parent folder counts only if it contains AlriTra\AlriTra.exe.
		if (!File.Exists(Path.Combine(candidate, "AlriTra", "AlriTra.exe")))
		{
			return null;
		}

		return candidate;
	}

	public string? ResolveExecutablePath(string relativePath)
	{
		var root = ResolveInstallRoot();
		if (string.IsNullOrWhiteSpace(root))
		{
			return null;
		}

		// relativePath is joined as given. The path is returned only if a file exists there, so a
		// missing file and an unresolved root both give null.
		var fullPath = Path.Combine(root, relativePath);
		return File.Exists(fullPath) ? fullPath : null;
	}

	public string? ResolveAppUserModelId(string applicationId = "App")
	{
		var root = ResolveInstallRoot();
		if (string.IsNullOrWhiteSpace(root))
		{
			return null;
		}

		// Derive the PFN from the well-known MSIX folder layout.
		var packageFolderName = Path.GetFileName(root.TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar));
		var separatorIndex = packageFolderName.LastIndexOf(PackageFolderSeparator, StringComparison.Ordinal);
		// Rejects a separator at the very start, or one with nothing after it, since either would
		// give an empty name or an empty publisher id.
		if (separatorIndex <= 0 || separatorIndex + PackageFolderSeparator.Length >= packageFolderName.Length)
		{
			_logger.LogWarning("Could not derive package family name from MSIX folder {PackageFolder}.", packageFolderName);
			return null;
		}

		var publisherId = packageFolderName[(separatorIndex + PackageFolderSeparator.Length)..];
		var identityMatch = PackageIdentityRegex.Match(packageFolderName[..separatorIndex]);
		if (!identityMatch.Success)
		{
			_logger.LogWarning("Could not derive package identity name from MSIX folder {PackageFolder}.", packageFolderName);
			return null;
		}

		var packageName = identityMatch.Groups["name"].Value;
		return $"{packageName}_{publisherId}!{applicationId}";
	}

	private string? TryResolveFromConfiguredFamilyName()
	{
		if (string.IsNullOrWhiteSpace(_configuredPackageFamilyName))
		{
			return null;
		}

		var windowsAppsRoot = Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
			"WindowsApps");
		if (!Directory.Exists(windowsAppsRoot))
		{
			return null;
		}

		// Folders named by the configured value followed by an underscore are ranked newest first
		// by creation time. This source makes no executable check.
		var match = Directory
			.GetDirectories(windowsAppsRoot, _configuredPackageFamilyName + "_*", SearchOption.TopDirectoryOnly)
			.OrderByDescending(Directory.GetCreationTimeUtc)
			.FirstOrDefault();
		return match;
	}

	private string? TryResolveFromWindowsApps()
	{
		var windowsAppsRoot = Path.Combine(
			Environment.GetFolderPath(Environment.SpecialFolder.ProgramFiles),
			"WindowsApps");

		if (!Directory.Exists(windowsAppsRoot))
		{
			return null;
		}

		// Keeps every top-level WindowsApps folder that holds AlriTra\AlriTra.exe. When several
		// versions are present, the newest by creation time wins.
		var matches = Directory
			.GetDirectories(windowsAppsRoot, "*", SearchOption.TopDirectoryOnly)
			.Where(dir => File.Exists(Path.Combine(dir, "AlriTra", "AlriTra.exe")))
			.OrderByDescending(Directory.GetCreationTimeUtc)
			.ToList();

		if (matches.Count == 0)
		{
			_logger.LogWarning("No AlriTra MSIX install folder found under WindowsApps.");
			return null;
		}

		return matches[0];
	}

	/// <summary>
	/// Returns the first package subkey whose name contains "AlriTra" and that has a non-blank
	/// PackageFamilyName; otherwise null.
	/// </summary>
	public static string? TryReadPackageFamilyNameFromRegistry()
	{
		// Opens the current user's hive, so the result depends on which account runs the caller.
		using var packagesKey = Registry.CurrentUser.OpenSubKey(
			@"SOFTWARE\Classes\Local Settings\Software\Microsoft\Windows\CurrentVersion\AppModel\Repository\Packages");
		if (packagesKey is null)
		{
			return null;
		}

		foreach (var subKeyName in packagesKey.GetSubKeyNames())
		{
			if (!subKeyName.Contains("AlriTra", StringComparison.OrdinalIgnoreCase))
			{
				continue;
			}

			using var packageKey = packagesKey.OpenSubKey(subKeyName);
			var familyName = packageKey?.GetValue("PackageFamilyName") as string;
			if (!string.IsNullOrWhiteSpace(familyName))
			{
				return familyName;
			}
		}

		return null;
	}
}
