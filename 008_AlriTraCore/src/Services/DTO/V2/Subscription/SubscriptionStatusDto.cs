/*
 * Reports a family's subscription state: whether one exists and is active, its status text, and
 * the current-period and trial bounds in UTC. It also carries the cancel-at-period-end flag and
 * the effective plan's name and display name, which default to empty.
 */
namespace AlriTra.Core.Services.DTO.V2.Subscription;

public sealed class SubscriptionStatusDto
{
    public string FamilyId { get; set; } = string.Empty;
    public bool HasSubscription { get; set; }
    public bool IsActive { get; set; }
    public string? Status { get; set; }
    public DateTime? CurrentPeriodStartUtc { get; set; }
    public DateTime? CurrentPeriodEndUtc { get; set; }
    public bool CancelAtPeriodEnd { get; set; }
    public DateTime? TrialStartedAtUtc { get; set; }
    public DateTime? TrialEndingAtUtc { get; set; }
    public bool IsTrialing { get; set; }
    public string EffectivePlanName { get; set; } = string.Empty;
    public string EffectivePlanDisplayName { get; set; } = string.Empty;
}
