/*
 * Holds one selectable theme entry for binding: a title, image path, target ElementTheme and
 * command, with only the border brush raising change notifications.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using Windows.UI.Popups;

namespace AlriTra.ViewModels;

public partial class ThemeItem : ObservableObject
{
    public string Title { get; set; }
    public string ImageSource { get; set; }
    public ElementTheme Theme { get; set; }
    public System.Windows.Input.ICommand SwitchThemeCommand { get; set; }

    /// <summary>
    /// The toolkit generator turns this field into a BorderBrush property that raises
    /// PropertyChanged when set.
    /// </summary>
    [ObservableProperty]
    public SolidColorBrush _borderBrush;

}
