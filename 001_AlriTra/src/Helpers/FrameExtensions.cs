using Microsoft.UI.Xaml.Controls;

namespace AlriTra.Helpers;

public static class FrameExtensions
{
    /// <summary>
    /// The view model of the page the frame shows: every page exposes it as its public
    /// <c>ViewModel</c> property. Null when the frame is empty or the page has none.
    /// </summary>
    public static object? GetPageViewModel(this Frame frame)
        => frame?.Content?.GetType().GetProperty("ViewModel")?.GetValue(frame.Content, null);
}
