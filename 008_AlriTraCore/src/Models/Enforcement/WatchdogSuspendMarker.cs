/*
 * Holds the UTC instant a watchdog suspension lasts until.
 */
using System;

namespace AlriTra.Core.Models.Enforcement
{
    public sealed class WatchdogSuspendMarker
    {
        public DateTime SuspendedUntilUtc { get; set; }
    }
}
