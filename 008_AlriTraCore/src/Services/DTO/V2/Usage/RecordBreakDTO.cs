namespace AlriTra.Core.Services.DTO.V2.Usage
{
    /// <summary>
    /// Request model for recording a delayed time-bank break.
    /// </summary>
    public class RecordBreakDTO
    {
        /// <summary>
        /// Both ends are strings, so their format is left to whatever parses them.
        /// </summary>
        public string? BreakStart { get; set; }
        public string? BreakEnd { get; set; }
    }
}
