using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.NetworkInformation;

namespace AlriTra.Core.Services.DTO.V2.User
{
    /// <summary>
    /// Current (already-stored) preferences for the authenticated user —
    /// distinct from <see cref="UpdateUserPreferencesDTO"/>, which is the
    /// partial update. Every field is nullable.
    /// </summary>
    public class UserPreferencesDTO
    {
        /// <summary>
        /// Null means no stored value for that setting, not an empty one.
        /// </summary>
        public string? Theme { get; set; }
        public string? Language { get; set; }
        public string? TimeZone { get; set; }
        public string? DateFormat { get; set; }
        public string? TimeFormat { get; set; }
        /// <summary>
        /// Holds the same free-form map that the update body accepts, with no schema on values.
        /// </summary>
        public Dictionary<string, object?>? CustomPreferences { get; set; }
    }
}
