using System.Collections.ObjectModel;
using System.ComponentModel;
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AlriTra.Contracts.Services;
using AlriTra.Contracts.ViewModels;
using AlriTra.Core.Contracts.Services;
using AlriTra.Core.Exceptions;
using AlriTra.Core.Services.DTO.V2.ChoreRewards;
using AlriTra.Helpers;
using AlriTra.Models;

namespace AlriTra.ViewModels;

/// <summary>
/// The parent's quest composer: a title (or a template), an effort tier, a reward, how often it
/// repeats and the children it is for. Submitting creates one chore per chosen child.
/// </summary>
/// <remarks>
/// Opened fresh (no parameter), for one child (a <see cref="FamilyMemberCard"/>, preselected), or
/// on an active quest (a <see cref="QuestEditRequest"/>): its chores are re-filled and saved back,
/// newly chosen children get a new chore and unchosen ones lose theirs. A child whose chore is no
/// longer available (already turned in) is locked.
/// </remarks>
public partial class QuestComposerViewModel : ObservableObject, INavigationAware
{
    private readonly IQuestDataLoader _loader;
    private readonly IChoreRewardsService _choreRewardsService;
    private readonly INavigationService _navigationService;

    private string? _familyId;
    private QuestEditRequest? _editRequest;

    public QuestComposerViewModel(
        IQuestDataLoader loader,
        IChoreRewardsService choreRewardsService,
        INavigationService navigationService)
    {
        _loader = loader;
        _choreRewardsService = choreRewardsService;
        _navigationService = navigationService;

        // Templates carry no Value. A picked template copies its label into Title, and passing
        // null to Select clears the whole group.
        Templates =
        [
            new QuestChoice("Make your bed"),
            new QuestChoice("Tidy your room"),
            new QuestChoice("Finish your homework"),
            new QuestChoice("Read for 20 minutes"),
            new QuestChoice("Help with the dishes"),
        ];
        // The tier values are the strings sent as EffortTier. "Medium" is the default in
        // OnNavigatedTo and is also EffortTiers[1], the fallback in SelectedTier.
        EffortTiers =
        [
            new QuestEffortChoice("Easy", "Easy", "A few minutes, no help needed."),
            new QuestEffortChoice("Medium", "Medium", "Takes some effort to finish."),
            new QuestEffortChoice("Hard", "Hard", "A big job that takes a while."),
        ];
        RewardTypes =
        [
            new QuestChoice("Screen time", QuestFormat.RewardGlyph(TimeBankTools.ScreenTime)) { Value = TimeBankTools.ScreenTime },
            new QuestChoice("Gaming time", QuestFormat.RewardGlyph(TimeBankTools.GameTime)) { Value = TimeBankTools.GameTime },
        ];
        // These choices have no Value, so Select matches them on the minutes text. A saved
        // RewardMinutes of 45 selects the 45 choice. A value outside 15/30/45/60, such as 20,
        // selects nothing, and SelectedMinutes then falls back to 30.
        MinuteChoices = new[] { 15, 30, 45, 60 }
            .Select(m => new QuestChoice(QuestFormat.Duration(m)) { Minutes = m })
            .ToList();
        // The Value is what is sent as Repeat. PreviewRepeatText hides the text only for "Once".
        Repeats =
        [
            new QuestChoice("Once") { Value = "Once" },
            new QuestChoice("Every day") { Value = "Daily" },
            new QuestChoice("Every week") { Value = "Weekly" },
        ];

        // Every group shares one handler. It keeps one pick per group and refreshes the preview
        // texts.
        foreach (var choice in Templates.Concat(RewardTypes).Concat(MinuteChoices).Concat(Repeats))
        {
            choice.PropertyChanged += OnChoiceChanged;
        }
        foreach (var tier in EffortTiers)
        {
            tier.PropertyChanged += OnChoiceChanged;
        }
    }

    public IReadOnlyList<QuestChoice> Templates { get; }
    public IReadOnlyList<QuestEffortChoice> EffortTiers { get; }
    public IReadOnlyList<QuestChoice> RewardTypes { get; }
    public IReadOnlyList<QuestChoice> MinuteChoices { get; }
    public IReadOnlyList<QuestChoice> Repeats { get; }
    public ObservableCollection<AssignChip> Children { get; } = [];

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(PreviewTitle))]
    private string _title = string.Empty;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(PageTitle), nameof(Subtitle), nameof(ShowTemplates), nameof(SubmitText), nameof(SubmitGlyph))]
    private bool _isEditing;

    [ObservableProperty]
    private bool _isLoading;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasError))]
    private string? _errorMessage;

    public bool HasError => !string.IsNullOrEmpty(ErrorMessage);

    public string PageTitle => IsEditing ? "Edit quest" : "New quest";
    public string Subtitle => IsEditing
        ? "Change the quest for everyone it is assigned to."
        : "Pick a quest, its reward and who it is for.";

    /// <summary>Templates only help while starting a new quest.</summary>
    public bool ShowTemplates => !IsEditing;

    public string SubmitText => IsEditing ? "Save changes" : "Create quest";
    public string SubmitGlyph => IsEditing ? "\uE74E" : "\uE710";

    /// <summary>
    /// These fallbacks rely on the list order above. With nothing picked they give Medium, Screen
    /// time, 30 minutes and Once.
    /// </summary>
    public QuestEffortChoice SelectedTier => EffortTiers.FirstOrDefault(t => t.IsSelected) ?? EffortTiers[1];
    public QuestChoice SelectedRewardType => RewardTypes.FirstOrDefault(c => c.IsSelected) ?? RewardTypes[0];
    public QuestChoice SelectedMinutes => MinuteChoices.FirstOrDefault(c => c.IsSelected) ?? MinuteChoices[1];
    public QuestChoice SelectedRepeat => Repeats.FirstOrDefault(c => c.IsSelected) ?? Repeats[0];

    public string PreviewTitle => string.IsNullOrWhiteSpace(Title) ? "New quest" : Title.Trim();
    /// <summary>
    /// Every reward type is built with a Value, so the null-forgiving operator holds here.
    /// </summary>
    public string PreviewRewardText => QuestFormat.Reward(SelectedRewardType.Value!, SelectedMinutes.Minutes);
    public string PreviewRewardGlyph => QuestFormat.RewardGlyph(SelectedRewardType.Value!);
    public string PreviewTierLabel => SelectedTier.Label.ToUpperInvariant();
    public string PreviewXpText => SelectedTier.XpText;
    public string PreviewRepeatText => SelectedRepeat.Value == "Once" ? string.Empty : SelectedRepeat.Label;

    public bool HasLockedChildren => Children.Any(c => c.IsLocked);

    public string LockedText =>
        QuestFormat.JoinNames(Children.Where(c => c.IsLocked).Select(c => c.Name).ToList())
        + " already turned this quest in, so it can't be changed for them.";

    public string AssignText
    {
        get
        {
            var names = Children.Where(c => c.IsSelected).Select(c => c.Name).ToList();
            return names.Count == 0 ? "Pick at least one child." : "For " + QuestFormat.JoinNames(names);
        }
    }

    public void OnNavigatedTo(object parameter)
    {
        // The parameter can be an edit request, a child card or nothing. Only an edit request
        // turns on editing.
        _editRequest = parameter as QuestEditRequest;
        IsEditing = _editRequest is not null;
        ErrorMessage = null;

        // The form is filled from the first chore only. With no edit request, every field takes
        // its default.
        var first = _editRequest?.Chores.FirstOrDefault();
        Title = first?.Title ?? string.Empty;
        Select(Templates, null);
        Select(EffortTiers, first?.EffortTier ?? "Medium");
        // Any limit type that is not gaming time maps to screen time.
        Select(RewardTypes, first is not null && QuestFormat.IsGamingTime(first.RewardLimitType) ? TimeBankTools.GameTime : TimeBankTools.ScreenTime);
        Select(MinuteChoices, (first?.RewardMinutes ?? 30).ToString());
        Select(Repeats, first?.Repeat ?? "Once");

        // This call is not awaited. The loader sets IsLoading itself and shows load failures
        // through ErrorMessage.
        _ = LoadChildrenAsync(parameter as FamilyMemberCard);
    }

    public void OnNavigatedFrom()
    {
    }

    private async Task LoadChildrenAsync(FamilyMemberCard? preselected)
    {
        IsLoading = true;
        // Handlers are detached before clearing, so chips from an earlier visit stop raising
        // AssignText.
        foreach (var chip in Children)
        {
            chip.PropertyChanged -= OnChipChanged;
        }
        Children.Clear();
        try
        {
            QuestFamilySnapshot? snapshot = await _loader.LoadAsync();
            _familyId = snapshot?.FamilyId;
            foreach (var card in snapshot?.ChildCards ?? [])
            {
                // A child who already has a chore in this quest starts selected. If that chore can
                // no longer be edited, the child is also locked, so a locked chip stays selected.
                var chore = _editRequest?.Chores.FirstOrDefault(c => c.ChildUserId == card.UserId);
                var chip = new AssignChip(card)
                {
                    ChoreId = chore?.Id,
                    IsLocked = chore is not null && !chore.CanEdit,
                    IsSelected = chore is not null || card.UserId == preselected?.UserId,
                };
                chip.PropertyChanged += OnChipChanged;
                Children.Add(chip);
            }
        }
        catch (Exception ex) when (ex is not OfflineRequestQueuedException)
        {
            ErrorMessage = "Could not load your family. Check your connection and try again.";
        }
        finally
        {
            // These texts read Children, which changes without raising them. They are refreshed
            // here, after a failed load as well.
            IsLoading = false;
            OnPropertyChanged(nameof(HasLockedChildren));
            OnPropertyChanged(nameof(LockedText));
            OnPropertyChanged(nameof(AssignText));
        }
    }

    [RelayCommand]
    private async Task SubmitAsync()
    {
        if (string.IsNullOrWhiteSpace(Title))
        {
            ErrorMessage = "Give the quest a name.";
            return;
        }
        // _familyId stays empty when the load failed or returned no snapshot, so submitting is
        // blocked until a load succeeds.
        if (string.IsNullOrEmpty(_familyId) || !Children.Any(c => c.IsSelected))
        {
            ErrorMessage = "Pick at least one child.";
            return;
        }

        IsLoading = true;
        ErrorMessage = null;
        try
        {
            // Locked children are skipped entirely, so their chores are neither updated nor
            // deleted. For the rest: selected without a chore creates one, selected with a chore
            // updates it, and unselected with a chore deletes it. The calls run one at a time. If
            // one fails, the earlier ones stay applied and the page stays open showing the error.
            foreach (var chip in Children.Where(c => !c.IsLocked))
            {
                if (chip.IsSelected && chip.ChoreId is null)
                {
                    await _choreRewardsService.CreateChoreAsync(chip.UserId, new CreateChoreRewardRequestDTO
                    {
                        FamilyId = _familyId,
                        Title = Title.Trim(),
                        RewardMinutes = SelectedMinutes.Minutes,
                        LimitType = SelectedRewardType.Value!,
                        EffortTier = SelectedTier.Value,
                        Repeat = SelectedRepeat.Value,
                    });
                }
                else if (chip.IsSelected)
                {
                    await _choreRewardsService.UpdateChoreAsync(chip.UserId, chip.ChoreId!, new UpdateChoreRewardRequestDTO
                    {
                        FamilyId = _familyId,
                        Title = Title.Trim(),
                        RewardMinutes = SelectedMinutes.Minutes,
                        LimitType = SelectedRewardType.Value!,
                        EffortTier = SelectedTier.Value,
                        Repeat = SelectedRepeat.Value,
                    });
                }
                else if (chip.ChoreId is not null)
                {
                    await _choreRewardsService.DeleteChoreAsync(chip.UserId, chip.ChoreId, _familyId);
                }
            }
            // This is reached only after every call has succeeded.
            GoBack();
        }
        catch (Exception ex) when (ex is not OfflineRequestQueuedException)
        {
            ErrorMessage = "Could not save the quest. Check your connection and try again.";
        }
        finally
        {
            IsLoading = false;
        }
    }

    [RelayCommand]
    private void Cancel() => GoBack();

    private void GoBack()
    {
        // With no back stack, or when going back fails, the page falls through to the quests list.
        if (!_navigationService.CanGoBack || !_navigationService.GoBack())
        {
            _navigationService.NavigateTo(typeof(ParentQuestsViewModel).FullName!);
        }
    }

    /// <summary>Selects the choice whose value (or minutes) matches; null clears the group.</summary>
    private static void Select(IEnumerable<QuestChoice> choices, string? value)
    {
        foreach (var choice in choices)
        {
            // For example, the value "30" matches the choice whose Minutes is 30, because its
            // Value is null.
            choice.IsSelected = value is not null && (choice.Value ?? choice.Minutes.ToString()) == value;
        }
    }

    private static void Select(IEnumerable<QuestEffortChoice> tiers, string value)
    {
        foreach (var tier in tiers)
        {
            tier.IsSelected = tier.Value == value;
        }
    }

    /// <summary>
    /// Each group picks one: checking a choice unchecks the rest of its group. A template fills
    /// the title.
    /// </summary>
    private void OnChoiceChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName != nameof(QuestChoice.IsSelected))
        {
            return;
        }

        // Only a newly checked choice clears the others. Clearing them re-enters this handler with
        // IsSelected false, which changes nothing further, so there is no loop.
        if (sender is QuestEffortChoice { IsSelected: true } tier)
        {
            foreach (var other in EffortTiers.Where(t => t != tier))
            {
                other.IsSelected = false;
            }
        }
        else if (sender is QuestChoice { IsSelected: true } choice)
        {
            // The group is found by membership, so each choice object must belong to exactly one
            // list.
            var group = new[] { Templates, RewardTypes, MinuteChoices, Repeats }.First(g => g.Contains(choice));
            foreach (var other in group.Where(c => c != choice))
            {
                other.IsSelected = false;
            }
            // Picking a template overwrites whatever title was typed.
            if (group == Templates)
            {
                Title = choice.Label;
            }
        }

        OnPropertyChanged(nameof(PreviewRewardText));
        OnPropertyChanged(nameof(PreviewRewardGlyph));
        OnPropertyChanged(nameof(PreviewTierLabel));
        OnPropertyChanged(nameof(PreviewXpText));
        OnPropertyChanged(nameof(PreviewRepeatText));
    }

    private void OnChipChanged(object? sender, PropertyChangedEventArgs e)
    {
        if (e.PropertyName == nameof(AssignChip.IsSelected))
        {
            OnPropertyChanged(nameof(AssignText));
        }
    }
}
