/*
 * Code-behind for a page that gets its view model from the app's service container and binds the
 * page to it.
 */
namespace AlriTra.Views
{
    public sealed partial class SchedulePresetsPage : global::Microsoft.UI.Xaml.Controls.Page
    {
        public AlriTra.ViewModels.SchedulePresetsViewModel ViewModel { get; }

        public SchedulePresetsPage()
        {
            this.ViewModel = App.GetService<AlriTra.ViewModels.SchedulePresetsViewModel>();
            // Data context is set before InitializeComponent so bindings created by the markup
            // resolve against this view model.
            this.DataContext = ViewModel;
            this.InitializeComponent();
        }
    }
}
