namespace AlriTra.Core.Helpers.Time;

/// <summary>
/// A IANA time zone with a short city label for the settings picker.
/// </summary>
public sealed record TimeZonePreset(string Id, string City, string Country, string Region);
