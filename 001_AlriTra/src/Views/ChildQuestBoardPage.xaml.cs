using AlriTra.Models;
using AlriTra.ViewModels;
using AlriTra.Views.Controls;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Navigation;
using System.Linq;
using Windows.UI;

namespace AlriTra.Views;

/// <summary>
/// The child quest board: quests waiting on a parent and quests to try
/// again, then the ready quests, each with a turn-in action. Turning one in
/// lands it under "Waiting on your parent".
/// </summary>
public sealed partial class ChildQuestBoardPage : Page
{
    public ChildQuestBoardViewModel ViewModel { get; }

    public ChildQuestBoardPage()
    {
        ViewModel = App.GetService<ChildQuestBoardViewModel>();

        this.InitializeComponent();
        this.DataContext = ViewModel;

        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Turn-in overlay completes through this page.
        ViewModel.TurnInLanded += OnTurnInLanded;

        App.MainWindow.VisibilityChanged += OnWindowVisibilityChanged;
        // VisibilityChanged only reports later changes, so the current state is pushed once here.
        ViewModel.SetWindowVisible(App.MainWindow.Visible);
        // Hold only once the first load is actually in flight — a section
        // returning toggles this OnLoaded pair, and a single-shot arm is
        // already spent.
        QuestListTransitions.ArmAfter(Resources, ViewModel.LoadTask, this);
    }

    /// Unload disarms the hold so the next OnLoaded starts fresh.
    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        QuestListTransitions.Disarm(Resources);
        // Handlers are detached on unload because a returning section raises OnLoaded again;
        // without this each return would add another subscription.
        ViewModel.TurnInLanded -= OnTurnInLanded;
        App.MainWindow.VisibilityChanged -= OnWindowVisibilityChanged;
    }

    private void OnWindowVisibilityChanged(object sender, WindowVisibilityChangedEventArgs args)
    {
        ViewModel.SetWindowVisible(args.Visible);
    }

    private void OnTurnInLanded(object? sender, ChildQuestRow quest)
    {
        // The match is by Id, not by instance. A missing quest gives null, and IndexOf(null) gives
        // -1, which the guard below skips.
        int index = ViewModel.WaitingQuests.IndexOf(
            ViewModel.WaitingQuests.FirstOrDefault(q => q.Id == quest.Id));
        // TryGetElement yields nothing for an item the repeater hasn't realized. The seal is then
        // skipped and the overlay still lands.
        if (index >= 0 && WaitingRepeater.TryGetElement(index)
                is FrameworkElement element)
        {
            // The card eases out while the overlay takes over.
            QuestMotion.Seal(element, 320);
        }
    }

    private void OnInfoClosed(InfoBar sender, InfoBarClosedEventArgs args)
    {
        // Clearing the message keeps the view model in step with the closed bar.
        ViewModel.InfoMessage = null;
    }
}
