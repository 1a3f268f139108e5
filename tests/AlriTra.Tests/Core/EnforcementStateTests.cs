using AlriTra.Core.Models.Enforcement;
using AlriTra.Core.Services;
using AlriTra.Core.Services.Enforcement;
using Xunit;

namespace AlriTra.Tests.Core;

public sealed class EnforcementStateTests : IDisposable
{
    /// <summary>
    /// A fixed clock at 12:00 UTC; the worked offsets below count from it.
    /// </summary>
    private static readonly DateTime Noon = new(2025, 1, 6, 12, 0, 0, DateTimeKind.Utc);
    private readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));

    public void Dispose()
    {
        if (Directory.Exists(_dir)) Directory.Delete(_dir, true);
    }

    /// <summary>
    /// The local date is taken from UTC and the offset defaults to 0; tests override the offset
    /// where it matters.
    /// </summary>
    private static EnforcementState Block(EnforcementReason reason, DateTime activatedAt) => new()
    {
        WindowsUserName = "kid",
        SessionId = 1,
        ActivatedAtUtc = activatedAt,
        Reason = reason,
        ActivatedOnLocalDate = DateOnly.FromDateTime(activatedAt),
        UtcOffsetMinutesAtActivation = 0
    };

    [Fact]
    public void MirroredBlockSurvivesDeletedStateAndForgedMarker()
    {
        // Both stores share one folder; the mirror reads the child's file and copies it when
        // resolving.
        var child = new EnforcementStateStore(_dir);
        var mirror = new EnforcementStateMirrorStore(_dir);
        child.Activate(Block(EnforcementReason.ScreenTime, Noon.AddHours(-2)));
        Assert.Equal(EnforcementResolutionSource.ChildState, EnforcementStateResolver.Resolve(mirror, Noon, false).Source);

        // A later, reason-less rewrite is served as is but cannot rewind the mirror.
        child.Activate(Block(EnforcementReason.Unknown, Noon.AddHours(-1)));
        // This resolve sees the Unknown rewrite, but the mirror keeps the ScreenTime block from
        // two hours before noon.
        EnforcementStateResolver.Resolve(mirror, Noon, false);
        // With the child's file deleted, the block comes from the mirror and tamper is flagged.
        File.Delete(Path.Combine(_dir, "enforcement-state.json"));
        Assert.False(child.IsActive);
        var tampered = EnforcementStateResolver.Resolve(mirror, Noon, false);
        Assert.Equal((EnforcementResolutionSource.Mirror, true), (tampered.Source, tampered.TamperDetected));
        Assert.Equal((Noon.AddHours(-2), EnforcementReason.ScreenTime), (tampered.State!.ActivatedAtUtc, tampered.State.Reason));

        // Child's own deactivation while its app is closed: forged, the block stays.
        child.Deactivate();
        // Without the child app running, the marker is ignored and consumed, so the next check
        // finds none.
        var forged = EnforcementStateResolver.Resolve(mirror, Noon, false);
        Assert.Equal((EnforcementResolutionSource.Mirror, true), (forged.Source, forged.ForgedMarkerIgnored));
        Assert.Null(mirror.ReadDeactivationMarker());

        // The same marker with the child app running is an attested deactivation.
        child.Deactivate();
        Assert.Equal(EnforcementResolutionSource.Deactivated, EnforcementStateResolver.Resolve(mirror, Noon, true).Source);
        // After an attested deactivation, a later unattested resolve still finds no block.
        Assert.Null(EnforcementStateResolver.Resolve(mirror, Noon, false).State);
    }

    /// <summary>
    /// Activated at 12:00 UTC: a +120 offset makes local midnight 22:00 UTC, 600 minutes on, and
    /// with no offset the cut-off is UTC midnight, 720 minutes on. Tamper blocks end after 30
    /// minutes.
    /// </summary>
    [Theory]
    [InlineData(EnforcementReason.Tamper, 29, 0, false)]
    [InlineData(EnforcementReason.Tamper, 30, 0, true)] // tamper blocks dissolve after 30 minutes
    [InlineData(EnforcementReason.ScreenTime, 599, 120, false)] // 23:59 local at UTC+2
    [InlineData(EnforcementReason.ScreenTime, 600, 120, true)] // local midnight
    [InlineData(EnforcementReason.GameTime, 719, -1, false)]
    [InlineData(EnforcementReason.GameTime, 720, -1, true)] // no stamped offset: UTC midnight
    public void ServedBlockFailsSafeAfterTamperGraceOrActivationDay(EnforcementReason reason, int minutesLater, int offset, bool failSafe)
    {
        var state = Block(reason, Noon);
        // An offset of -1 in the data means no offset was stamped.
        state.UtcOffsetMinutesAtActivation = offset < 0 ? null : offset;
        new EnforcementStateStore(_dir).Activate(state);
        var mirror = new EnforcementStateMirrorStore(_dir);

        var resolution = EnforcementStateResolver.Resolve(mirror, Noon.AddMinutes(minutesLater), false);

        Assert.Equal(failSafe ? EnforcementResolutionSource.FailSafe : EnforcementResolutionSource.ChildState, resolution.Source);
        // Failing safe also writes the service's deactivation marker.
        Assert.Equal(failSafe, mirror.ReadServiceDeactivationMarker() is not null);
        // Resolved again while the child's state file is still there, an expired block stays off.
        Assert.Equal(failSafe, EnforcementStateResolver.Resolve(mirror, Noon.AddMinutes(minutesLater), false).State is null);
    }

    [Fact]
    public void ChildDeactivationEndsSupervisionOnlyOnceTheServicePromotesIt()
    {
        var child = new SupervisionStateStore(_dir);
        var mirror = new SupervisionStateMirrorStore(_dir);
        // The promoter compares this mirrored user name with the running user.
        child.Activate(new SupervisionState { ActivatedAtUtc = DateTime.UtcNow, WindowsUserName = Environment.UserName });
        Assert.True(SupervisionStateResolver.Resolve(mirror).IsActive);

        // A marker alone, with the state file gone, is ignored.
        File.WriteAllText(Path.Combine(_dir, SupervisionStateMirrorStore.DeactivationMarkerFileName), "{}");
        File.Delete(Path.Combine(_dir, SupervisionStateMirrorStore.StateFileName));
        Assert.False(SupervisionDeactivationPromoter.TryPromote(mirror, DateTime.UtcNow));
        var forged = SupervisionStateResolver.Resolve(mirror);
        Assert.Equal((true, true, true), (forged.IsActive, forged.TamperDetected, forged.ForgedMarkerIgnored));

        child.Deactivate();
        // The child's own deactivation waits until the service promotes it.
        Assert.True(SupervisionStateResolver.Resolve(mirror).IsActive); // pending until promoted
        Assert.True(SupervisionDeactivationPromoter.TryPromote(mirror, DateTime.UtcNow));
        Assert.False(SupervisionStateResolver.Resolve(mirror).IsActive);
        // Resolving again after promotion stays inactive.
        Assert.False(SupervisionStateResolver.Resolve(mirror).IsActive);
    }

    /// <summary>
    /// Requests are accepted for 60 s, with up to 5 s of clock skew into the future. At 61 s the
    /// request is stale; at -6 s it is stamped 6 s ahead.
    /// </summary>
    [Theory]
    [InlineData(61, null)] // request older than the 60 s window
    [InlineData(-6, null)] // stamped beyond the 5 s clock skew in the future
    [InlineData(0, "someone-else")]
    public void PromoterRejectsStaleFutureOrForeignRequests(int secondsLater, string? mirroredUser)
    {
        var child = new SupervisionStateStore(_dir);
        var mirror = new SupervisionStateMirrorStore(_dir);
        child.Activate(new SupervisionState { WindowsUserName = mirroredUser ?? Environment.UserName });
        // Resolving first lets the mirror capture the state and its user before the deactivation
        // request.
        SupervisionStateResolver.Resolve(mirror);
        child.Deactivate();

        Assert.False(SupervisionDeactivationPromoter.TryPromote(mirror, DateTime.UtcNow.AddSeconds(secondsLater)));
        // A rejected request leaves supervision active.
        Assert.True(SupervisionStateResolver.Resolve(mirror).IsActive);
    }
}
