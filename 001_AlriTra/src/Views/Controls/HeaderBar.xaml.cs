/*
 * Code-behind for a header control. It loads its XAML and exposes a bindable NotificationsCommand.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;
using Microsoft.UI.Xaml.Input;
using System.Windows.Input;

namespace AlriTra.Views.Controls;

public sealed partial class HeaderBar : UserControl
{
    /// <summary>
    /// Defaults to null when no command is bound.
    /// </summary>
    public static readonly DependencyProperty NotificationsCommandProperty =
        DependencyProperty.Register(nameof(NotificationsCommand), typeof(ICommand), typeof(HeaderBar), new PropertyMetadata(null));

    public ICommand NotificationsCommand
    {
        get => (ICommand)GetValue(NotificationsCommandProperty);
        set => SetValue(NotificationsCommandProperty, value);
    }

    public HeaderBar()
    {
        this.InitializeComponent();
    }
}
