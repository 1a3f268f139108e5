using AlriTra.Models;
using AlriTra.ViewModels;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace AlriTra.Views;

public sealed partial class ParentQuestsPage : Page
{
    public ParentQuestsViewModel ViewModel { get; }

    public ParentQuestsPage()
    {
        // Set before InitializeComponent so the x:Bind paths resolve on first load.
        ViewModel = App.GetService<ParentQuestsViewModel>();
        InitializeComponent();
    }

    private async void DeleteQuest_Click(object sender, RoutedEventArgs e)
    {
        // Each row's button carries its group as DataContext; a click from any other DataContext
        // does nothing.
        if (((FrameworkElement)sender).DataContext is ActiveQuestGroup group)
        {
            await ViewModel.DeleteGroupAsync(group);
        }
    }
}
