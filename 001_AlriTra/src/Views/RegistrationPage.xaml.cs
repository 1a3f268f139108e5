/*
 * Connects a registration page's input events to a view model resolved from the app's services.
 * Enter keys and the visibility toggle run its commands, button borders change on hover, and info
 * icons open their attached flyouts.
 */
using Microsoft.UI.Input;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Input;
using Windows.System;

using AlriTra.ViewModels;

namespace AlriTra.Views;

public sealed partial class RegistrationPage : Page
{
    public RegistrationViewModel ViewModel { get; }

    public RegistrationPage()
    {
        // Assigned before InitializeComponent so bindings read during initialization find the view
        // model set.
        ViewModel = App.GetService<RegistrationViewModel>();
        InitializeComponent();
    }

    private void Button_PointerEntered(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
    {
        var button = sender as Button;
        // The null-forgiving cast means this handler must be attached only to Buttons.
        button!.BorderBrush = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.LightGray);
    }

    private void Button_PointerExited(object sender, Microsoft.UI.Xaml.Input.PointerRoutedEventArgs e)
    {
        var button = sender as Button;
        button!.BorderBrush = new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.Transparent);
    }

    private void InfoIcon_Tapped(object sender, Microsoft.UI.Xaml.Input.TappedRoutedEventArgs e)
    {
        // Shows the flyout attached to the tapped element itself.
        FlyoutBase.ShowAttachedFlyout(sender as FrameworkElement);
    }

    private void Grid_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        // Enter submits only while the submit button is enabled, so keyboard and button follow one
        // rule.
        if (e.Key == VirtualKey.Enter && ViewModel.IsSubmitButtonEnabled)
        {
            ViewModel.RegisterCommand.Execute(null);
        }
    }

    private void PasswordBox_KeyDown(object sender, KeyRoutedEventArgs e)
    {
        if (e.Key == VirtualKey.Enter && ViewModel.IsSubmitButtonEnabled)
        {
            // Stops bubbling; an ancestor handled by Grid_KeyDown would otherwise run the command
            // twice.
            e.Handled = true;
            ViewModel.RegisterCommand.Execute(null);
        }
    }

    private void TogglePasswordVisibility_Click(object sender, RoutedEventArgs e)
    {
        ViewModel.TogglePasswordVisibilityCommand.Execute(null);
    }
}
