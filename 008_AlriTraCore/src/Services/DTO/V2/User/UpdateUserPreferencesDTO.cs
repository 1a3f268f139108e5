using System;
using System.Collections.Generic;
using System.ComponentModel.DataAnnotations;

namespace AlriTra.Core.Services.DTO.V2.User
{
    /// <summary>
    /// Request body for updating the authenticated user's own preferences.
    /// </summary>
    /// <remarks>
    /// Only the fields the caller actually wants to change need to be
    /// supplied, so every property here is nullable.
    /// </remarks>
    public record UpdateUserPreferencesDTO
    {
        /// <summary>
        /// Values are case-sensitive: "dark" fails the pattern.
        /// </summary>
        [MaxLength(50)]
        [RegularExpression("^(Light|Dark|System)$", ErrorMessage = "Theme must be 'Light', 'Dark', or 'System'.")]
        public string? Theme { get; init; }

        /// <summary>
        /// Language code such as "en-US" or "es-ES".
        /// </summary>
        [MaxLength(10)]
        [RegularExpression("^[a-z]{2}(-[A-Z]{2})?$", ErrorMessage = "Language must be a valid language code (e.g., en-US, es-ES).")]
        public string? Language { get; init; }

        /// <summary>
        /// Only length is checked; any time zone string up to 100 characters passes.
        /// </summary>
        [MaxLength(100)]
        public string? TimeZone { get; init; }

        /// <summary>
        /// Requires exactly three parts, e.g. "MM/dd/yyyy" passes, "MM/yyyy" fails; it does not
        /// stop a part repeating, so "dd/dd/dd" passes.
        /// </summary>
        [MaxLength(50)]
        [RegularExpression(@"^(d{1,4}|M{1,4}|y{2,4})([\/\.\- ](d{1,4}|M{1,4}|y{2,4})){2}$", ErrorMessage = "DateFormat must include day (d), month (M), and year (y) parts separated by '/', '-', '.', or space (e.g., MM/dd/yyyy, dd-MM-yy).")]
        public string? DateFormat { get; init; }

        /// <summary>
        /// A string rather than a number, so only "12" or "24" pass.
        /// </summary>
        [MaxLength(2)]
        [RegularExpression("^(12|24)$", ErrorMessage = "TimeFormat must be '12' or '24'.")]
        public string? TimeFormat { get; init; }

        /// <summary>
        /// Not validated; arbitrary keys and values are accepted.
        /// </summary>
        public Dictionary<string, object?>? CustomPreferences { get; init; }
    }
}
