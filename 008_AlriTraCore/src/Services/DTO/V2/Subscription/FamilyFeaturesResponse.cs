/*
 * Lists a family's feature entries. Each item pairs a key with a boolean or a numeric value, and
 * both values are nullable.
 */
namespace AlriTra.Core.Services.DTO.V2.Subscription;

public sealed class FamilyFeaturesResponse
{
    public string FamilyId { get; set; } = string.Empty;
    public List<FamilyFeatureItemDto> Features { get; set; } = [];
}

public sealed class FamilyFeatureItemDto
{
    public string FeatureKey { get; set; } = string.Empty;
    public bool? BoolValue { get; set; }
    public int? NumericValue { get; set; }
}
