using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.V2.Overview
{
    /// <summary>
    /// One overview section with its own outcome, so a section can fail without failing the page.
    /// Status is one of available, disabled, failed or timedOut, compared ignoring case; an empty
    /// status means the section was not sent. Data is only meaningful when the section is
    /// available.
    /// </summary>
    public sealed class OverviewModuleDTO<T>
    {
        [JsonPropertyName("status")]
        public string Status { get; set; } = string.Empty;
        [JsonPropertyName("data")]
        public T? Data { get; set; }
        [JsonPropertyName("errorCode")]
        public string? ErrorCode { get; set; }
        /// <summary>
        /// The time the section's data was read on the server.
        /// </summary>
        [JsonPropertyName("dataAsOfUtc")]
        public DateTime DataAsOfUtc { get; set; }

        [JsonIgnore]
        public bool IsAvailable => string.Equals(Status, "available", StringComparison.OrdinalIgnoreCase);
        [JsonIgnore]
        public bool IsDisabled => string.Equals(Status, "disabled", StringComparison.OrdinalIgnoreCase);
        [JsonIgnore]
        public bool IsFailed => string.Equals(Status, "failed", StringComparison.OrdinalIgnoreCase)
            || string.Equals(Status, "timedOut", StringComparison.OrdinalIgnoreCase);
        /// <summary>
        /// A disabled section is a decision too (the feature is off), so it counts like an
        /// available one.
        /// </summary>
        [JsonIgnore]
        public bool IsAuthoritative => IsAvailable || IsDisabled;
    }
}
