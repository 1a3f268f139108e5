/*
 * Start and end of one break, both kept as unparsed strings.
 */
namespace AlriTra.SharedContracts.DTOs.V2.Usage;

public class RecordBreakDTO
{
    public string BreakStart {get; set;}
    public string BreakEnd {get; set;}
}
