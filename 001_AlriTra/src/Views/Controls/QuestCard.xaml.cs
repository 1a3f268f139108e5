/*
 * Defines a quest card control whose title, reward, turn-in command, preview flag and three meta
 * texts are all dependency properties, so markup can bind them. Three change callbacks push values
 * onto named elements: the title becomes the turn-in button's accessible name, preview mode stops
 * the button taking pointer and keyboard input, and the meta texts decide whether the repeat row
 * and the whole meta row show. The callbacks run only when a value changes, so the elements keep
 * their initial state until a property is first set.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using System.Windows.Input;
using Windows.Foundation;

namespace AlriTra.Views.Controls;

/// <summary>
/// A compact quest card: title + a reward chip that is the turn-in button itself.
/// <para><see cref="IsPreview"/> renders it a non-interactive preview;
/// <see cref="TierLabel"/>/<see cref="XpText"/> and <see cref="RepeatText"/> fill the
/// card's meta row, which is hidden while all three are empty.</para>
/// </summary>
public sealed partial class QuestCard : UserControl
{
    public QuestCard()
    {
        // The callbacks use TurnInButton, RepeatRow and MetaRow, so the named elements must exist
        // before any property change reaches them.
        this.InitializeComponent();
    }

    public string Title
    {
        get => (string)GetValue(TitleProperty);
        set => SetValue(TitleProperty, value);
    }

    public string RewardText
    {
        get => (string)GetValue(RewardTextProperty);
        set => SetValue(RewardTextProperty, value);
    }

    public string RewardGlyph
    {
        get => (string)GetValue(RewardGlyphProperty);
        set => SetValue(RewardGlyphProperty, value);
    }

    public ICommand? TurnInCommand
    {
        get => (ICommand?)GetValue(TurnInCommandProperty);
        set => SetValue(TurnInCommandProperty, value);
    }

    public object? CommandParameter
    {
        get => GetValue(CommandParameterProperty);
        set => SetValue(CommandParameterProperty, value);
    }

    public bool IsPreview
    {
        get => (bool)GetValue(IsPreviewProperty);
        set => SetValue(IsPreviewProperty, value);
    }

    public string TierLabel
    {
        get => (string)GetValue(TierLabelProperty);
        set => SetValue(TierLabelProperty, value);
    }

    public string XpText
    {
        get => (string)GetValue(XpTextProperty);
        set => SetValue(XpTextProperty, value);
    }

    public string RepeatText
    {
        get => (string)GetValue(RepeatTextProperty);
        set => SetValue(RepeatTextProperty, value);
    }

    /// <summary>
    /// The callback does not run for the empty default, so the button gets no accessible name until
    /// Title is first set.
    /// </summary>
    public static readonly DependencyProperty TitleProperty =
        DependencyProperty.Register(nameof(Title), typeof(string), typeof(QuestCard),
            new PropertyMetadata(string.Empty, OnTitleChanged));

    public static readonly DependencyProperty RewardTextProperty =
        DependencyProperty.Register(nameof(RewardText), typeof(string), typeof(QuestCard),
            new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty RewardGlyphProperty =
        DependencyProperty.Register(nameof(RewardGlyph), typeof(string), typeof(QuestCard),
            new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty TurnInCommandProperty =
        DependencyProperty.Register(nameof(TurnInCommand), typeof(ICommand), typeof(QuestCard),
            new PropertyMetadata(null));

    public static readonly DependencyProperty CommandParameterProperty =
        DependencyProperty.Register(nameof(CommandParameter), typeof(object), typeof(QuestCard),
            new PropertyMetadata(null));

    /// <summary>
    /// Changing this back to false restores input to the button through the same callback.
    /// </summary>
    public static readonly DependencyProperty IsPreviewProperty =
        DependencyProperty.Register(nameof(IsPreview), typeof(bool), typeof(QuestCard),
            new PropertyMetadata(false, OnIsPreviewChanged));

    /// <summary>
    /// All three meta properties share one callback, which recomputes both rows from the current
    /// values rather than from the single changed one.
    /// </summary>
    public static readonly DependencyProperty TierLabelProperty =
        DependencyProperty.Register(nameof(TierLabel), typeof(string), typeof(QuestCard),
            new PropertyMetadata(string.Empty, OnMetaChanged));

    public static readonly DependencyProperty XpTextProperty =
        DependencyProperty.Register(nameof(XpText), typeof(string), typeof(QuestCard),
            new PropertyMetadata(string.Empty, OnMetaChanged));

    public static readonly DependencyProperty RepeatTextProperty =
        DependencyProperty.Register(nameof(RepeatText), typeof(string), typeof(QuestCard),
            new PropertyMetadata(string.Empty, OnMetaChanged));

    private static void OnTitleChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var card = (QuestCard)d;
        // A title of "Dragon Hunt" yields the name "Turn in Dragon Hunt"; a null title yields
        // "Turn in ".
        AutomationProperties.SetName(card.TurnInButton, $"Turn in {e.NewValue}");
    }

    private static void OnMetaChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var card = (QuestCard)d;
        // IsNullOrEmpty treats null like an empty string, so clearing a text by either means
        // collapses its row.
        card.RepeatRow.Visibility = string.IsNullOrEmpty(card.RepeatText) ? Visibility.Collapsed : Visibility.Visible;
        // The meta row shows if any one text is non-empty: TierLabel "Gold" with the other two
        // empty shows the meta row but collapses the repeat row.
        card.MetaRow.Visibility = string.IsNullOrEmpty(card.TierLabel)
            && string.IsNullOrEmpty(card.XpText)
            && string.IsNullOrEmpty(card.RepeatText)
            ? Visibility.Collapsed : Visibility.Visible;
    }

    private static void OnIsPreviewChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
        var card = (QuestCard)d;
        // Only hit testing and tab focus are turned off; the button stays visible and keeps its
        // command.
        card.TurnInButton.IsHitTestVisible = !(bool)e.NewValue;
        card.TurnInButton.IsTabStop = !(bool)e.NewValue;
    }
}
