using System;
using AlriTra.Core.Models.Enforcement;

namespace AlriTra.Core.Services.Enforcement
{
    /// <summary>
    /// Service-side promotion of the child-written watchdog suspend request
    /// (<see cref="WatchdogSuspendStore"/>) to the service-owned suspend marker
    /// (<see cref="WatchdogSuspendMirrorStore"/>). The watchdog only honours the marker.
    /// </summary>
    public static class WatchdogSuspendPromoter
    {
        /// <summary>
        /// How far in the future a child-stamped request may be before it is treated as forged.
        /// Child and service read the same machine clock, so only a small allowance is needed.
        /// </summary>
        public static readonly TimeSpan MaxClockSkew = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Promote a pending suspend request to a suspend marker running from
        /// <paramref name="utcNow"/>. Returns true if the request was consumed and a marker
        /// written.
        /// </summary>
        public static bool TryPromote(
            WatchdogSuspendStore requestStore,
            WatchdogSuspendMirrorStore mirrorStore,
            DateTime utcNow,
            out WatchdogSuspendMarker? marker)
        {
            marker = null;

            var request = requestStore.ReadRequest();
            if (request == null)
            {
                return false;
            }

            // Forged-future guard: a request stamped beyond the allowed skew cannot be genuine.
            if (request.RequestedAtUtc > utcNow.Add(MaxClockSkew))
            {
                requestStore.ClearRequest();
                return false;
            }

            if (utcNow - request.RequestedAtUtc > WatchdogSuspendStore.RequestValidityWindow)
            {
                requestStore.ClearRequest();
                return false;
            }

            // The request file is child-writable, so the duration is clamped again to the same
            // range WriteSuspendRequest uses.
            var seconds = Math.Clamp(
                request.DurationSeconds,
                1,
                (int)WatchdogSuspendStore.MaxSuspendDuration.TotalSeconds);

            marker = new WatchdogSuspendMarker { SuspendedUntilUtc = utcNow.AddSeconds(seconds) };
            mirrorStore.WriteMarker(marker);
            requestStore.ClearRequest();
            return true;
        }
    }
}
