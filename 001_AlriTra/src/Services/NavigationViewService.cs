/*
 * Keeps the navigation menu items and finds the one whose page key maps to a given page type.
 * Initialize supplies the list. UnregisterEvents drops it, after which every lookup returns null.
 */
using System;
using System.Collections.Generic;

using AlriTra.Contracts.Services;
using AlriTra.Models;

using Microsoft.UI.Xaml.Controls;

namespace AlriTra.Services;

public class NavigationViewService : INavigationViewService
{
    private readonly IPageService _pageService;

    private IList<NavigationItemModel>? _items;

    public NavigationViewService(IPageService pageService)
    {
        _pageService = pageService;
    }

    public void Initialize(IList<NavigationItemModel> items)
    {
        _items = items;
    }

    public void UnregisterEvents()
    {
        _items = null;
    }

    public NavigationItemModel? GetSelectedItem(Type pageType)
    {
        if (_items is not null)
        {
            foreach (var item in _items)
            {
                // Page keys are resolved on every lookup, and the first matching item wins.
                if (_pageService.GetPageType(item.PageKey) == pageType)
                {
                    return item;
                }
            }
        }
        return null;
    }
}
