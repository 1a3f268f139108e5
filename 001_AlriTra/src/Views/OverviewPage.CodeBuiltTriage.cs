/*
 * Builds the parent dashboard's code-behind behavior. The constructor wires title-bar theming, an
 * unload handler and a profile-change handler. Navigation selection swaps the content of
 * contentHost according to the selected item's tag. Two factory methods build triage rows and
 * member avatars in code, binding each element to its model object through a shared binding
 * helper. Avatar converters are looked up in the page's resources first and then in the
 * application's resources. Unloading the page queues a full app exit through the logout view
 * model.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Automation;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Input;
using Microsoft.UI.Xaml.Media;

using System;

using AlriTra.ViewModels;
using AlriTra.Models;

using Windows.UI;
using Windows.UI.ViewManagement;

using CommunityToolkit.Mvvm.DependencyInjection;

namespace AlriTra.Views;

/// <summary>
/// Main dashboard for the manager (parent). Shows the Overview (calendar,
/// triage, live status, recent activity), manages families and members, and
/// hosts Settings. Reached after a parent login; uses the shared logged-in shell.
/// </summary>
public sealed partial class OverviewPage : Page
{
    public OverviewPage()
    {
        this.InitializeComponent();

        // TitleBar colors.
        AppTitleBar.Loaded += (s, e) => UpdateTitleBarColors(AppTitleBar.ActualTheme);
        // Loaded sets the colors for the initial theme, and this handler recolors the title bar
        // whenever the theme changes afterwards.
        AppTitleBar.ActualThemeChanged += (s, e) => UpdateTitleBarColors(AppTitleBar.ActualTheme);

        this.Unloaded += OverviewPage_Unloaded;
        // Whenever the page raises ParentProfileChanged, the profile picture is reloaded.
        this.ParentProfileChanged += Member_ParentProfileChanged;
    }

    private void Member_ParentProfileChanged(object? sender, System.EventArgs e)
    {
        SetupParentProfilePicture();
    }

    private void OverviewPage_Unloaded(object sender, RoutedEventArgs e)
    {
        // If no LogoutViewModel is registered, unloading does nothing. TryEnqueue runs the exit
        // after this handler returns instead of inside it.
        if (Ioc.Default.GetService<LogoutViewModel>() is LogoutViewModel vm)
        {
            // This way, we will exit app completely
            DispatcherQueue.TryEnqueue(() =>
            {
                vm.ExitApp();
            });
        }
    }

    private void ParentNavigationView_SelectionChanged(NavigationView sender, NavigationViewSelectionChangedEventArgs args)
    {
        // Items without a non-blank string tag are ignored. Tags that match no case leave the
        // current content in place.
        if (args.SelectedItem is NavigationViewItem item && item.Tag is string tag && !string.IsNullOrWhiteSpace(tag))
        {
            var contentHost = this.contentHost;

            switch (tag)
            {
                case "overview":
                    // Each selection creates a new control, so content state is not kept when
                    // switching tabs.
                    contentHost.Content = new OverviewContentControl();
                    break;
                case "manage_family":
                    contentHost.Content = new ManageFamilyPage();
                    break;
                case "settings":
                    // The picture is refreshed before the settings tabs are shown.
                    SetupParentProfilePicture();

                    contentHost.Content = new SettingsTabs();
                    break;
            }
        }
    }

    /// <summary>
    /// Row of the triage list: title and detail, plus an approve button for
    /// requests and a review button for quest reviews.
    /// </summary>
    private FrameworkElement CreateTriageItemView(TriageItem item)
    {
        var approveButton = new Button { Content = "Approve" };
        // Tag holds the item's Request object.
        approveButton.SetBinding(FrameworkElement.TagProperty, CreateBinding(item, "Request"));
        // FallbackValue keeps the button disabled when Request is null or the CanApprove path
        // cannot be resolved.
        approveButton.SetBinding(Control.IsEnabledProperty, new Binding
        {
            Source = item,
            Path = new PropertyPath("Request.CanApprove"),
            FallbackValue = false
        });
        approveButton.SetBinding(AutomationProperties.NameProperty, CreateBinding(item, "Title"));
        // The approve button shows only when IsRequest converts to Visible. For example, false
        // collapses it.
        approveButton.SetBinding(UIElement.VisibilityProperty, CreateBinding(item, "IsRequest", new BoolToVisibilityConverter()));

        var reviewButton = new Button { Content = "Review" };
        reviewButton.SetBinding(FrameworkElement.TagProperty, CreateBinding(item, "Member"));
        reviewButton.SetBinding(AutomationProperties.NameProperty, CreateBinding(item, "Title"));
        reviewButton.SetBinding(UIElement.VisibilityProperty, CreateBinding(item, "IsQuestReview", new BoolToVisibilityConverter()));

        var title = new TextBlock();
        title.SetBinding(TextBlock.TextProperty, CreateBinding(item, "Title"));

        var detail = new TextBlock { TextWrapping = TextWrapping.Wrap };
        detail.SetBinding(TextBlock.TextProperty, CreateBinding(item, "Detail"));

        var buttons = new StackPanel { Orientation = Orientation.Horizontal, Spacing = 8 };
        buttons.Children.Add(approveButton);
        buttons.Children.Add(reviewButton);
        // The buttons take the auto-sized second column, and the texts fill the star-sized first
        // column.
        Grid.SetColumn(buttons, 1);

        var texts = new StackPanel();
        texts.Children.Add(title);
        texts.Children.Add(detail);

        var layout = new Grid();
        layout.ColumnDefinitions.Add(new ColumnDefinition { Width = new GridLength(1, GridUnitType.Star) });
        layout.ColumnDefinitions.Add(new ColumnDefinition { Width = GridLength.Auto });
        layout.Children.Add(texts);
        layout.Children.Add(buttons);

        return new Border { Child = layout };
    }

    /// <summary>
    /// Avatar of a family member: profile picture when there is one, initials,
    /// and the member's name as tooltip.
    /// </summary>
    private FrameworkElement CreateMemberAvatarView(FamilyMemberCard member)
    {
        var root = new Grid();
        root.SetBinding(ToolTipService.ToolTipProperty, CreateBinding(member, "Name"));

        var pictureBrush = new ImageBrush();
        // ImageBrush is not a FrameworkElement, so the binding is attached through
        // BindingOperations rather than SetBinding.
        BindingOperations.SetBinding(pictureBrush, ImageBrush.ImageSourceProperty,
            CreateBinding(member, "ProfilePictureUrl", LookupConverter("StringToImageSourceConverter")));

        var picture = new Border { Background = pictureBrush };
        picture.SetBinding(UIElement.VisibilityProperty,
            CreateBinding(member, "ProfilePictureUrl", LookupConverter("StringToVisibilityConverter")));

        var initials = new TextBlock();
        initials.SetBinding(TextBlock.TextProperty, CreateBinding(member, "Initials"));

        root.Children.Add(picture);
        // Initials are added after the picture, so they draw above it in the same grid cell.
        root.Children.Add(initials);
        return root;
    }

    private static Binding CreateBinding(object source, string path, IValueConverter? converter = null)
    {
        return new Binding
        {
            Source = source,
            Path = new PropertyPath(path),
            Converter = converter
        };
    }

    private IValueConverter LookupConverter(string key)
    {
        // Page resources take precedence over application resources. A key found in neither, or a
        // resource that is not an IValueConverter, makes this throw.
        return (IValueConverter)(Resources.ContainsKey(key) ? Resources[key] : Application.Current.Resources[key]);
    }

    private sealed class BoolToVisibilityConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, string language)
        {
            // Only a boxed true gives Visible. False, null or any non-bool value collapses the
            // element.
            return value is true ? Visibility.Visible : Visibility.Collapsed;
        }

        public object ConvertBack(object value, Type targetType, object parameter, string language)
        {
            // Only Visible maps back to true. Collapsed or any other value gives false.
            return value is Visibility visibility && visibility == Visibility.Visible;
        }
    }
}
