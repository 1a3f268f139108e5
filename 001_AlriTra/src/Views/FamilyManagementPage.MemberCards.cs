/*
 * Builds in code the card that shows one family member and ties every displayed value to a
 * FamilyMemberCard through one-way bindings. FindConverter looks up converters by resource key,
 * and BindTo makes each binding with the card as its source. CreateMemberCard stacks the picture
 * or initials, name, role, the other-family badge, and the game and screen time rows with their
 * bars. It then adds buttons and context menu items that carry the card in their Tag.
 */
using AlriTra.Models;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;

namespace AlriTra.Views
{
    public sealed partial class FamilyManagementPage : Microsoft.UI.Xaml.Controls.Page
    {
        /// <summary>
        /// Finds a converter in the page resources first, then in the application resources.
        /// </summary>
        private IValueConverter FindConverter(string key)
        {
            // The page's own resources take precedence when both dictionaries hold the key. The
            // cast throws InvalidCastException if the found resource is not an IValueConverter.
            return this.Resources.ContainsKey(key)
                ? (IValueConverter)this.Resources[key]
                : (IValueConverter)Application.Current.Resources[key];
        }

        /// <summary>
        /// OneWay means values only flow from the card to the control, never back. With a null
        /// converter the property value reaches the target unchanged.
        /// </summary>
        private static Binding BindTo(FamilyMemberCard card, string path, IValueConverter converter = null, object converterParameter = null)
        {
            return new Binding
            {
                Source = card,
                Path = new PropertyPath(path),
                Mode = BindingMode.OneWay,
                Converter = converter,
                ConverterParameter = converterParameter
            };
        }

        /// <summary>
        /// Builds the card shown for one family member.
        /// </summary>
        private Border CreateMemberCard(FamilyMemberCard card)
        {
            var cardBorder = new Border();
            // The border brush depends only on the IsActiveInOtherFamily flag, as mapped by the
            // looked-up converter.
            cardBorder.SetBinding(Border.BorderBrushProperty,
                BindTo(card, nameof(FamilyMemberCard.IsActiveInOtherFamily), FindConverter("ActiveElsewhereBorderConverter")));

            var content = new StackPanel();

            // Profile picture, or initials when there is no picture
            var initialsBorder = new Border();
            // The initials border and the picture border both bind visibility to ProfilePictureUrl
            // through the same converter. Only the initials pass the "Invert" parameter.
            initialsBorder.SetBinding(UIElement.VisibilityProperty,
                BindTo(card, nameof(FamilyMemberCard.ProfilePictureUrl), FindConverter("StringToVisibilityConverter"), "Invert"));
            var initialsText = new TextBlock();
            initialsText.SetBinding(TextBlock.TextProperty, BindTo(card, nameof(FamilyMemberCard.Initials)));
            initialsBorder.Child = initialsText;
            content.Children.Add(initialsBorder);

            var pictureBorder = new Border();
            pictureBorder.SetBinding(UIElement.VisibilityProperty,
                BindTo(card, nameof(FamilyMemberCard.ProfilePictureUrl), FindConverter("StringToVisibilityConverter")));
            var pictureBrush = new ImageBrush();
            // Brushes have no SetBinding method of their own, so BindingOperations.SetBinding
            // attaches the image source binding to the ImageBrush.
            BindingOperations.SetBinding(pictureBrush, ImageBrush.ImageSourceProperty,
                BindTo(card, nameof(FamilyMemberCard.ProfilePictureUrl), FindConverter("StringToImageSourceConverter")));
            // The picture is shown as the border's background brush, so it paints the border's
            // area rather than being a child element.
            pictureBorder.Background = pictureBrush;
            content.Children.Add(pictureBorder);

            // Name and role
            var nameText = new TextBlock();
            nameText.SetBinding(TextBlock.TextProperty, BindTo(card, nameof(FamilyMemberCard.Name)));
            content.Children.Add(nameText);

            var roleText = new TextBlock();
            roleText.SetBinding(TextBlock.TextProperty, BindTo(card, nameof(FamilyMemberCard.Role)));
            content.Children.Add(roleText);

            // Badge when the member is active in another family
            var activeElsewhereBadge = new Border();
            // The badge's visibility and its tooltip are both bound to the same card, to
            // IsActiveInOtherFamily and ActiveElsewhereTooltip.
            activeElsewhereBadge.SetBinding(UIElement.VisibilityProperty,
                BindTo(card, nameof(FamilyMemberCard.IsActiveInOtherFamily), FindConverter("BooleanToVisibilityConverter")));
            activeElsewhereBadge.SetBinding(ToolTipService.ToolTipProperty,
                BindTo(card, nameof(FamilyMemberCard.ActiveElsewhereTooltip)));
            content.Children.Add(activeElsewhereBadge);

            // This text is a sibling of the badge, not its child, and has no visibility binding.
            // It stays in the layout whatever the badge shows.
            var activeElsewhereText = new TextBlock();
            activeElsewhereText.SetBinding(TextBlock.TextProperty, BindTo(card, nameof(FamilyMemberCard.ActiveElsewhereText)));
            content.Children.Add(activeElsewhereText);

            // Game time
            var gameTimeText = new TextBlock();
            gameTimeText.SetBinding(TextBlock.TextProperty, BindTo(card, nameof(FamilyMemberCard.GameTimeText)));
            content.Children.Add(gameTimeText);

            var gameTimeBar = new ProgressBar();
            // The bar's visibility follows HasGameTimeLimit. Its value comes straight from
            // GameTimeProgress with no converter.
            gameTimeBar.SetBinding(UIElement.VisibilityProperty,
                BindTo(card, nameof(FamilyMemberCard.HasGameTimeLimit), FindConverter("BooleanToVisibilityConverter")));
            gameTimeBar.SetBinding(Microsoft.UI.Xaml.Controls.Primitives.RangeBase.ValueProperty,
                BindTo(card, nameof(FamilyMemberCard.GameTimeProgress)));
            content.Children.Add(gameTimeBar);

            // Screen time
            var screenTimeText = new TextBlock();
            screenTimeText.SetBinding(TextBlock.TextProperty, BindTo(card, nameof(FamilyMemberCard.ScreenTimeText)));
            content.Children.Add(screenTimeText);

            var screenTimeBar = new ProgressBar();
            // Same pattern as game time: HasScreenTimeLimit drives visibility and
            // ScreenTimeProgress supplies the bar value.
            screenTimeBar.SetBinding(UIElement.VisibilityProperty,
                BindTo(card, nameof(FamilyMemberCard.HasScreenTimeLimit), FindConverter("BooleanToVisibilityConverter")));
            screenTimeBar.SetBinding(Microsoft.UI.Xaml.Controls.Primitives.RangeBase.ValueProperty,
                BindTo(card, nameof(FamilyMemberCard.ScreenTimeProgress)));
            content.Children.Add(screenTimeBar);

            // Member actions carry the card in their Tag
            var actions = new StackPanel { Orientation = Orientation.Horizontal };
            // Both buttons store the same card in Tag, so code handling them can recover which
            // member was acted on from the sender.
            actions.Children.Add(new Button { Tag = card });
            actions.Children.Add(new Button { Tag = card });
            content.Children.Add(actions);

            // The menu items also carry the card. Assigning the flyout to ContextFlyout opens it
            // from the card border itself.
            var menu = new MenuFlyout();
            menu.Items.Add(new MenuFlyoutItem { Tag = card });
            menu.Items.Add(new MenuFlyoutItem { Tag = card });
            cardBorder.ContextFlyout = menu;

            // The stacked content becomes the single child of the outer border, which is what the
            // caller receives.
            cardBorder.Child = content;
            return cardBorder;
        }
    }
}
