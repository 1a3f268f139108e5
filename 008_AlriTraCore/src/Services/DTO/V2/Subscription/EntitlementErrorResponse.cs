/*
 * Describes a denied entitlement: an error code and message, the feature key, and an optional
 * limit and current value.
 */
namespace AlriTra.Core.Services.DTO.V2.Subscription;

public sealed class EntitlementErrorResponse
{
    public string? Error { get; set; }
    public string? Message { get; set; }
    public string? FeatureKey { get; set; }
    public int? Limit { get; set; }
    public int? CurrentValue { get; set; }
}
