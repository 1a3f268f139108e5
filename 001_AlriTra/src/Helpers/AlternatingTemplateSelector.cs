/*
 * Alternates between two item templates by the parity of an integer read from the container's
 * DataContext.
 */
namespace AlriTra.Helpers;

using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;


public class AlternatingTemplateSelector : DataTemplateSelector
{
    public DataTemplate TemplateEven { get; set; }
    public DataTemplate TemplateOdd { get; set; }

    protected override DataTemplate SelectTemplateCore(object item, DependencyObject container)
    {
        var listView = container as FrameworkElement;
        // A DataContext that is not a boxed int, or a null container, counts as index 0 and gets
        // TemplateEven.
        var index = (listView?.DataContext as int?) ?? 0;
        return index % 2 == 0 ? TemplateEven : TemplateOdd;
    }
}
