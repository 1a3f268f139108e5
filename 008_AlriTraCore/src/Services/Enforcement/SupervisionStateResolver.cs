using System;
using AlriTra.Core.Models.Enforcement;

namespace AlriTra.Core.Services.Enforcement
{
    /// <summary>
    /// Decides whether supervision (and so the keep-alive watchdog) is active, with the same
    /// priority order as <see cref="EnforcementStateResolver"/>. Only a service-written marker
    /// ends supervision: the child marker counts only once
    /// <see cref="SupervisionDeactivationPromoter"/> has promoted it.
    /// </summary>
    public static class SupervisionStateResolver
    {
        public static SupervisionResolution Resolve(SupervisionStateMirrorStore mirrorStore)
        {
            SupervisionState? childState = mirrorStore.ReadChildState();
            EnforcementDeactivationMarker? serviceMarker = mirrorStore.ReadServiceDeactivationMarker();
            EnforcementDeactivationMarker? childMarker = mirrorStore.ReadDeactivationMarker();
            SupervisionState? mirroredState = mirrorStore.GetMirroredState();

            // Priority 1 — the service marker settles it; a child state written after it is a
            // legitimate re-activation.
            if (serviceMarker != null)
            {
                mirrorStore.ClearServiceDeactivationMarker();
                mirrorStore.ClearMirror();
                mirrorStore.ClearDeactivationMarker();
                if (childState != null)
                {
                    mirrorStore.MirrorState(childState);
                    return new SupervisionResolution(childState, TamperDetected: false);
                }
                return new SupervisionResolution(null, TamperDetected: false);
            }

            // Priority 2 — child state present: authoritative; mirror it. A leftover child marker
            // is cleared, unless a request is still pending (see ClearUnpairedMarker).
            if (childState != null)
            {
                mirrorStore.MirrorState(childState);
                ClearUnpairedMarker(mirrorStore);
                return new SupervisionResolution(childState, TamperDetected: false);
            }

            // Priority 3 — no child state. Nothing mirrored: nothing to keep alive.
            if (mirroredState == null)
            {
                return new SupervisionResolution(null, TamperDetected: false);
            }

            // A child marker that was not promoted is not an attested deactivation: keep the
            // mirrored supervision.
            if (childMarker != null)
            {
                ClearUnpairedMarker(mirrorStore);
                return new SupervisionResolution(mirroredState, TamperDetected: true, ForgedMarkerIgnored: true);
            }

            // State file missing with no deactivation attestation: tamper -> restore the mirror.
            return new SupervisionResolution(mirroredState, TamperDetected: true);
        }

        /// <summary>
        /// Discards the child marker only when no deactivation request is pending: the child
        /// writes the request, the marker and the state deletion as separate steps, and the
        /// promoter may still pair a pending request with this marker on a later tick. An unpromoted
        /// request is cleared by the promoter once its validity window has passed.
        /// </summary>
        private static void ClearUnpairedMarker(SupervisionStateMirrorStore mirrorStore)
        {
            if (mirrorStore.ReadDeactivationRequest() == null)
            {
                mirrorStore.ClearDeactivationMarker();
            }
        }
    }

    /// <summary>
    /// Outcome of resolving the supervision state.
    /// </summary>
    /// <param name="State">The supervision state in force; null means supervision is off.</param>
    /// <param name="TamperDetected">True when the mirror was restored because the child state file is missing.</param>
    /// <param name="ForgedMarkerIgnored">True when a child-written deactivation marker was ignored as unattested.</param>
    public readonly record struct SupervisionResolution(
        SupervisionState? State,
        bool TamperDetected,
        bool ForgedMarkerIgnored = false)
    {
        public bool IsActive => State != null;
    }
}
