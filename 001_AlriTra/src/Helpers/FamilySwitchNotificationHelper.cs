using System.Text.Json;
using AlriTra.Services.DTO.Notifications;

namespace AlriTra.Helpers;

/// <summary>
/// Reads family switch notifications: items whose metadata JSON carries the switch request
/// (<c>requestId</c>, <c>childUserId</c>, <c>toFamilyId</c>, as in SwitchRequestDTO) and, once a
/// parent has answered, the decision the same way other requests record it (<c>actionStatus</c>,
/// or <c>isApproved</c>).
/// </summary>
internal static class FamilySwitchNotificationHelper
{
    /// <summary>
    /// A switch request no parent has answered yet; only parents act on it.
    /// </summary>
    internal static bool IsPendingFamilySwitchRequest(ApiNotification notification, bool isParentMode)
        => isParentMode
            && TryReadSwitch(notification.Metadata, out _, out var decision)
            && decision is null;

    /// <summary>
    /// A switch request that was approved or denied; <paramref name="targetFamilyId"/> is the
    /// family the child asked to move to.
    /// </summary>
    internal static bool IsFamilySwitchDecision(
        ApiNotification notification,
        out bool approved,
        out string? targetFamilyId)
    {
        approved = false;
        if (!TryReadSwitch(notification.Metadata, out targetFamilyId, out var decision)
            || decision is not ("Approved" or "Denied"))
            return false;

        approved = decision == "Approved";
        return true;
    }

    internal static string? TryExtractRequestId(string? metadata) => ReadString(metadata, "requestId");

    internal static string? TryExtractChildUserId(string? metadata) => ReadString(metadata, "childUserId");

    /// <summary>
    /// False unless the metadata names a target family. The decision is null while unanswered,
    /// otherwise "Approved", "Denied" or whatever other status the server recorded.
    /// </summary>
    private static bool TryReadSwitch(string? metadata, out string? toFamilyId, out string? decision)
    {
        toFamilyId = null;
        decision = null;
        if (string.IsNullOrWhiteSpace(metadata))
            return false;

        try
        {
            using var doc = JsonDocument.Parse(metadata);
            var root = doc.RootElement;
            if (root.ValueKind != JsonValueKind.Object
                || !root.TryGetProperty("toFamilyId", out var toFamily)
                || toFamily.ValueKind != JsonValueKind.String)
                return false;

            toFamilyId = toFamily.GetString();
            if (root.TryGetProperty("actionStatus", out var status) && status.ValueKind == JsonValueKind.String)
            {
                var value = status.GetString();
                decision = string.Equals(value, "Approved", StringComparison.OrdinalIgnoreCase) ? "Approved"
                    : string.Equals(value, "Denied", StringComparison.OrdinalIgnoreCase) ? "Denied"
                    : string.IsNullOrWhiteSpace(value) || string.Equals(value, "None", StringComparison.OrdinalIgnoreCase) ? null
                    : value;
            }
            else if (root.TryGetProperty("isApproved", out var isApproved)
                && isApproved.ValueKind is JsonValueKind.True or JsonValueKind.False)
            {
                decision = isApproved.GetBoolean() ? "Approved" : "Denied";
            }

            return true;
        }
        catch (JsonException)
        {
            return false;
        }
    }

    private static string? ReadString(string? metadata, string name)
    {
        if (string.IsNullOrEmpty(metadata))
            return null;

        try
        {
            using var doc = JsonDocument.Parse(metadata);
            if (doc.RootElement.ValueKind == JsonValueKind.Object
                && doc.RootElement.TryGetProperty(name, out var prop)
                && prop.ValueKind == JsonValueKind.String)
            {
                var value = prop.GetString();
                return string.IsNullOrWhiteSpace(value) ? null : value;
            }
        }
        catch (JsonException)
        {
        }

        return null;
    }
}
