/*
 * Page whose view model is resolved from the app's service container before its XAML is
 * initialized.
 */
using AlriTra.ViewModels;
using Microsoft.UI.Xaml.Controls;

namespace AlriTra.Views;

public sealed partial class SchedulePresetsPage : Page
{
    public SchedulePresetsViewModel ViewModel { get; }

    public SchedulePresetsPage()
    {
        ViewModel = App.GetService<SchedulePresetsViewModel>();
        InitializeComponent();
    }
}
