/*
 * Daily usage summary with raw screen and game totals and session counts, the time taken from
 * allowance and from the time bank, and approved extension minutes.
 */
using Newtonsoft.Json;
using System;

namespace AlriTra.Core.Services.DTO.Usage.UsageV2
{
    /// <summary>
    /// Response DTO for daily summary
    /// </summary>
    public class DailySummaryDTO
    {
        public DateTime Date { get; set; }

        // Raw usage
        public TimeSpan TotalScreenTime { get; set; }
        public TimeSpan TotalGameTime { get; set; }

        /// <summary>
        /// Session counts are separate from the durations above.
        /// </summary>
        public int ScreenSessionCount { get; set; }
        public int GameSessionCount { get; set; }

        // Consumption breakdown
        public TimeSpan AllowanceScreenTime { get; set; }
        public TimeSpan TimeBankScreenTime { get; set; }
        public TimeSpan AllowanceGameTime { get; set; }
        public TimeSpan TimeBankGameTime { get; set; }

        // Extensions applied
        public int ApprovedExtensionScreenTimeMinutes { get; set; }
        /// <summary>
        /// Extensions are plain minute counts, unlike the TimeSpan durations elsewhere in this
        /// type.
        /// </summary>
        public int ApprovedExtensionGameTimeMinutes { get; set; }
    }
}
