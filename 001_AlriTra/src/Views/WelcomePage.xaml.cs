// ============================================================================
// Views/WelcomePage.xaml.cs
// First-time user welcome page
// ============================================================================
using Microsoft.UI.Xaml.Controls;
using AlriTra.ViewModels;

namespace AlriTra.Views
{
    public sealed partial class WelcomePage : Page
    {
        public WelcomeViewModel ViewModel { get; }

        public WelcomePage()
        {
            // The view model is resolved from the app's service container before
            // InitializeComponent, so it exists when the markup is built.
            ViewModel = App.GetService<WelcomeViewModel>();
            // No DataContext is set here, so code reaches the view model through the public
            // ViewModel property.
            InitializeComponent();
        }
    }
}
