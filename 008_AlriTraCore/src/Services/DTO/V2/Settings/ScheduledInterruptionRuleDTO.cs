/*
 * Defines the payloads for creating and updating scheduled-interruption rules, their time windows
 * and the parameters envelope, plus the JSON converters they use. Enforcement and scope are held
 * as names in C# but written as integer codes 0 to 2, and read back from either a name string or a
 * code. Window times are normalized to 24-hour "HH:mm" on both read and write. Blank or unparsable
 * time text throws a JsonException in either direction.
 */
using System.Text.Json;
using System.Text.Json.Serialization;

namespace AlriTra.Core.Services.DTO.V2.Settings
{
    public sealed class ScheduledTimeWindowDTO
    {
        /// <summary>
        /// Start and End are normalized on read and on write, so "07:45:30" is kept as "07:45". An
        /// empty string here makes serialization throw.
        /// </summary>
        [JsonConverter(typeof(TimeOnlyStringJsonConverter))]
        public string Start { get; set; } = "12:00";

        [JsonConverter(typeof(TimeOnlyStringJsonConverter))]
        public string End { get; set; } = "13:00";

        public string Day { get; set; } = "Everyday";
    }

    public class ScheduledInterruptionRuleCreateDTO
    {
        public string Title { get; set; } = string.Empty;
        public string Description { get; set; } = string.Empty;

        [JsonConverter(typeof(EnforcementApiJsonConverter))]
        public string Enforcement { get; set; } = "Warning";

        [JsonConverter(typeof(ScheduledInterruptionScopeJsonConverter))]
        public string Scope { get; set; } = "AllDeviceUse";

        public List<ScheduledTimeWindowDTO> Windows { get; set; } = [];
        public List<string> TargetUserIds { get; set; } = [];
        public int? ReminderMinutesBefore { get; set; }
    }

    /// <summary>
    /// Reuses every create field and adds Id and IsEnabled. IsEnabled defaults to true, so an
    /// update payload that omits it comes out enabled.
    /// </summary>
    public sealed class ScheduledInterruptionRuleUpdateDTO : ScheduledInterruptionRuleCreateDTO
    {
        public string Id { get; set; } = string.Empty;
        public bool IsEnabled { get; set; } = true;
    }

    public sealed class ScheduledInterruptionParametersDTO
    {
        [JsonConverter(typeof(ScheduledInterruptionScopeJsonConverter))]
        public string Scope { get; set; } = "AllDeviceUse";

        public List<ScheduledTimeWindowDTO> Windows { get; set; } = [];
        public List<string> TargetUserIds { get; set; } = [];
        public int? ReminderMinutesBefore { get; set; }
    }

    public sealed class HouseRuleParametersDTO
    {
        public ScheduledInterruptionParametersDTO? ScheduledInterruption { get; set; }
    }

    public sealed class EnforcementApiJsonConverter : JsonConverter<string>
    {
        /// <summary>
        /// The array index is the wire code: Info 0, Warning 1, ForceShutdown 2.
        /// </summary>
        private static readonly string[] Names = ["Info", "Warning", "ForceShutdown"];

        public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Name strings pass through unchecked, so "info" stays lower-case. A number from 0 to
            // 2 maps to its name, and other tokens, such as 7 or true, fall back to "Warning".
            return reader.TokenType switch
            {
                JsonTokenType.String => reader.GetString() ?? "Warning",
                JsonTokenType.Number when reader.TryGetInt32(out var value) && value >= 0 && value < Names.Length => Names[value],
                _ => "Warning"
            };
        }

        public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options)
        {
            // Matching is exact after trimming, so any unknown name maps to 1. For example, "info"
            // read earlier is written back as the Warning code.
            var code = value?.Trim() switch
            {
                "Info" => 0,
                "ForceShutdown" => 2,
                _ => 1
            };
            writer.WriteNumberValue(code);
        }
    }

    public sealed class ScheduledInterruptionScopeJsonConverter : JsonConverter<string>
    {
        /// <summary>
        /// The array index is the wire code: GamesOnly 0, ScreenTime 1, AllDeviceUse 2.
        /// </summary>
        private static readonly string[] Names = ["GamesOnly", "ScreenTime", "AllDeviceUse"];

        public override string Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Follows the same pattern as enforcement: names pass through, in-range numbers map to
            // names, and other tokens become "AllDeviceUse".
            return reader.TokenType switch
            {
                JsonTokenType.String => reader.GetString() ?? "AllDeviceUse",
                JsonTokenType.Number when reader.TryGetInt32(out var value) && value >= 0 && value < Names.Length => Names[value],
                _ => "AllDeviceUse"
            };
        }

        public override void Write(Utf8JsonWriter writer, string value, JsonSerializerOptions options)
        {
            // Unknown or differently cased names are written as 2, the AllDeviceUse code.
            var code = value?.Trim() switch
            {
                "GamesOnly" => 0,
                "ScreenTime" => 1,
                _ => 2
            };
            writer.WriteNumberValue(code);
        }
    }

    public class TimeOnlyStringJsonConverter : JsonConverter<string>
    {
        public override string? Read(ref Utf8JsonReader reader, Type typeToConvert, JsonSerializerOptions options)
        {
            // Other token types, such as a number, are rejected rather than converted.
            return reader.TokenType switch
            {
                JsonTokenType.String => NormalizeOrThrow(reader.GetString()),
                JsonTokenType.Null => null,
                _ => throw new JsonException("Expected a time string or null.")
            };
        }

        public override void Write(Utf8JsonWriter writer, string? value, JsonSerializerOptions options)
        {
            if (value == null)
            {
                writer.WriteNullValue();
                return;
            }

            // Because values are normalized on write, an invalid time set in code fails
            // serialization instead of being emitted.
            writer.WriteStringValue(NormalizeOrThrow(value));
        }

        /// <summary>
        /// Lenient variant: blank or unparsable input yields "00:00" instead of throwing. The
        /// converter itself calls only NormalizeOrThrow.
        /// </summary>
        public static string Normalize(string? value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                return "00:00";
            }

            // TryParse follows the current culture, so text like "2:05 PM" becomes "14:05" only
            // where that culture accepts it.
            return TimeOnly.TryParse(value, out var parsed) ? parsed.ToString("HH:mm") : "00:00";
        }

        public static string NormalizeOrThrow(string? value)
        {
            if (string.IsNullOrWhiteSpace(value))
            {
                throw new JsonException("Time value cannot be empty.");
            }

            if (!TimeOnly.TryParse(value, out var parsed))
            {
                throw new JsonException($"Invalid time value: '{value}'.");
            }

            return parsed.ToString("HH:mm");
        }
    }
}
