/*
 * Describes a rule to create, serialized by Orleans, with its parameters in an envelope holding an
 * optional time window; also a toggle request.
 */
using AlriTra.SharedContracts.Enums;
using Orleans;
using System.ComponentModel.DataAnnotations;

namespace AlriTra.SharedContracts.Services.DTO.V2.Settings
{
    [GenerateSerializer]
    public class RuleCreateDTO
    {
        /// <summary>
        /// Orleans matches members by these Id numbers, so keep each fixed once data is stored or
        /// exchanged.
        /// </summary>
        [Id(0)]
        public string Title { get; set; } = string.Empty;

        [Id(1)]
        public string Description { get; set; } = string.Empty;

        [Id(2)]
        public RuleParametersEnvelope Parameters { get; set; } = default!;

        [Id(3)]
        public RuleType Type { get; set; }

        [Id(4)]
        public Enforcement Enforcement { get; set; }
    }

    [GenerateSerializer]
    public class RuleParametersEnvelope
    {
        /// <summary>
        /// Null when the rule carries no time window.
        /// </summary>
        [Id(0)]
        public TimeRestrictionParams? TimeRestriction { get; set; }
    }

    [GenerateSerializer]
    public class TimeRestrictionParams
    {
        [Id(0)]
        public TimeOnly Start { get; set; }

        [Id(1)]
        public TimeOnly End { get; set; }
    }

    public record ToggleHouseRuleDTO (
        [Required]
        bool IsEnabled
    );
}
