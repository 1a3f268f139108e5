/*
 * Page that gets its view model from the app's service lookup, then builds its XAML content.
 */
using Microsoft.UI.Xaml.Controls;

namespace AlriTra.Views
{
    public sealed partial class ForgotPasswordPage : Page
    {
        /// <summary>
        /// Get-only, so it can be set only in the constructor.
        /// </summary>
        public AlriTra.ViewModels.ForgotPasswordViewModel ViewModel { get; }

        public ForgotPasswordPage()
        {
            ViewModel = App.GetService<AlriTra.ViewModels.ForgotPasswordViewModel>();
            InitializeComponent();
        }
    }
}
