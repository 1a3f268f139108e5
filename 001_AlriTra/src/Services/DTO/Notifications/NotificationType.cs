namespace AlriTra.Services.DTO.Notifications;

/// <summary>
/// Notification types as carried by the server's notification contract. The names are
/// deliberately aligned: AlriTraApi defines its own enum with the same eight values,
/// and System.Text.Json matches enum members by name when it serializes, so divergent
/// names would round-trip silently as wrong or mangled values rather than failing loudly.
/// </summary>
public enum NotificationType
{
    /// <summary>
    /// Member names must match the server enum exactly because serialization goes by name; renaming
    /// or reordering breaks round-trips.
    /// </summary>
    General,
    UsageAlert,
    UsageLimit,
    FamilyRequest,
    SystemUpdate,
    ChildUsage,
    TimeRequest,
    LimitReached
}
