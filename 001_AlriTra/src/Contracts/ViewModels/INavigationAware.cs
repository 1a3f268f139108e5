/*
 * Hooks a view model receives on navigation to it and away.
 */
namespace AlriTra.Contracts.ViewModels
{
    public interface INavigationAware
    {
        void OnNavigatedTo(object parameter);
        void OnNavigatedFrom();
    }
}
