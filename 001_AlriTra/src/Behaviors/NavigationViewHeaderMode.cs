/*
 * Enum of three header display modes for a navigation view.
 */
using Microsoft.UI.Xaml.Media.Animation;

namespace AlriTra.Behaviors;

public enum NavigationViewHeaderMode
{
    Always,
    Never,
    Minimal,
}
