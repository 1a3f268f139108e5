/*
 * Models one chore reward as it is read from and written to JSON, from its title and reward
 * through creation, completion, approval or rejection, and granting. The nested reward details
 * default to a fresh instance, so Reward is not null when the key is absent. Status passes through
 * a private converter that accepts either a JSON number or a string and always stores text.
 */
using System.Globalization;
using System.Text.Json;
using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.V2.ChoreRewards;

public sealed class ChoreRewardDTO
{
    [JsonPropertyName("id")]
    public string Id { get; set; } = string.Empty;

    [JsonPropertyName("familyId")]
    public string FamilyId { get; set; } = string.Empty;

    [JsonPropertyName("childUserId")]
    public string ChildUserId { get; set; } = string.Empty;

    [JsonPropertyName("title")]
    public string Title { get; set; } = string.Empty;

    [JsonPropertyName("reward")]
    public ChoreRewardDetailDTO Reward { get; set; } = new();

    [JsonPropertyName("effortTier")]
    public string? EffortTier { get; set; }

    [JsonPropertyName("xpValue")]
    public int XpValue { get; set; }

    [JsonPropertyName("repeat")]
    public string? Repeat { get; set; }

    [JsonPropertyName("repeatText")]
    public string? RepeatText { get; set; }

    [JsonPropertyName("createdAt")]
    public DateTime CreatedAt { get; set; }

    [JsonPropertyName("createdByUserId")]
    public string CreatedByUserId { get; set; }

    [JsonPropertyName("completedAt")]
    public DateTime? CompletedAt { get; set; }

    [JsonPropertyName("approvedAt")]
    public DateTime? ApprovedAt { get; set; }

    [JsonPropertyName("rejectedAt")]
    public DateTime? RejectedAt { get; set; }

    [JsonPropertyName("respondedByUserId")]
    public string? RespondedByUserId { get; set; }

    /// <summary>
    /// API may return JSON enum as integer or string depending on backend serialization.
    /// </summary>
    [JsonPropertyName("status")]
    [JsonConverter(typeof(StringOrNumberConverter))]
    public string Status { get; set; } = string.Empty;

    [JsonPropertyName("rejectionReason")]
    public string? RejectionReason { get; set; }

    /// <summary>Parent's optional praise/feedback when approving a reward request.</summary>
    [JsonPropertyName("approvalFeedback")]
    public string? ApprovalFeedback { get; set; }

    [JsonPropertyName("rewardGrantedAt")]
    public DateTime? RewardGrantedAt { get; set; }

    /// <summary>
    /// Used only by Status; it turns the two token shapes the backend may send into one string
    /// form.
    /// </summary>
    private sealed class StringOrNumberConverter : JsonConverter<string>
    {
        public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            if (reader.TokenType == JsonTokenType.Number)
            {
                // An integer token is rendered with invariant culture, so 3 becomes "3"; a
                // fractional or out-of-range number makes GetInt64 throw.
                return reader.GetInt64().ToString(CultureInfo.InvariantCulture);
            }

            // Any other token is read as a string; a null result is replaced by an empty string,
            // matching the property default.
            return reader.GetString() ?? string.Empty;
        }

        /// <summary>
        /// Always writes a JSON string, so a status that was read as 3 is sent back as "3", not as
        /// a number.
        /// </summary>
        public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options)
        {
            writer.WriteStringValue(value);
        }
    }
}
