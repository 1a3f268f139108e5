/*
 * Immutable time zone id with configured flag and UTC update time; equality is by value.
 */
namespace AlriTra.Core.Contracts.Services;

public sealed record FamilyTimeZoneSnapshot(string TimeZoneId, bool IsConfigured, DateTime UpdatedAtUtc);
