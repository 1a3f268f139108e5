/*
 * Wraps an optional time-restriction setting as a named parameters object.
 */
namespace AlriTra.Core.Services.DTO.V2.Settings;

public class RuleParametersEnvelope
{
    public TimeRestrictionParams? TimeRestriction { get; set; }
}
