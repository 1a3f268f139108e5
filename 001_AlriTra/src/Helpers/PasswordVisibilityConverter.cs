using Microsoft.UI.Xaml.Data;

namespace AlriTra.Helpers;

/// <summary>
/// Picks the glyph of the show/hide password button from ShowPassword: while the password is
/// shown the button offers to hide it, otherwise to show it.
/// </summary>
public class PasswordVisibilityConverter : IValueConverter
{
    private const string HideGlyph = "\uED1A";
    private const string ViewGlyph = "\uE890";

    public object Convert(object value, Type targetType, object parameter, string language)
        => value is bool showPassword && showPassword ? HideGlyph : ViewGlyph;

    public object ConvertBack(object value, Type targetType, object parameter, string language)
        => throw new NotImplementedException();
}
