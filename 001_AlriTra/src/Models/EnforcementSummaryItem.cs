/*
 * One summary row: name, shown value, tone and target rules tab.
 */
namespace AlriTra.Models;

public sealed record EnforcementSummaryItem(
    string Name,
    string ValueText,
    EnforcementTone Tone,
    RulesTab Tab);
