using System;
using AlriTra.Core.Models.Enforcement;

namespace AlriTra.Core.Services.Enforcement
{
    /// <summary>
    /// Decide which enforcement state the service should serve to the target user,
    /// applying the resilience rules of the v1.5 spec (§5.1). Pure function over
    /// store contents + clock; no I/O.
    /// </summary>
    public static class EnforcementStateResolver
    {
        /// <summary>
        /// Fail-safe expiry for a tamper-origin deactivation. A tamper block can
        /// only ever originate from a non-admin launch, and everything the child
        /// can do without service cooperation (tamper the marker, delete a mirror
        /// record, ...) always resolves to tamper — so once the service has
        /// served that block this long, it dissolves without clearing the stored
        /// origin. This is the last-resort exit latch if the unelevated child
        /// cannot reach the service to perform its own suspension (the normal
        /// path on an offline kid account). Legitimate quit-lockdown and all
        /// admin/service deactivations are unaffected (v1.5.2 spec §5.1).
        /// </summary>
        public static readonly TimeSpan TamperFailSafeDuration = TimeSpan.FromMinutes(30);

        /// <summary>
        /// Resolves which enforcement state the service should serve.
        /// </summary>
        /// <param name="mirrorStore">The persisted enforcement store.</param>
        /// <param name="utcNow">Current trusted-floor UTC time (already clamped).</param>
        /// <param name="isChildAppRunningForTargetUser">
        /// Whether the unelevated child app is running as the target user. Used only
        /// in the forged-marker corner (mirrored block + forged deactivation marker +
        /// no child open) to discard the marker as forged.
        /// </param>
        public static EnforcementResolution Resolve(
            EnforcementStateMirrorStore mirrorStore,
            DateTime utcNow,
            bool isChildAppRunningForTargetUser)
        {
            // All four artifacts are read before any clear below, so every later branch decides on
            // the store as it was on entry, even after Priority 1 wipes the mirror and child
            // marker.
            EnforcementState? childState = mirrorStore.ReadChildState();
            EnforcementDeactivationMarker? serviceMarker = mirrorStore.ReadServiceDeactivationMarker();
            EnforcementDeactivationMarker? childMarker = mirrorStore.ReadDeactivationMarker();
            EnforcementState? mirroredState = mirrorStore.GetMirroredState();

            // Priority 1 — authoritative service-written marker wins over anything, including a
            // child-owned state a tamperer crafted AFTER the legitimate admin deactivation
            // (v1.5.3 spec §5.2.3). Step 2 (child-state-first) is intentionally short-circuited.
            if (serviceMarker != null)
            {
                // Consume any leftover service-owned control artifacts.
                mirrorStore.ClearServiceDeactivationMarker();
                // Intentional low-priority hygiene for a missing child file when the
                // service-owned artifacts settle the current enforcement state.
                mirrorStore.ClearMirror();
                mirrorStore.ClearDeactivationMarker();
                // A child state is honoured here only while it has not expired under the fail-safe
                // rules. An expired one falls through to Deactivated, and the mirror stays
                // cleared.
                if (childState != null && !ShouldFailSafeDeactivate(childState, utcNow))
                {
                    // Legitimate re-activation: applying an admin change writes the child file
                    // first, then clears the service marker. Resolver applies the child state.
                    mirrorStore.MirrorState(childState);
                    return new EnforcementResolution(childState, EnforcementResolutionSource.ChildState, TamperDetected: false);
                }
                return new EnforcementResolution(null, EnforcementResolutionSource.Deactivated, TamperDetected: false);
            }

            // These are assigned on every path that reaches the fail-safe check below. Branches
            // that settle the outcome themselves return early.
            EnforcementState? resolved;
            EnforcementResolutionSource resolvedSource;
            bool tamperRestore = false;
            bool forgedIgnored = false;

            // Step 2 — child state present: authoritative; mirror it. Also clears any audit marker.
            if (childState != null)
            {
                // The mirror is written before the fail-safe check, so a child state that has
                // already expired is mirrored here and then cleared again below.
                mirrorStore.MirrorState(childState);            // self-heal mirror
                mirrorStore.ClearDeactivationMarker();          // legitimate activate supersedes marker
                resolved = childState;
                resolvedSource = EnforcementResolutionSource.ChildState;
            }
            // Step 3 — child file missing/unreadable and the child marker attests an
            // unreconciled deactivation...
            else if (childMarker != null)
            {
                // forged-marker corner: if the child is closed and a block is mirrored, the
                // child-authored marker is untrustworthy -> restore the block, not deactivated.
                if (mirroredState != null && !isChildAppRunningForTargetUser)
                {
                    // A forged marker always implies a tamper restore: the mirrored block is
                    // served as if the child file were missing with no attestation.
                    forgedIgnored = true;
                    mirrorStore.ClearDeactivationMarker();      // discard the forgery
                    resolved = mirroredState;
                    resolvedSource = EnforcementResolutionSource.Mirror;
                    tamperRestore = true;
                }
                else
                {
                    // attested deactivation (child open, or no mirror to cross-check) -> unblock
                    // and clear the mirror.
                    mirrorStore.ClearMirror();
                    // The child marker is left in place and the mirror is now empty, so later
                    // resolves keep landing here until a child state appears.
                    return new EnforcementResolution(null, EnforcementResolutionSource.Deactivated, TamperDetected: false);
                }
            }
            // ...or missing/unreadable with NO deactivation attestation: tamper -> restore.
            else if (mirroredState != null)
            {
                // This is the same restore as the forged-marker corner, but ForgedMarkerIgnored
                // stays false.
                resolved = mirroredState;
                resolvedSource = EnforcementResolutionSource.Mirror;
                tamperRestore = true;
            }
            // Step 4 — nothing written at all: genuine first-run or no state -> no enforcement.
            else
            {
                // Unlike Deactivated, nothing is cleared, because nothing was stored.
                return new EnforcementResolution(null, EnforcementResolutionSource.None, TamperDetected: false);
            }

            // Post-resolution fail-safe (v1.5.2 spec §5.1). The child cannot suspend
            // itself without service cooperation, so a stuck tampered state expires here
            // instead; every served state also ends once its activation day has passed.
            // States settled by a service marker return before this point.
            if (ShouldFailSafeDeactivate(resolved, utcNow))
            {
                // With a service marker written, the next resolve takes Priority 1. It clears
                // whatever remains and stays deactivated unless an unexpired child state exists.
                mirrorStore.WriteServiceDeactivationMarker();
                mirrorStore.ClearMirror();
                mirrorStore.ClearDeactivationMarker();
                // TamperDetected is reported false even when the expired state came from a tamper
                // restore.
                return new EnforcementResolution(null, EnforcementResolutionSource.FailSafe, TamperDetected: false);
            }

            // ForgedMarkerIgnored is only ever true together with TamperDetected.
            return new EnforcementResolution(resolved, resolvedSource, tamperRestore, forgedIgnored);
        }

        /// <summary>
        /// True when a served block was last written by a DIFFERENT app version
        /// than the one currently installed — i.e. the child app has been
        /// updated since the block was written (v1.6.3 spec §5.2). The installed
        /// app closes the block through its sweeper, not by tamper semantics.
        /// </summary>
        public static bool IsTamperFromOtherAppVersion(EnforcementState state, string installedVersion)
            => state.Reason == EnforcementReason.Tamper
               && !string.IsNullOrEmpty(installedVersion)
               && state.AppVersion != installedVersion;

        /// <summary>
        /// Wall-clock cutoff (UTC) below which Windows logon events must not
        /// trigger a deactivate-launch for a TAMPER block — the launch-moment
        /// sweep of a swap also killed the child, so the still-unresolved block
        /// would otherwise loop (v1.6.3 spec §5.3). Returns the later of the
        /// block's system-clock activation time and its trusted activation time;
        /// null for every non-tamper state.
        /// </summary>
        public static DateTime? GetTamperLogonCutoffUtc(EnforcementState state)
        {
            if (state.Reason != EnforcementReason.Tamper)
            {
                return null;
            }

            // Example: system time 10:05 and trusted time 10:00 give a 10:05 cutoff. A null system
            // time falls back to the trusted time.
            var cutoff = state.ActivatedAtSystemUtc is { } systemUtc && systemUtc > state.ActivatedAtUtc
                ? systemUtc
                : state.ActivatedAtUtc;

            return cutoff;
        }

        /// <summary>
        /// True when the served state should be auto-deactivated by the resolver
        /// itself (fail-safe consumption, v1.5.1 spec §5.1). A tamper-origin state
        /// expires once <see cref="TamperFailSafeDuration"/> has elapsed since
        /// activation; any state expires once the calendar day of its activation
        /// has passed.
        /// </summary>
        public static bool ShouldFailSafeDeactivate(EnforcementState state, DateTime utcNow)
        {
            // An Unspecified kind is converted as if it were local time. All comparisons below are
            // made against UTC activation stamps.
            if (utcNow.Kind != DateTimeKind.Utc)
            {
                utcNow = utcNow.ToUniversalTime();
            }

            // Time fail-safe (v1.5.2): a tamper block that has survived the
            // grace window expires on pure service-side age — no child
            // cooperation needed.
            if (state.Reason == EnforcementReason.Tamper
                && utcNow >= state.ActivatedAtUtc.Add(TamperFailSafeDuration))
            {
                // Example: a tamper block activated at 10:00 UTC expires at exactly 10:30 UTC,
                // because the comparison is inclusive.
                return true;
            }

            // Calendar-day fail-safe: dissolve at local midnight, or at the UTC
            // midnight after activation as fallback when no offset was stamped (legacy state).
            if (state.ActivatedOnLocalDate is { } activatedOn && state.UtcOffsetMinutesAtActivation is { } offsetMinutes)
            {
                // A positive offset means local time is ahead of UTC. Example: offset +120 and
                // utcNow 22:30 give local 00:30 on the next day, which expires a state activated
                // on the previous local date.
                var localToday = DateOnly.FromDateTime(utcNow.AddMinutes(offsetMinutes));
                return localToday > activatedOn;
            }

            // This fallback ignores the time zone. Example: a state activated at 23:50 UTC expires
            // at the next 00:00 UTC, ten minutes later.
            return utcNow >= state.ActivatedAtUtc.Date.AddDays(1);
        }
    }

    /// <summary>
    /// Outcome of resolving the served enforcement state.
    /// </summary>
    /// <param name="State">The state to serve to the target user; null means "no enforcement" / deactivated.</param>
    /// <param name="Source">Which branch produced the resolution.</param>
    /// <param name="TamperDetected">True when a restore was triggered by detected child-file tampering.</param>
    /// <param name="ForgedMarkerIgnored">True when a child-authored deactivation marker was ignored as forged.</param>
    public readonly record struct EnforcementResolution(
        EnforcementState? State,
        EnforcementResolutionSource Source,
        bool TamperDetected,
        bool ForgedMarkerIgnored = false);
}
