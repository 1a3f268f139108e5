namespace AlriTra.Core.Services.DTO.V2.Settings;

using AlriTra.SharedContracts.Enums;

/// <summary>
/// Keeps a rule type as its name. The API may send the name or the numeric code of
/// <see cref="RuleType"/> (0 TimeRestriction, 1 ScheduledInterruption).
/// </summary>
public sealed class RuleTypeJsonConverter : EnumNameJsonConverter<RuleType>
{
}
