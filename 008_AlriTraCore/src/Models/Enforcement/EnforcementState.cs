/*
 * Mutable record of an active enforcement: its session, Windows user and reason, the activation
 * time in UTC and system UTC, the local date and UTC offset at activation, and the app version.
 */
using System;

namespace AlriTra.Core.Models.Enforcement
{
    public sealed class EnforcementState
    {
        public int SessionId { get; set; }

        public string WindowsUserName { get; set; } = string.Empty;

        public DateTime ActivatedAtUtc { get; set; }

        public DateTime? ActivatedAtSystemUtc { get; set; }

        public EnforcementReason Reason { get; set; }

        public DateOnly? ActivatedOnLocalDate { get; set; }

        public int? UtcOffsetMinutesAtActivation { get; set; }

        public string? AppVersion { get; set; }
    }
}
