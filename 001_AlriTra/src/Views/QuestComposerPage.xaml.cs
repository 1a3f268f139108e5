/*
 * Code-behind for a page that gets its view model from the app's service container and makes it
 * the data context for the markup.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Controls.Primitives;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Navigation;
using AlriTra.ViewModels;
using AlriTra.Views.Controls;

namespace AlriTra.Views;

public sealed partial class QuestComposerPage : Page
{
    public QuestComposerViewModel ViewModel { get; }

    public QuestComposerPage()
    {
        ViewModel = App.GetService<QuestComposerViewModel>();
        this.InitializeComponent();
        // Setting the data context lets the markup's plain bindings resolve against the view
        // model.
        this.DataContext = ViewModel;
    }
}
