/*
 * Origin of a catalog entry; each member has an explicit numeric value.
 */
namespace AlriTra.Core.Contracts.Catalog;

public enum CatalogSyncEntrySource
{
    Seed = 0,
    Igdb = 1,
    Manual = 2
}
