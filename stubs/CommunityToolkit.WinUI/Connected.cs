// Stand-in for Connected from CommunityToolkit.WinUI.Animations (not served here), with only the
// call 001_AlriTra makes.
using Microsoft.UI.Xaml.Controls;

namespace CommunityToolkit.WinUI.Animations;

public static class Connected
{
    /// <summary>
    /// In the package this names the list item that the next page's connected animation starts
    /// from. No page of the app declares a connected animation, so there is nothing to hand the
    /// item to and navigation goes on without it.
    /// </summary>
    public static void SetListDataItemForNextConnectedAnimation(Frame frame, object item)
    {
    }
}
