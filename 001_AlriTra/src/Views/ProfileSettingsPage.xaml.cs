/*
 * Page that gets its view model from the app's service provider, then loads its XAML content.
 */
using AlriTra.ViewModels;
using Microsoft.UI.Xaml.Controls;

namespace AlriTra.Views;

public sealed partial class ProfileSettingsPage : Page
{
    public ProfileSettingsViewModel ViewModel { get; }

    public ProfileSettingsPage()
    {
        ViewModel = App.GetService<ProfileSettingsViewModel>();
        InitializeComponent();
    }
}
