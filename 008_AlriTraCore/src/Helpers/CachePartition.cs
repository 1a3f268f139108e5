/*
 * Builds the string segments that partition cached data by account, family and role, read from the
 * stored user info. Every builder turns a blank or missing family or role into "none" and trims
 * any other value; account keys are trimmed inside the builders. HTTP scopes use a "user:" prefix
 * and UI keys a "ui:" prefix. The account, family and role prefix builders produce leading parts
 * of those full keys.
 */
using AlriTra.Core.Contracts.Services;

namespace AlriTra.Core.Helpers;

/// <summary>
/// Builds family and role-aware cache partition segments from the current
/// persisted session. Account identity is resolved from the most stable
/// trusted value available.
/// </summary>
public static class CachePartition
{
    public const string NoneFamily    = "none";
    public const string NoneRole      = "none";
    public const string AnonScope     = "anon";

    public const string ParentOverviewPageKey = "parent-overview";
    public const string ChildOverviewPageKey  = "child-overview";

    /// <summary>
    /// Takes the first non-null of the OId, identity user id and user id. An empty string stops the
    /// chain, and callers that test for blanks then treat it as anonymous.
    /// </summary>
    public static string? GetAccountKey(IUserInfoStorageService? storage)
    {
        if (storage is null)
        {
            return null;
        }

        return storage.GetOId()
            ?? storage.GetIdentityUserId()
            ?? storage.GetUserId();
    }

    public static string GetFamilyId(IUserInfoStorageService? storage)
        => NormalizeSegment(storage?.GetFamilyId(), NoneFamily);

    public static string GetRole(IUserInfoStorageService? storage)
        => NormalizeSegment(storage?.GetFamilyRole(), NoneRole);

    public static string BuildHttpScope(IUserInfoStorageService? storage)
    {
        var account = BuildAccountHttpScope(storage);
        // Anonymous sessions get a bare scope with no family or role segments.
        if (account == AnonScope)
        {
            return AnonScope;
        }

        // Example: account " abc ", family "f1" and role null give "user:abc/family:f1/role:none".
        return $"{account}/family:{GetFamilyId(storage)}/role:{GetRole(storage)}";
    }

    public static string BuildAccountHttpScope(IUserInfoStorageService? storage)
    {
        var account = GetAccountKey(storage);
        return string.IsNullOrWhiteSpace(account) ? AnonScope : BuildAccountPrefix(account!);
    }

    public static string BuildUiCacheKey(IUserInfoStorageService? storage, string pageKey)
    {
        var account = GetAccountKey(storage);
        if (string.IsNullOrWhiteSpace(account))
        {
            // Anonymous UI keys carry no "ui:" prefix, e.g. "anon/parent-overview".
            return "anon/" + pageKey;
        }

        return $"ui:{account.Trim()}/family:{GetFamilyId(storage)}/role:{GetRole(storage)}/{pageKey}";
    }

    public static string BuildAccountPrefix(string accountKey)
        => "user:" + accountKey.Trim();

    public static string BuildUiAccountPrefix(string accountKey)
        => "ui:" + accountKey.Trim();

    public static string BuildUiAccountPageKey(string accountKey, string pageKey)
        => BuildUiAccountPrefix(accountKey) + "/" + pageKey;

    public static string BuildFamilyPrefix(string accountKey, string familyId)
        => "user:" + accountKey.Trim() + "/family:" + NormalizeSegment(familyId, NoneFamily);

    public static string BuildUiFamilyPrefix(string accountKey, string familyId)
        => "ui:" + accountKey.Trim() + "/family:" + NormalizeSegment(familyId, NoneFamily);

    public static string BuildRolePrefix(string accountKey, string familyId, string role)
        => $"user:{accountKey.Trim()}/family:{NormalizeSegment(familyId, NoneFamily)}/role:{NormalizeSegment(role, NoneRole)}";

    public static string BuildUiRolePrefix(string accountKey, string familyId, string role)
        => $"ui:{accountKey.Trim()}/family:{NormalizeSegment(familyId, NoneFamily)}/role:{NormalizeSegment(role, NoneRole)}";

    public static string BuildRetentionKey(IUserInfoStorageService? storage)
    {
        // Segments are pipe-separated rather than slash-separated; with no account the key starts
        // with the separator, e.g. "|none|none".
        var account = GetAccountKey(storage) ?? string.Empty;
        return $"{account}|{GetFamilyId(storage)}|{GetRole(storage)}";
    }

    /// <summary>
    /// Compares case-insensitively; the account is compared as given, untrimmed, and a null account
    /// matches when no account key is stored.
    /// </summary>
    public static bool MatchesCurrentPartition(
        IUserInfoStorageService? storage,
        string? account,
        string familyId,
        string role)
        => string.Equals(GetAccountKey(storage), account, StringComparison.OrdinalIgnoreCase)
           && string.Equals(GetFamilyId(storage), familyId, StringComparison.OrdinalIgnoreCase)
           && string.Equals(GetRole(storage), role, StringComparison.OrdinalIgnoreCase);

    private static string NormalizeSegment(string? value, string fallback)
        => string.IsNullOrWhiteSpace(value) ? fallback : value.Trim();
}
