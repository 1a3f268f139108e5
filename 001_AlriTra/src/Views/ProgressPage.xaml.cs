/*
 * Creates a page whose view model comes from the app's service lookup and serves as its binding
 * context.
 */
using AlriTra.ViewModels;
using Microsoft.UI.Xaml.Controls;

namespace AlriTra.Views;

public sealed partial class ProgressPage : Page
{
    public ProgressViewModel ViewModel { get; }

    public ProgressPage()
    {
        // Assigned before InitializeComponent, so ViewModel is already set while the XAML loads.
        this.ViewModel = App.GetService<ProgressViewModel>();
        this.InitializeComponent();

        this.DataContext = this.ViewModel;
    }
}
