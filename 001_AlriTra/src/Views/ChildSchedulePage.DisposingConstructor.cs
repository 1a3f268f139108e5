/*
 * Page constructor that takes its view model from the app's service container and disposes that
 * view model when the page unloads.
 */
using AlriTra.ViewModels;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.UI.Xaml;
using NotificationPage = Microsoft.UI.Xaml.Controls.Page;

namespace AlriTra.Views;

public sealed partial class ChildSchedulePage : NotificationPage
{
    public ChildSchedulePage()
    {
        // Assigned before InitializeComponent, so the view model already exists when the page's
        // markup is loaded.
        ViewModel = ((App)Application.Current).Services.GetRequiredService<ChildScheduleViewModel>();
        InitializeComponent();
        Unloaded += (_, _) => ViewModel.Dispose();
    }
}
