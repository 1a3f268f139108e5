using AlriTra.ViewModels;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace AlriTra.Views;

public sealed partial class ExitPage : Page
{
    public ExitViewModel ViewModel { get; }

    public ExitPage()
    {
        // Set before InitializeComponent so the x:Bind paths resolve on first load.
        ViewModel = App.GetService<ExitViewModel>();
        InitializeComponent();
    }

    private void PasswordInput_PasswordChanged(object sender, RoutedEventArgs e)
    {
        // The password goes to the view model before the check, which reads it from there.
        ViewModel.Password = PasswordInput.Password;
        ViewModel.ValidatePassword();
    }
}
