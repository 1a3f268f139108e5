/*
 * One usage session on a device; start and end times stay unparsed strings.
 */
namespace AlriTra.SharedContracts.DTOs.V2.Usage;

public class UsageSessionDTO
{
   public string DeviceId {get; set;} 
   public string PlatformOS {get; set;}
   public string StartTime { get; set; }
   public string EndTime {get; set;}
}
