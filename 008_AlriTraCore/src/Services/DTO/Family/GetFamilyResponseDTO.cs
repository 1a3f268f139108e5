/*
 * Receives a family read through Newtonsoft.Json and turns it into the FamilyData model.
 */
using AlriTra.Core.Models.Family;
using Newtonsoft.Json;
using System.Collections.Generic;

namespace AlriTra.Core.Services.DTO.Family
{
    public class GetFamilyResponseDTO
    {
        [JsonProperty("lastName")]
        public string Lastname { get; set; }

        [JsonProperty("createdById")]
        public string? CreatedById { get; set; }

        [JsonProperty("members")]
        public List<FamilyMember> Members { get; set; }

        /// <summary>
        /// Copies each field one to one. The Members list reference is shared rather than
        /// duplicated, so changes through either object show in both.
        /// </summary>
        public FamilyData ToFamily()
        {
            return new FamilyData
            {
                LastName = Lastname,
                CreatedById = this.CreatedById,
                Members = this.Members
            };
        }
    }
}
