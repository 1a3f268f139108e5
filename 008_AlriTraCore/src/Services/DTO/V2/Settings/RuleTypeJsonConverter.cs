namespace AlriTra.Core.Services.DTO.V2.Settings;

using System.Text.Json;
using System.Text.Json.Serialization;
using AlriTra.SharedContracts.Enums;

/// <summary>
/// Keeps a rule type as its name. The API may send the name or the numeric code of
/// <see cref="RuleType"/> (0 TimeRestriction, 1 ScheduledInterruption); a code is read as its
/// name, and an unknown code as its digits. The value is written back as the string it holds.
/// </summary>
public sealed class RuleTypeJsonConverter : JsonConverter<string>
{
    public override string? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        => reader.TokenType == JsonTokenType.Number
            ? ((RuleType)reader.GetInt32()).ToString()
            : reader.GetString();

    public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options)
        => writer.WriteStringValue(value);
}
