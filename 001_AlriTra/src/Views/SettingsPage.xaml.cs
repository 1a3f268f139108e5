using AlriTra.ViewModels;
using Microsoft.UI.Xaml.Controls;

namespace AlriTra.Views;

public sealed partial class SettingsPage : Page
{
    public SettingsViewModel ViewModel { get; }

    public SettingsPage()
    {
        // Set before InitializeComponent so the x:Bind paths resolve on first load.
        ViewModel = App.GetService<SettingsViewModel>();
        InitializeComponent();
    }
}
