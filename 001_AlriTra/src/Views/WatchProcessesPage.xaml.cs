using AlriTra.ViewModels;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace AlriTra.Views;

public sealed partial class WatchProcessesPage : Page
{
    public ActiveWindowViewModel ViewModel { get; }

    public WatchProcessesPage()
    {
        // Set before InitializeComponent so the x:Bind paths resolve on first load.
        ViewModel = App.GetService<ActiveWindowViewModel>();
        InitializeComponent();
    }

    private async void LockButton_Click(object sender, RoutedEventArgs e)
    {
        await ViewModel.HandleLock();
    }

    private async void BackButton_Click(object sender, RoutedEventArgs e)
    {
        await ViewModel.UnSelect();
    }

    private void PasswordInput_PasswordChanged(object sender, RoutedEventArgs e)
    {
        // The password goes to the view model before the check, which reads it from there.
        ViewModel.Password = PasswordInput.Password;
        ViewModel.ValidatePassword();
    }
}
