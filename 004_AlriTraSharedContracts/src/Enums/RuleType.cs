namespace AlriTra.SharedContracts.Enums;

/// <summary>
/// Kind of a house rule; the names are the wire names that 008's RuleTypeJsonConverter reads.
/// </summary>
public enum RuleType
{
    TimeRestriction,
    ScheduledInterruption
}
