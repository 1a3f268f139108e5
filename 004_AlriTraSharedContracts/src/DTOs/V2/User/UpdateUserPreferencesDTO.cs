/*
 * Partial update of user preferences: every property is nullable, and the MaxLength and
 * RegularExpression checks pass a null value, so only supplied fields are validated.
 */
using System.ComponentModel.DataAnnotations;

namespace AlriTra.SharedContracts.DTOs.V2.User
{
    public record UpdateUserPreferencesDTO
    {
        [MaxLength(50)]
        [RegularExpression("^(Light|Dark|System)$", ErrorMessage = "Theme must be 'Light', 'Dark', or 'System'.")]
        public string? Theme { get; init; }

        /// <summary>
        /// Lowercase two-letter code with an optional uppercase region: "en" and "pt-BR" match,
        /// "EN" and "en-us" fail.
        /// </summary>
        [MaxLength(10)]
        [RegularExpression("^[a-z]{2}(-[A-Z]{2})?$", ErrorMessage = "Language must be a valid language code (e.g., en-US, es-ES).")]
        public string? Language { get; init; }

        [MaxLength(100)]
        public string? TimeZone { get; init; }

        /// <summary>
        /// Needs exactly three parts, each 1–4 d, 1–4 M or 2–4 y, joined by single separators:
        /// "yyyy-MM-dd" matches, "MM/yyyy" fails.
        /// </summary>
        [MaxLength(50)]
        [RegularExpression(@"^(d{1,4}|M{1,4}|y{2,4})([\/\.\- ](d{1,4}|M{1,4}|y{2,4})){2}$", ErrorMessage = "DateFormat must include day (d), month (M), and year (y) parts separated by '/', '-', '.', or space (e.g., MM/dd/yyyy, dd-MM-yy).")]
        public string? DateFormat { get; init; }

        [MaxLength(2)]
        [RegularExpression("^(12|24)$", ErrorMessage = "TimeFormat must be '12' or '24'.")]
        public string? TimeFormat { get; init; }

        /// <summary>
        /// Free-form extra settings that carry no validation attributes.
        /// </summary>
        public Dictionary<string, object>? CustomPreferences { get; init; }
    }
}
