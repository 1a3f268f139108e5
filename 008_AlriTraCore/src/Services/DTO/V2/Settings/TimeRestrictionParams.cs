/*
 * Holds an optional start and end time as plain strings, with no converter attached.
 */
namespace AlriTra.Core.Services.DTO.V2.Settings
{
    public class TimeRestrictionParams
    {
        public string? Start { get; set; }
        public string? End { get; set; }
    }
}
