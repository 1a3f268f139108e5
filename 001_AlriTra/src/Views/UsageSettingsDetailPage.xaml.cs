using AlriTra.ViewModels;
using Microsoft.UI.Xaml.Controls;

namespace AlriTra.Views;

public sealed partial class UsageSettingsDetailPage : Page
{
    public UsageSettingsDetailViewModel ViewModel { get; }

    public UsageSettingsDetailPage()
    {
        // Set before InitializeComponent so the x:Bind paths resolve on first load.
        ViewModel = App.GetService<UsageSettingsDetailViewModel>();
        InitializeComponent();
    }
}
