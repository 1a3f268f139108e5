using CommunityToolkit.WinUI;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using System.ComponentModel;
using AlriTra.ViewModels;
using AlriTra.Views.Controls;

namespace AlriTra.Views;

/// <summary>A child's quest-progress page. Back to quests returns to the list.</summary>
public sealed partial class ChildQuestProgressPage : Page
{
    public ChildQuestProgressViewModel ViewModel
    {
        get;
    }

    // How many submissions the pending pill has already acknowledged — popping it again for
    // a count it has already shown would double-animate on a later reload.
    private int _shownPendingCount;

    public ChildQuestProgressPage()
    {
        ViewModel = App.GetService<ChildQuestProgressViewModel>();
        InitializeComponent();

        DataContext = ViewModel;

        Loaded += OnLoaded;
        Unloaded += OnUnloaded;
    }

    private void OnLoaded(object sender, RoutedEventArgs e)
    {
        // Seeds with the current count so loading the page does not itself pop the pill.
        _shownPendingCount = ViewModel.PendingCount;
        ViewModel.PropertyChanged += OnViewModelPropertyChanged;

        // Arm once the data has settled.
        QuestListTransitions.ArmAfter(Resources, ViewModel.LoadTask, this);
    }

    private void OnUnloaded(object sender, RoutedEventArgs e)
    {
        // Detaches from the view model, which the page does not own, so an unloaded page stops
        // reacting to it.
        ViewModel.PropertyChanged -= OnViewModelPropertyChanged;
        QuestListTransitions.Disarm(Resources);
    }

    private void OnViewModelPropertyChanged(object? sender, PropertyChangedEventArgs e)
    {
        // Only a change in PendingCount that differs from what the pill last showed counts; other
        // property changes and repeats of the same count are ignored.
        if (e.PropertyName != nameof(ChildQuestProgressViewModel.PendingCount) ||
            ViewModel.PendingCount == _shownPendingCount)
        {
            return;
        }

        // Updated before the armed check, so a change that arrives before arming is taken as seen
        // and never pops later.
        _shownPendingCount = ViewModel.PendingCount;

        // The pending pill pops when the count changes, once the transitions are armed.
        if (Resources.TryGetValue("ApprovalTransitions", out var t) &&
            t is QuestListTransitions { Armed: true })
        {
            QuestMotion.Pop(PendingPill);
        }
    }
}
