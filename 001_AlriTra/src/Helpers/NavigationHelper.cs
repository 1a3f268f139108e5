/*
 * Declares an attached string property "NavigateTo", default null, that XAML can set on
 * NavigationViewItem elements. The static Get and Set accessors read and write it.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace AlriTra.Helpers;
public class NavigationHelper
{
    public static readonly DependencyProperty NavigateToProperty =
      DependencyProperty.RegisterAttached("NavigateTo",
          typeof(string),
          typeof(NavigationHelper),
          new PropertyMetadata(null));

    public static string GetNavigateTo(NavigationViewItem item) => (string)item.GetValue(NavigateToProperty);
    public static void SetNavigateTo(NavigationViewItem item, string value) => item.SetValue(NavigateToProperty, value);
}
