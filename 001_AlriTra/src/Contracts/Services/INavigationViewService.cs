/*
 * Contract binding navigation items to a view and mapping page types to selected items.
 */
using AlriTra.Models;

namespace AlriTra.Contracts.Services;

public interface INavigationViewService
{
    void Initialize(IList<NavigationItemModel> items);

    void UnregisterEvents();

    NavigationItemModel GetSelectedItem(Type pageType);
}
