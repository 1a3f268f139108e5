using System;
using System.Collections.Generic;
using System.Text.Json.Serialization;
using AlriTra.Core.Contracts.Classification;
using AlriTra.Core.Contracts.Session;

namespace AlriTra.Models
{
    public class AppUsageDetail
    {
        public int Id { get; set; }
        public string AppName { get; set; }
        public TimeSpan TotalDuration { get; set; } = TimeSpan.Zero;
        public TimeSpan TrackedDuration { get; set; } = TimeSpan.Zero;

        /// <summary>
        /// Marks the app as counted against limits; TrackedDuration holds the time that counts.
        /// </summary>
        public bool IsTracked { get; set; } = false;

        //Adding new properties
        public string ProcessPath { get; set; }
        /// <summary>
        /// Defaults to 0.0 until classification fills it in.
        /// </summary>
        public double ConfidenceScore { get; set; } = 0.0;
        public GameConfidenceTier ConfidenceTier { get; set; }
        public bool NameFromProcess { get; set; }

        // Name that is safe to share; null means it has not been filled in yet.
        public string ShareableName { get; set; }

        /// <summary>
        /// Starts as an empty list so sessions can be added without a null check.
        /// </summary>
        public List<Session> Sessions { get; set; } = new List<Session>();
    }
}
