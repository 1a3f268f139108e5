/*
 * WinUI user control whose code-behind only loads its XAML markup when the control is constructed.
 */
using System.Diagnostics.CodeAnalysis;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace AlriTra.Views.Controls;

public sealed partial class ChildOverviewSkeleton : UserControl
{
    public ChildOverviewSkeleton()
    {
        InitializeComponent();
    }
}
