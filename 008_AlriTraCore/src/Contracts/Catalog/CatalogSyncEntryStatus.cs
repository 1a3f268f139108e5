/*
 * Review state of a catalog entry, with explicit numeric values; Verified is the default.
 */
namespace AlriTra.Core.Contracts.Catalog;

public enum CatalogSyncEntryStatus
{
    Verified = 0,
    PendingReview = 1,
    Rejected = 2
}
