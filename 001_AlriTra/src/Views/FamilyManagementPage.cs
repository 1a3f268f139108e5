/*
 * Builds the page's item templates at runtime by parsing XAML strings rather than declaring them
 * in markup. Each Create method passes an element fragment to LoadTemplate, which wraps it in a
 * DataTemplate root and parses it. Buttons and menu items bind their Tag to the whole item, so a
 * handler can tell from the sender which invitation or member was acted on. Most bindings are
 * OneTime, so those values are read once when an item is displayed and do not follow later
 * changes. The member template looks up converters by key with StaticResource, so those keys must
 * be defined where the template can reach them when it is used.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Markup;

namespace AlriTra.Views;

public sealed partial class FamilyManagementPage : Page
{
    /// <summary>
    /// Wraps the fragment in a DataTemplate root that declares the default presentation namespace,
    /// so fragment elements need no prefix; no x: namespace is declared, so fragments cannot use x:
    /// attributes. For example, "&lt;StackPanel/&gt;" becomes "&lt;DataTemplate
    /// xmlns=...&gt;&lt;StackPanel/&gt;&lt;/DataTemplate&gt;". The root is always a DataTemplate,
    /// which the cast relies on, while malformed fragment markup makes XamlReader.Load throw. Each
    /// call parses the string again, so every Create call returns a separate template object.
    /// </summary>
    private static DataTemplate LoadTemplate(string content) =>
        (DataTemplate)XamlReader.Load(
            "<DataTemplate xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\">" +
            content +
            "</DataTemplate>");

    // Role choice: the role's icon glyph and its display name
    private static DataTemplate CreateSelectableRoleTemplate() => LoadTemplate(
        "<StackPanel>" +
            "<FontIcon Glyph=\"{Binding Icon, Mode=OneTime}\"/>" +
            "<TextBlock Text=\"{Binding NormalizedForm, Mode=OneTime}\"/>" +
        "</StackPanel>");

    // Pending invitation: an action button carrying the invitation, its e-mail and the invited role
    private static DataTemplate CreateInvitationTemplate() => LoadTemplate(
        "<Border>" +
            "<StackPanel>" +
                "<Button Tag=\"{Binding Mode=OneTime}\"/>" +
                "<StackPanel>" +
                    "<TextBlock Text=\"{Binding Email, Mode=OneTime}\"/>" +
                    "<TextBlock Text=\"{Binding Role, Mode=OneTime}\"/>" +
                "</StackPanel>" +
            "</StackPanel>" +
        "</Border>");

    // Family member: avatar (picture or initials), name, role, a badge for the current user
    // and a menu of member actions; the admin transfer entry is shown only when allowed
    private static DataTemplate CreateFamilyMemberTemplate() => LoadTemplate(
        "<Border>" +
            "<StackPanel Orientation=\"Horizontal\">" +
                "<Grid>" +
                    "<Border Visibility=\"{Binding ProfilePictureUrl, Converter={StaticResource StringToVisibilityConverter}, ConverterParameter=Invert}\">" +
                        "<TextBlock Text=\"{Binding Initials}\"/>" +
                    "</Border>" +
                    "<Border Visibility=\"{Binding ProfilePictureUrl, Converter={StaticResource StringToVisibilityConverter}}\">" +
                        "<Border.Background>" +
                            "<ImageBrush ImageSource=\"{Binding ProfilePictureUrl, Converter={StaticResource StringToImageSourceConverter}}\"/>" +
                        "</Border.Background>" +
                    "</Border>" +
                "</Grid>" +
                "<StackPanel>" +
                    "<TextBlock Text=\"{Binding Name}\"/>" +
                    "<TextBlock Text=\"{Binding Role}\"/>" +
                "</StackPanel>" +
                "<Border Visibility=\"{Binding IsMe, Converter={StaticResource BooleanToVisibilityConverter}}\"/>" +
                "<Button Tag=\"{Binding Mode=OneTime}\">" +
                    "<Button.Flyout>" +
                        "<MenuFlyout>" +
                            "<MenuFlyoutItem Tag=\"{Binding Mode=OneTime}\"/>" +
                            "<MenuFlyoutItem Tag=\"{Binding Mode=OneTime}\" Visibility=\"{Binding CanReceiveAdminTransfer, Mode=OneTime, Converter={StaticResource BooleanToVisibilityConverter}}\"/>" +
                            "<MenuFlyoutItem Tag=\"{Binding Mode=OneTime}\"/>" +
                        "</MenuFlyout>" +
                    "</Button.Flyout>" +
                "</Button>" +
            "</StackPanel>" +
        "</Border>");
}
