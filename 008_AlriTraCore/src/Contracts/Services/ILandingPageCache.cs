/*
 * Contract for two independent landing snapshot slots, parent overview and child overview, each
 * with a try-get that may return null, a save and a clear.
 */
using AlriTra.Core.Models.LandingCache;

namespace AlriTra.Core.Contracts.Services;

public interface ILandingPageCache
{
    ParentOverviewSnapshot? TryGetParentOverview();
    void SaveParentOverview(ParentOverviewSnapshot snapshot);
    void ClearParentOverview();

    ChildOverviewSnapshot? TryGetChildOverview();
    void SaveChildOverview(ChildOverviewSnapshot snapshot);
    void ClearChildOverview();
}
