using System.Linq;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;

namespace AlriTra.Views.Controls;

/// <summary>
/// A resource that holds value motion (tickers, meters) off while a page loads its first data.
/// QuestListTransitions.ArmAfter arms the gates in a page's resources once that load is done,
/// together with the list transitions.
/// </summary>
public sealed class QuestMotionGate
{
    public bool Armed { get; set; }

    /// <summary>
    /// Whether the nearest gate up the element's tree is armed. An element with no gate above it
    /// is not held back.
    /// </summary>
    public static bool IsArmedAround(DependencyObject element)
    {
        for (var node = element; node is not null; node = VisualTreeHelper.GetParent(node))
        {
            if (node is FrameworkElement { Resources: { } resources }
                && resources.Values.OfType<QuestMotionGate>().FirstOrDefault() is { } gate)
            {
                return gate.Armed;
            }
        }

        return true;
    }
}
