/*
 * Reports whether an update exists, with its version and download link; NoUpdate builds a negative
 * result whose strings stay empty.
 */
namespace AlriTra.Core.Models
{
    public class UpdateCheckResult
    {
        public bool IsUpdateAvailable { get; init; }
        public string LatestVersion { get; init; } = string.Empty;
        public string DownloadUrl { get; init; } = string.Empty;
        public static UpdateCheckResult NoUpdate() => new UpdateCheckResult { IsUpdateAvailable = false };
    }
}
