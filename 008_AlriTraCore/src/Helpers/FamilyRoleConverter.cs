/*
 * Converts FamilyRole to and from a JSON string. Reading passes the token's string to the ToEnum
 * extension, and writing emits the enum's GetDescription text, so the two must agree on the same
 * strings.
 */
using System;
using System.Text;
using System.Text.Json;
using System.Text.Json.Serialization;
using AlriTra.Core.Models.Family;

namespace AlriTra.Core.Helpers;

public class FamilyRoleConverter : JsonConverter<FamilyRole>
{
    public override FamilyRole Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
    {
        var value = reader.GetString();
        return value.ToEnum<FamilyRole>();
    }

    public override void Write(Utf8JsonWriter writer, FamilyRole value, JsonSerializerOptions options)
    {
        writer.WriteStringValue(value.GetDescription());
    }
}
