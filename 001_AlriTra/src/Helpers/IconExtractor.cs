using Windows.Graphics.Imaging;
using Windows.Storage;
using Windows.Storage.FileProperties;

namespace AlriTra.Helpers;

/// <summary>
/// Reads the icon Windows shows for a program file, as a bitmap an image control can display.
/// </summary>
public static class IconExtractor
{
    private const uint IconSize = 32;

    /// <summary>
    /// The icon of the file at the path, in the premultiplied BGRA8 format SoftwareBitmapSource
    /// takes; null for a blank path. The caller owns (and disposes) the bitmap.
    /// </summary>
    public static async Task<SoftwareBitmap?> GetSoftwareBitmapIconAsync(string path)
    {
        if (string.IsNullOrWhiteSpace(path))
        {
            return null;
        }

        var file = await StorageFile.GetFileFromPathAsync(path);
        using var thumbnail = await file.GetThumbnailAsync(ThumbnailMode.SingleItem, IconSize);
        var decoder = await BitmapDecoder.CreateAsync(thumbnail);
        return await decoder.GetSoftwareBitmapAsync(BitmapPixelFormat.Bgra8, BitmapAlphaMode.Premultiplied);
    }
}
