/*
 * Code-behind that only loads the control's XAML.
 */
using Microsoft.UI.Xaml.Controls;

namespace AlriTra.Views.Controls;

public sealed partial class ParentOverviewSkeleton : UserControl
{
    public ParentOverviewSkeleton()
    {
        this.InitializeComponent();
    }
}
