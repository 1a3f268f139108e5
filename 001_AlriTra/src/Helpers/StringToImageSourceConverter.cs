using Microsoft.UI.Xaml.Data;
using Microsoft.UI.Xaml.Media.Imaging;

namespace AlriTra.Helpers;

/// <summary>
/// Turns an image address (a picture or icon URL) into an image source for Image.Source or
/// ImageBrush.ImageSource.
/// </summary>
public class StringToImageSourceConverter : IValueConverter
{
    public object Convert(object value, Type targetType, object parameter, string language)
    {
        // Blank text or an address that is not absolute gives no image, so nothing is drawn.
        if (value is string address
            && !string.IsNullOrWhiteSpace(address)
            && Uri.TryCreate(address.Trim(), UriKind.Absolute, out var uri))
        {
            return new BitmapImage(uri);
        }

        return null;
    }

    public object ConvertBack(object value, Type targetType, object parameter, string language)
        => throw new NotImplementedException();
}
