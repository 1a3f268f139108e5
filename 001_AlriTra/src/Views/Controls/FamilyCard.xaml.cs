/*
 * A card control for one family: it holds display values as dependency properties and exposes
 * public helper methods that turn those values into visibility, opacity, text and brushes. The
 * brush helpers share one lookup that takes a named brush from the application's resources, or
 * builds a solid brush from a fixed fallback colour when that key is missing or holds something
 * other than a brush. Active state takes priority over pending state when the border brush is
 * chosen, and hides the action content.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Media;
using AlriTra.Core.Models.Family;

namespace AlriTra.Views.Controls;

public sealed partial class FamilyCard : UserControl
{
    /// <summary>
    /// The string properties all default to string.Empty rather than null, so the text helpers
    /// below see an empty value until one is set.
    /// </summary>
    public static readonly DependencyProperty FamilyNameProperty =
        DependencyProperty.Register(nameof(FamilyName), typeof(string), typeof(FamilyCard), new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty HomeLabelProperty =
        DependencyProperty.Register(nameof(HomeLabel), typeof(string), typeof(FamilyCard), new PropertyMetadata(string.Empty));

    public static readonly DependencyProperty ParentMembersProperty =
        DependencyProperty.Register(nameof(ParentMembers), typeof(string), typeof(FamilyCard), new PropertyMetadata(string.Empty));

    /// <summary>
    /// Defaults to null; the rule text helpers turn a null summary into a dash instead of failing.
    /// </summary>
    public static readonly DependencyProperty RulesProperty =
        DependencyProperty.Register(nameof(Rules), typeof(RuleSummary), typeof(FamilyCard), new PropertyMetadata(null));

    /// <summary>
    /// The three flags all start false, so a new card draws as inactive, not pending and at full
    /// opacity.
    /// </summary>
    public static readonly DependencyProperty IsActiveProperty =
        DependencyProperty.Register(nameof(IsActive), typeof(bool), typeof(FamilyCard), new PropertyMetadata(false));

    public static readonly DependencyProperty IsPendingTargetProperty =
        DependencyProperty.Register(nameof(IsPendingTarget), typeof(bool), typeof(FamilyCard), new PropertyMetadata(false));

    public static readonly DependencyProperty IsDimmedProperty =
        DependencyProperty.Register(nameof(IsDimmed), typeof(bool), typeof(FamilyCard), new PropertyMetadata(false));

    /// <summary>
    /// Null by default, which keeps the action area collapsed through ActionContentVisibility.
    /// </summary>
    public static readonly DependencyProperty ActionContentProperty =
        DependencyProperty.Register(nameof(ActionContent), typeof(object), typeof(FamilyCard), new PropertyMetadata(null));

    /// <summary>Text of the pill shown while this card's family is active.</summary>
    public static readonly DependencyProperty EnforcedOnTextProperty =
        DependencyProperty.Register(nameof(EnforcedOnText), typeof(string), typeof(FamilyCard), new PropertyMetadata(string.Empty));

    /// <summary>Avatar items for the family's parent members.</summary>
    public static readonly DependencyProperty ParentAvatarsProperty =
        DependencyProperty.Register(nameof(ParentAvatars), typeof(object), typeof(FamilyCard), new PropertyMetadata(null));

    /// <summary>Visibility of the parent members text under the family name.</summary>
    public static readonly DependencyProperty ParentPlaceholderVisibilityProperty =
        DependencyProperty.Register(nameof(ParentPlaceholderVisibility), typeof(Visibility), typeof(FamilyCard), new PropertyMetadata(Visibility.Visible));

    /// <summary>Small member count caption. Hidden when empty.</summary>
    public static readonly DependencyProperty MemberCountTextProperty =
        DependencyProperty.Register(nameof(MemberCountText), typeof(string), typeof(FamilyCard), new PropertyMetadata(string.Empty));

    /// <summary>Member summary line. Hidden when empty.</summary>
    public static readonly DependencyProperty MemberLineProperty =
        DependencyProperty.Register(nameof(MemberLine), typeof(string), typeof(FamilyCard), new PropertyMetadata(string.Empty));

    public FamilyCard()
    {
        // Builds the control's XAML tree; named elements are not available before this call.
        InitializeComponent();
    }

    public string FamilyName
    {
        get => (string)GetValue(FamilyNameProperty);
        set => SetValue(FamilyNameProperty, value);
    }

    public string HomeLabel
    {
        get => (string)GetValue(HomeLabelProperty);
        set => SetValue(HomeLabelProperty, value);
    }

    public string ParentMembers
    {
        get => (string)GetValue(ParentMembersProperty);
        set => SetValue(ParentMembersProperty, value);
    }

    public RuleSummary? Rules
    {
        get => (RuleSummary?)GetValue(RulesProperty);
        set => SetValue(RulesProperty, value);
    }

    public bool IsActive
    {
        get => (bool)GetValue(IsActiveProperty);
        set => SetValue(IsActiveProperty, value);
    }

    public bool IsPendingTarget
    {
        get => (bool)GetValue(IsPendingTargetProperty);
        set => SetValue(IsPendingTargetProperty, value);
    }

    public bool IsDimmed
    {
        get => (bool)GetValue(IsDimmedProperty);
        set => SetValue(IsDimmedProperty, value);
    }

    public object? ActionContent
    {
        get => GetValue(ActionContentProperty);
        set => SetValue(ActionContentProperty, value);
    }

    public string EnforcedOnText
    {
        get => (string)GetValue(EnforcedOnTextProperty);
        set => SetValue(EnforcedOnTextProperty, value);
    }

    public object? ParentAvatars
    {
        get => GetValue(ParentAvatarsProperty);
        set => SetValue(ParentAvatarsProperty, value);
    }

    public Visibility ParentPlaceholderVisibility
    {
        get => (Visibility)GetValue(ParentPlaceholderVisibilityProperty);
        set => SetValue(ParentPlaceholderVisibilityProperty, value);
    }

    public string MemberCountText
    {
        get => (string)GetValue(MemberCountTextProperty);
        set => SetValue(MemberCountTextProperty, value);
    }

    public string MemberLine
    {
        get => (string)GetValue(MemberLineProperty);
        set => SetValue(MemberLineProperty, value);
    }

    /// <summary>
    /// Maps true to Visible and false to Collapsed; the Inverse variant below swaps the two
    /// results.
    /// </summary>
    public Visibility BoolToVisibility(bool value)
    {
        return value ? Visibility.Visible : Visibility.Collapsed;
    }

    public Visibility BoolToVisibilityInverse(bool value)
    {
        return value ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>
    /// Whitespace counts as empty, so a value of "   " gives Collapsed just like null or "".
    /// </summary>
    public Visibility StringToVisibility(string? value)
    {
        return string.IsNullOrWhiteSpace(value) ? Visibility.Collapsed : Visibility.Visible;
    }

    public Visibility StringToVisibilityInverse(string? value)
    {
        return string.IsNullOrWhiteSpace(value) ? Visibility.Visible : Visibility.Collapsed;
    }

    /// <summary>
    /// Any non-null value counts as present, including an empty collection or an empty string.
    /// </summary>
    public Visibility ObjectToVisibility(object? value)
    {
        return value is null ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>
    /// A dimmed card draws at half opacity; otherwise it is fully opaque.
    /// </summary>
    public double DimmedOpacity(bool isDimmed) => isDimmed ? 0.5 : 1;

    /// <summary>
    /// A dash is returned both when the summary is null and when that one field is null, so a
    /// partly filled summary shows a dash only for its missing parts.
    /// </summary>
    public string GameTimeText(RuleSummary? rules) => rules?.GameTime ?? "—";
    public string ScreenTimeText(RuleSummary? rules) => rules?.ScreenTime ?? "—";
    public string BreakCadenceText(RuleSummary? rules) => rules?.BreakCadence ?? "—";

    /// <summary>
    /// The null-forgiving operator is sound here because IsNullOrWhiteSpace has already ruled out
    /// null; a whitespace-only value gets the placeholder text.
    /// </summary>
    public string ParentMembersOrPlaceholder(string? parentMembers)
        => string.IsNullOrWhiteSpace(parentMembers) ? "No parents listed" : parentMembers!;

    /// <summary>Pill text; falls back to a default when no text is set.</summary>
    public string EnforcedPillText(string? enforcedOnText)
        => string.IsNullOrWhiteSpace(enforcedOnText) ? "Rules enforced now" : enforcedOnText!;

    /// <summary>
    /// Content is shown only when it exists and the card is not active: null content gives
    /// Collapsed, content with isActive true gives Collapsed, and content with isActive false gives
    /// Visible.
    /// </summary>
    public Visibility ActionContentVisibility(object? actionContent, bool isActive)
    {
        if (actionContent is null)
        {
            return Visibility.Collapsed;
        }

        return isActive ? Visibility.Collapsed : Visibility.Visible;
    }

    /// <summary>
    /// An active card gets a 2-unit border on every side, and any other card gets 1.
    /// </summary>
    public Microsoft.UI.Xaml.Thickness ActiveBorderThickness(bool isActive)
        => isActive ? new Microsoft.UI.Xaml.Thickness(2) : new Microsoft.UI.Xaml.Thickness(1);

    /// <summary>
    /// Both the resource key and its fallback colour follow the active flag, so an active crest
    /// uses the accent brush and an inactive one uses the avatar background brush.
    /// </summary>
    public Microsoft.UI.Xaml.Media.Brush CrestBackground(bool isActive)
        => ThemeBrush(isActive ? "AppAccentPrimaryBrush" : "AppAvatarBackgroundBrush", isActive ? Windows.UI.Color.FromArgb(0xFF, 0x53, 0x09, 0x66) : Windows.UI.Color.FromArgb(0xFF, 0xDF, 0xD9, 0xE2));

    /// <summary>
    /// When active, the foreground is always a new white brush and skips the resource lookup; when
    /// inactive, it uses the accent brush that the active background uses.
    /// </summary>
    public Microsoft.UI.Xaml.Media.Brush CrestForeground(bool isActive)
        => isActive
            ? new Microsoft.UI.Xaml.Media.SolidColorBrush(Microsoft.UI.Colors.White)
            : ThemeBrush("AppAccentPrimaryBrush", Windows.UI.Color.FromArgb(0xFF, 0x53, 0x09, 0x66));

    /// <summary>
    /// Reads Application.Current, so this only works while an application object exists.
    /// </summary>
    private static Microsoft.UI.Xaml.Media.Brush ThemeBrush(string key, Windows.UI.Color fallback)
    {
        // A key that is present but holds a non-brush value falls through to the fallback, the
        // same as a missing key.
        if (Microsoft.UI.Xaml.Application.Current.Resources.TryGetValue(key, out var resource) &&
            resource is Microsoft.UI.Xaml.Media.Brush brush)
        {
            return brush;
        }

        // A new brush is built on each fallback call, so repeated calls return separate instances.
        return new Microsoft.UI.Xaml.Media.SolidColorBrush(fallback);
    }

    /// <summary>
    /// The checks run in priority order: a card that is both active and the pending target gets the
    /// accent border, because the active check returns first.
    /// </summary>
    public Microsoft.UI.Xaml.Media.Brush CardBorderBrush(bool isActive, bool isPendingTarget)
    {
        if (isActive)
        {
            // Active: purple border.
            return ThemeBrush("AppAccentPrimaryBrush", Windows.UI.Color.FromArgb(0xFF, 0x53, 0x09, 0x66));
        }

        if (isPendingTarget)
        {
            // Changing to: amber border.
            return ThemeBrush("AppStatusPendingBrush", Windows.UI.Color.FromArgb(0xFF, 0xF4, 0xAC, 0x45));
        }

        // Other families: neutral grey border.
        return ThemeBrush("AppCardBorderBrush", Windows.UI.Color.FromArgb(0xFF, 0xD4, 0xD4, 0xD4));
    }
}
