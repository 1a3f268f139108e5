using System.Collections;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace AlriTra.Helpers;

/// <summary>
/// Shows an empty-state element while the bound collection has no items; a null value counts as
/// empty. The binding is re-evaluated only when the collection property itself changes.
/// </summary>
public class EmptyCollectionToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        var isEmpty = value is not IEnumerable items || !items.GetEnumerator().MoveNext();
        return isEmpty ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
        => throw new NotImplementedException();
}
