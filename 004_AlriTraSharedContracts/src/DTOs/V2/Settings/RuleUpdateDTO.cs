/*
 * Carries a rule update as an Orleans-generated serializable object; the Id attribute numbers
 * identify each field in serialized form, so renumbering them breaks payloads exchanged with
 * existing grains.
 */
using AlriTra.SharedContracts.Enums;
using AlriTra.SharedContracts.Services.DTO.V2.Settings;
using Orleans;

namespace AlriTra.SharedContracts.DTOs.V2.Settings;

[GenerateSerializer]
public class RuleUpdateDTO
{
    [Id(0)]
    public string? Id { get; set; } = null;
    [Id(1)]
    public string? Title { get; set; }
    [Id(2)]
    public string? Description { get; set; } = string.Empty;
    [Id(3)]
    public RuleParametersEnvelope? Parameters { get; set; } = null;
    [Id(4)]
    public RuleType Type { get; set; }
    [Id(5)]
    public Enforcement Enforcement { get; set; }
    [Id(6)]
    public bool IsEnabled { get; set; }
}
