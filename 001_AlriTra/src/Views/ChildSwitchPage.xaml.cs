using AlriTra.Core.Services.DTO.V2.Family;
using AlriTra.ViewModels;
using AlriTra.Views.Controls;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace AlriTra.Views;

public sealed partial class ChildSwitchPage : Page
{
    public ChildSwitchViewModel ViewModel { get; }

    public ChildSwitchPage()
    {
        // Set before InitializeComponent so the x:Bind paths resolve on first load.
        ViewModel = App.GetService<ChildSwitchViewModel>();
        InitializeComponent();
    }

    private async void CreateFamily_Click(object sender, RoutedEventArgs e)
    {
        var dialog = new CreateFamilyDialog { XamlRoot = XamlRoot };
        if (await dialog.ShowAsync() == ContentDialogResult.Primary)
        {
            ViewModel.CreateNewFamilyCommand.Execute(new CreateFamilyDTO { FamilyName = dialog.FamilyName, TimeZone = dialog.TimeZoneId });
        }
    }
}
