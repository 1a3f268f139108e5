using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media;

namespace AlriTra.Helpers;

/// <summary>
/// Picks one of two brushes from a bool, for example the active and inactive colours of a tab.
/// Each instance in App.xaml sets its own pair; a non-bool value counts as false.
/// </summary>
public class BoolToBrushConverter : IValueConverter
{
    public Brush? TrueBrush { get; set; }

    public Brush? FalseBrush { get; set; }

    public object Convert(object value, Type targetType, object parameter, string language)
        => value is bool b && b ? TrueBrush : FalseBrush;

    public object ConvertBack(object value, Type targetType, object parameter, string language)
        => throw new NotImplementedException();
}
