using AlriTra.ViewModels;
using Microsoft.UI.Xaml.Controls;

namespace AlriTra.Views;

public sealed partial class ActivityLogPage : Page
{
    public ActivityLogViewModel ViewModel { get; }

    public ActivityLogPage()
    {
        // Set before InitializeComponent so the x:Bind paths resolve on first load.
        ViewModel = App.GetService<ActivityLogViewModel>();
        InitializeComponent();
    }
}
