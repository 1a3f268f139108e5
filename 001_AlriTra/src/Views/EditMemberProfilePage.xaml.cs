/*
 * WinUI page for editing a member profile; the constructor takes its view model from the app's
 * service container, then builds the XAML tree.
 */
using CommunityToolkit.Mvvm.Input;
using AlriTra.ViewModels;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media.Animation;
using Windows.System;
using WinUIEx;

namespace AlriTra.Views;

public sealed partial class EditMemberProfilePage : Page
{
    public EditMemberProfileViewModel ViewModel { get; }

    public EditMemberProfilePage()
    {
        // Assigned before InitializeComponent, so the XAML built there finds a non-null ViewModel.
        ViewModel = App.GetService<EditMemberProfileViewModel>();
        this.InitializeComponent();
    }

}
