/*
 * Carries one house rule as JSON. Type and Enforcement pass through their own converters, and
 * schedule details travel in the Parameters envelope. An incoming "isEnabled" key is accepted as
 * an alias for "enabled".
 */
using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.V2.Settings;

public class HouseRuleDTO
{
    public string? Id { get; set; }
    public string? Title { get; set; }
    public string? Description { get; set; }
    [JsonPropertyName("enabled")]
    public bool Enabled { get; set; }
    [JsonPropertyName("isEnabled")]
    public bool IsEnabledAlias
    {
        // This property is write-only, so it is read from JSON but never written. If a payload
        // holds both keys, whichever is read last decides Enabled.
        set => Enabled = value;
    }
    [JsonConverter(typeof(RuleTypeJsonConverter))]
    public string? Type { get; set; }
    [JsonConverter(typeof(EnforcementJsonConverter))]
    public string? Enforcement { get; set; }
    public DateTime CreatedAt { get; set; }
    public DateTime? UpdatedAt { get; set; }
    public string? CreatedBy { get; set; }
    public int Version { get; set; }

    // Top-level parameters envelope is the canonical save/fetch shape.
    public HouseRuleParametersDTO? Parameters { get; set; }

    // Not serialized in either direction.
    [JsonIgnore]
    public string WindowSummary { get; set; } = string.Empty;
}
