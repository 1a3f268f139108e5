// ============================================================================
// Views/WeeklyUsagePage.xaml.cs
// Weekly Usage View
// ============================================================================
using Microsoft.UI.Xaml.Controls;
using AlriTra.ViewModels;

namespace AlriTra.Views
{
    public sealed partial class WeeklyUsagePage : Page
    {
        public WeeklyUsageViewModel ViewModel { get; }

        public WeeklyUsagePage()
        {
            // The view model comes from the app's service container and is assigned before
            // InitializeComponent, so the property is already set when the markup is built.
            ViewModel = App.GetService<WeeklyUsageViewModel>();
            InitializeComponent();
            // Setting DataContext lets {Binding} expressions in the markup resolve against the
            // same view model instance.
            DataContext = ViewModel;
            InitializeAsync();
        }

        /// <summary>
        /// The constructor calls this without awaiting it, so the page finishes constructing before
        /// LoadStatistics completes.
        /// </summary>
        private async void InitializeAsync()
        {
            await ViewModel.LoadStatistics();
        }
    }
}
