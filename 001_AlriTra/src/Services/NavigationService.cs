/*
 * Moves a Frame between pages, by default the main window's content, and resolves page keys to
 * page types through the page service. View models that implement INavigationAware are told when
 * they are left and when they are reached. NavigateTo and GoBack call OnNavigatedFrom on the old
 * view model after the frame moves. OnNavigatedTo is called from the frame's Navigated handler.
 * The flag that clears the back history travels from NavigateTo to that handler through the
 * frame's Tag.
 */
using System.Diagnostics.CodeAnalysis;

using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Helpers;

using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;

using CommunityToolkit.WinUI.Animations;

namespace AlriTra.Services;

// For more information on navigation between pages see
// https://github.com/microsoft/TemplateStudio/blob/main/docs/WinUI/navigation.md
public class NavigationService : INavigationService
{
    private readonly IPageService _pageService;
    private object? _lastParameterUsed;
    private Frame? _frame;

    public event NavigatedEventHandler? Navigated;

    public Frame? Frame
    {
        get
        {
            // The first get adopts the main window's content and subscribes to it. If that content
            // is not a Frame, the field stays null and the next get tries again.
            if (_frame is null)
            {
                _frame = App.MainWindow.Content as Frame;
                RegisterFrameEvents();
            }

            return _frame;
        }

        set
        {
            // Unsubscribing from the old frame first keeps OnNavigated from staying attached to a
            // frame that is no longer in use.
            UnregisterFrameEvents();
            _frame = value;
            RegisterFrameEvents();
        }
    }

    [MemberNotNullWhen(true, nameof(Frame), nameof(_frame))]
    public bool CanGoBack => Frame != null && Frame.CanGoBack;

    public NavigationService(IPageService pageService)
    {
        _pageService = pageService;
    }

    private void RegisterFrameEvents()
    {
        if (_frame is not null)
        {
            _frame.Navigated += OnNavigated;
        }
    }

    private void UnregisterFrameEvents()
    {
        if (_frame != null)
        {
            _frame.Navigated -= OnNavigated;
        }
    }

    public bool GoBack()
    {
        if (CanGoBack)
        {
            // The view model is captured before GoBack because afterwards GetPageViewModel would
            // return the new page's view model.
            var vmBeforeNavigation = _frame.GetPageViewModel();
            _frame.GoBack();
            if (vmBeforeNavigation is INavigationAware navigationAware)
            {
                navigationAware.OnNavigatedFrom();
            }

            return true;
        }

        return false;
    }

    public bool NavigateTo(string pageKey, object? parameter = null, bool clearNavigation = false)
    {
        var pageType = _pageService.GetPageType(pageKey);

        // This reads _frame directly rather than the Frame getter, so it returns false until the
        // frame has been set or the getter has run once.
        if (_frame is not null)
        {
            // Navigation happens only for a different page type, or for a non-null parameter that
            // differs from the last one. For example, the same page with a null parameter is a
            // no-op that returns false.
            if (_frame.Content?.GetType() != pageType || (parameter != null && !parameter.Equals(_lastParameterUsed)))
            {
                _frame.Tag = clearNavigation;
                var vmBeforeNavigation = _frame.GetPageViewModel();
                var navigated = _frame.Navigate(pageType, parameter);
                if (navigated)
                {
                    _lastParameterUsed = parameter;
                    if (vmBeforeNavigation is INavigationAware navigationAware)
                    {
                        navigationAware.OnNavigatedFrom();
                    }
                }

                return navigated;
            }
        }

        return false;
    }

    private void OnNavigated(object sender, NavigationEventArgs e)
    {
        if (sender is Frame frame)
        {
            // GoBack does not set Tag, so a back navigation reuses the flag left by the last
            // NavigateTo call.
            var clearNavigation = (bool)frame.Tag;
            if (clearNavigation)
            {
                frame.BackStack.Clear();
            }

            if (frame.GetPageViewModel() is INavigationAware navigationAware)
            {
                navigationAware.OnNavigatedTo(e.Parameter);
            }

            Navigated?.Invoke(sender, e);
        }
    }

    public void SetListDataItemForNextConnectedAnimation(object item)
    {
        if (Frame == null)
        {
            return;
        }
        // Marks the item so the next page can run a connected animation from it.
        Connected.SetListDataItemForNextConnectedAnimation(Frame, item);
    }
}
