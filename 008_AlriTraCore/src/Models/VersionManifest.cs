/*
 * Maps a JSON manifest's version and downloadUrl fields onto properties, which stay empty strings
 * when those fields are absent.
 */
using System.Text.Json.Serialization;

namespace AlriTra.Core.Models
{
    public class VersionManifest
    {
        [JsonPropertyName("version")]
        public string Version { get; set; } = string.Empty;
        
        [JsonPropertyName("downloadUrl")]
        public string DownloadUrl { get; set; } = string.Empty;
    }
}
