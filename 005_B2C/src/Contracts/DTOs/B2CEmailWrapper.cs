/*
 * Shapes sign-in name data for Newtonsoft.Json as a list of type and value pairs, one pair per
 * sign-in name.
 */
using Newtonsoft.Json;
using System.Text.Json.Serialization;

namespace B2C.Contracts.DTOs;

public class B2CEmailWrapper
{
    [JsonProperty("signInNames")]
    public List<SignInName> SignInNames { get; set; }
}

public class SignInName
{
    [JsonProperty("type")]
    public string Type { get; set; }

    [JsonProperty("value")]
    public string Value { get; set; }
}
