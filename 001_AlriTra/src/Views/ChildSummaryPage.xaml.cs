/*
 * Code-behind for a page that takes its view model from the app's service lookup and makes it the
 * binding source before the markup loads.
 */
using AlriTra.Contracts.Services;
using AlriTra.Models;
using AlriTra.ViewModels;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using System;

namespace AlriTra.Views;

public sealed partial class ChildSummaryPage : Page
{
    public ChildSummaryViewModel ViewModel { get; }

    public ChildSummaryPage()
    {
        ViewModel = App.GetService<ChildSummaryViewModel>()
            ?? throw new InvalidOperationException("ChildSummaryViewModel not registered");

        // Set before InitializeComponent, so bindings in the markup resolve against this view
        // model as they are created.
        DataContext = ViewModel;
        InitializeComponent();
    }
}
