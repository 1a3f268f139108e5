namespace AlriTra.Core.Services.DTO.V2.Settings;

using System.Text.Json;
using System.Text.Json.Serialization;
using AlriTra.SharedContracts.Enums;

/// <summary>
/// Keeps an enforcement level as its name. The API may send the name or the numeric code of
/// <see cref="Enforcement"/> (0 Info, 1 Warning, 2 ForceShutdown). Unlike
/// EnforcementApiJsonConverter, the value is written back as the string it holds, not as a code.
/// </summary>
public sealed class EnforcementJsonConverter : EnumNameJsonConverter<Enforcement>
{
}

/// <summary>
/// Keeps an enum-valued field as a name: a numeric code is read as the name of
/// <typeparamref name="TEnum"/> (an unknown code as its digits), a string as it is, and the value
/// is written back as the string it holds.
/// </summary>
public abstract class EnumNameJsonConverter<TEnum> : JsonConverter<string> where TEnum : struct, Enum
{
    public override string? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        => reader.TokenType == JsonTokenType.Number
            ? ((TEnum)Enum.ToObject(typeof(TEnum), reader.GetInt32())).ToString()
            : reader.GetString();

    public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options)
        => writer.WriteStringValue(value);
}
