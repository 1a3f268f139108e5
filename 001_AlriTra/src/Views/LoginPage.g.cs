#pragma warning disable 1591

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;

namespace AlriTra.Views
{
    /// <summary>
    /// LoginPage.
    /// </summary>
    public sealed partial class LoginPage : 
        global::Microsoft.UI.Xaml.Controls.Page
    {
        public AlriTra.ViewModels.LoginViewModel ViewModel
        {
            get;
        }

        public LoginPage()
        {
            this.ViewModel = App.GetService<AlriTra.ViewModels.LoginViewModel>();
            this.InitializeComponent();
        }

        // Handles the Button's PointerEntered event to change the border color
        private void Button_PointerEntered(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            Button button = sender as Button;
            button.BorderBrush = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.LightGray);
        }

        // Handles the Button's PointerExited event to reset the border color
        private void Button_PointerExited(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
        {
            Button button = sender as Button;
            button.BorderBrush = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.Transparent);
        }

        private void InfoIcon_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
        {
            // Show the attached flyout when the icon is tapped
            FlyoutBase.ShowAttachedFlyout(sender as FrameworkElement);
        }

        private void Grid_KeyDown(object sender, Microsoft.UI.Xaml.Input.KeyRoutedEventArgs e)
        {
            if (e.Key == Windows.System.VirtualKey.Enter && // If the Enter key is pressed
                !string.IsNullOrEmpty(ViewModel.Username) && // And the username is not empty
                !string.IsNullOrEmpty(ViewModel.Password))  // And the password is not empty
            {
                ViewModel.LoginCommand.Execute(null);
            }
        }

        private void PasswordBox_KeyDown(object sender, Microsoft.UI.Xaml.Input.KeyRoutedEventArgs e)
        {
            if (e.Key == Windows.System.VirtualKey.Enter && // If the Enter key is pressed
                !string.IsNullOrEmpty(ViewModel.Username) && // And the username is not empty
                !string.IsNullOrEmpty(ViewModel.Password))  // And the password is not empty
            {
                e.Handled = true;
                ViewModel.LoginCommand.Execute(null);
            }
        }

        private void TogglePasswordVisibility_Click(object sender, RoutedEventArgs e)
        {
            ViewModel.TogglePasswordVisibilityCommand.Execute(null);
        }
    }
}

#pragma warning restore 1591
