/*
 * Holds the device id, serialized by Newtonsoft.Json under the key deviceId.
 */
using Newtonsoft.Json;

namespace AlriTra.Core.Contracts.Files;

public class CommonData
{
    [JsonProperty("deviceId")]
    public string DeviceId { get; set; }
}
