/*
 * Invalidates cached data at account, family or role scope, each narrower scope needing one more
 * key.
 */
namespace AlriTra.Core.Contracts.Services;

public interface ICachePartitionService
{
    void InvalidateAccount(string accountKey);
    void InvalidateFamily(string accountKey, string familyId);
    void InvalidateRole(string accountKey, string familyId, string role);
}
