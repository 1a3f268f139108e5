/*
 * Contract for frame navigation by page key, with back navigation, a Navigated event and item
 * handoff for connected animations.
 */
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

namespace AlriTra.Contracts.Services;

public interface INavigationService
{
    event NavigatedEventHandler Navigated;
    bool CanGoBack
    {
        get;
    }

    Frame Frame
    {
        get; set;
    }
    bool NavigateTo(string pageKey, object? parameter = null, bool clearNavigation = false);
    bool GoBack();
    void SetListDataItemForNextConnectedAnimation(object item);
}
