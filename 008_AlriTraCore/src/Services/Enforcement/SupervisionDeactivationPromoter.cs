using System;
using AlriTra.Core.Models.Enforcement;

namespace AlriTra.Core.Services.Enforcement
{
    /// <summary>
    /// Service-side promotion of an authenticated installed-app deactivation request
    /// (v1.6.1 spec §5.3). The child can no longer write the action marker itself;
    /// the service writes it only when the request pairs with a matching child
    /// marker, no child state supersedes it, and the named user matches the mirror.
    /// </summary>
    public static class SupervisionDeactivationPromoter
    {
        /// <summary>How long an unconsumed request stays promotable.</summary>
        public static readonly TimeSpan RequestValidityWindow = TimeSpan.FromSeconds(60);

        /// <summary>Max delta between the two halves of a token once it has landed (§D1).</summary>
        public static readonly TimeSpan MarkerPairTolerance = TimeSpan.FromSeconds(5);

        /// <summary>
        /// Promote a pending request to a service-owned deactivation marker.
        /// Returns true if the request was consumed and a marker written.
        /// </summary>
        public static bool TryPromote(SupervisionStateMirrorStore mirrorStore, DateTime utcNow)
        {
            var request = mirrorStore.ReadDeactivationRequest();
            if (request == null)
            {
                return false;
            }

            // Forged-future guard (spec §D9): a request stamped further in the
            // future than the allowed clock skew cannot be genuine; discard it.
            if (request.RequestedAtUtc > utcNow.Add(WatchdogSuspendPromoter.MaxClockSkew))
            {
                // Future-stamped requests are deleted rather than left waiting, so they cannot
                // become valid as the clock catches up.
                mirrorStore.ClearDeactivationRequest();
                return false;
            }

            // Example: a request stamped 12:00:00 stays promotable through 12:01:00 and is deleted
            // once it is more than 60 s old.
            if (utcNow - request.RequestedAtUtc > RequestValidityWindow)
            {
                mirrorStore.ClearDeactivationRequest();
                return false;
            }

            var childMarker = mirrorStore.ReadDeactivationMarker();
            if (childMarker == null)
            {
                // Without a marker the request is kept, so a marker that lands later inside the
                // window can still pair with it.
                return false;
            }
            // Example: a marker at 12:00:03 pairs with a request at 12:00:00, but one at 12:00:06
            // does not. The request is kept until its window lapses.
            if (Math.Abs((childMarker.DeactivatedAtUtc - request.RequestedAtUtc).TotalSeconds)
                > MarkerPairTolerance.TotalSeconds)
            {
                return false;
            }

            // Supersede: a child-authored state outranks the deactivation (§D9).
            // Leave the request in place.
            if (mirrorStore.ReadChildState() != null)
            {
                return false;
            }

            // Local-principal guard: a request naming another user is not for
            // this mirror (or the child requested for a different profile).
            var mirror = mirrorStore.GetMirroredState();
            // With no mirror, or no user name in the request, this check is skipped.
            if (mirror != null
                && !string.IsNullOrWhiteSpace(request.WindowsUserName)
                && !string.Equals(
                    mirror.WindowsUserName,
                    request.WindowsUserName,
                    StringComparison.OrdinalIgnoreCase))
            {
                return false;
            }

            // True is returned only after the marker is written and the request is cleared.
            mirrorStore.WriteServiceDeactivationMarker();
            mirrorStore.ClearDeactivationRequest();
            return true;
        }
    }
}
