/*
 * Shows two dialogs bound to a TimeBankTools object set through the Tools dependency property: one
 * to add time and one for history. Each button handler does nothing while Tools is null, prepares
 * the tools, then shows its dialog through ShowAsync, which opens at most one dialog at a time.
 */
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Controls;

namespace AlriTra.Views.Controls;

public sealed partial class TimeBankCard : UserControl
{
    public static readonly DependencyProperty ToolsProperty =
        DependencyProperty.Register(nameof(Tools), typeof(Models.TimeBankTools), typeof(TimeBankCard), new PropertyMetadata(null));

    /// <summary>
    /// Cleared in a finally block, so a failed show does not leave later clicks blocked.
    /// </summary>
    private bool _isDialogOpen;

    public TimeBankCard()
    {
        InitializeComponent();
    }

    public Models.TimeBankTools? Tools
    {
        get => (Models.TimeBankTools?)GetValue(ToolsProperty);
        set => SetValue(ToolsProperty, value);
    }

    private async void OnAddTimeClick(object sender, RoutedEventArgs e)
    {
        if (Tools is null)
        {
            return;
        }

        Tools.ResetAddForm();
        await ShowAsync(AddTimeDialog);
    }

    private async void OnHistoryClick(object sender, RoutedEventArgs e)
    {
        if (Tools is null || _isDialogOpen)
        {
            return;
        }

        // History loads before the dialog opens, and the guard above skips loading when a dialog
        // is already up.
        await Tools.LoadHistoryAsync();
        await ShowAsync(HistoryDialog);
    }

    private void OnAddCancelClick(object sender, RoutedEventArgs e)
    {
        AddTimeDialog.Hide();
    }

    private async void OnAddSubmitClick(object sender, RoutedEventArgs e)
    {
        // When AddAsync returns false the dialog stays open, so the form can be corrected.
        if (Tools is not null && await Tools.AddAsync())
        {
            AddTimeDialog.Hide();
        }
    }

    private void OnHistoryCloseClick(object sender, RoutedEventArgs e)
    {
        HistoryDialog.Hide();
    }

    private async Task ShowAsync(ContentDialog dialog)
    {
        if (_isDialogOpen)
        {
            return;
        }

        _isDialogOpen = true;
        try
        {
            // The card's XamlRoot and theme are copied so the dialog appears in the card's window
            // and matches its theme.
            dialog.XamlRoot = XamlRoot;
            dialog.RequestedTheme = ActualTheme;
            await dialog.ShowAsync();
        }
        finally
        {
            _isDialogOpen = false;
        }
    }
}
