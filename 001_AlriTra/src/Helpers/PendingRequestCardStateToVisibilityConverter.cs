using AlriTra.Models;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Data;

namespace AlriTra.Helpers;

/// <summary>
/// Shows an element when the bound <see cref="PendingRequestCardState"/> equals the state named in the
/// ConverterParameter (matched case-insensitively); otherwise, or when the parameter is missing or unknown,
/// the element is collapsed.
/// </summary>
public class PendingRequestCardStateToVisibilityConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        // A value of any other type or a missing parameter collapses the element, so it does not
        // throw in the view.
        if (value is not PendingRequestCardState state || parameter is null)
        {
            return Visibility.Collapsed;
        }

        if (!Enum.TryParse<PendingRequestCardState>(parameter.ToString(), ignoreCase: true, out var target))
        {
            return Visibility.Collapsed;
        }

        return state == target ? Visibility.Visible : Visibility.Collapsed;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
    {
        throw new NotImplementedException();
    }
}
