using System.Collections.Generic;

namespace AlriTra.Core.Services.DTO.Usage.UsageV2
{
    /// <summary>
    /// Response DTO for today's top 10 apps by usage
    /// </summary>
    public class TopAppsTodayDTO
    {
        /// <summary>
        /// Date in yyyy-MM-dd format
        /// </summary>
        public string Date { get; set; } = string.Empty;

        /// <summary>
        /// List of top apps today (up to 10)
        /// </summary>
        public List<TopAppTodayDTO> Apps { get; set; } = new List<TopAppTodayDTO>();
    }

    /// <summary>
    /// Single app usage item for today's top apps
    /// </summary>
    public class TopAppTodayDTO
    {
        /// <summary>
        /// Application name
        /// </summary>
        public string AppName { get; set; } = string.Empty;

        /// <summary>
        /// True if this is a game, false if it's a screen application
        /// </summary>
        public bool IsGame { get; set; }

        /// <summary>
        /// Total usage duration in minutes
        /// </summary>
        public int TotalMinutes { get; set; }

        /// <summary>
        /// Icon URL from Google Play (optional, only for games)
        /// </summary>
        public string IconUrl { get; set; }

        /// <summary>
        /// Store URL from Google Play (optional, only for games)
        /// </summary>
        public string StoreUrl { get; set; }

        /// <summary>
        /// Store name (optional, only for games)
        /// </summary>
        public string StoreName { get; set; }
    }
}
