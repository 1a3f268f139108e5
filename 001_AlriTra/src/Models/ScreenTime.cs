/*
 * Holds observable screen-time state (time used, a progress value and its text), with change
 * notifications generated by the MVVM toolkit.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace AlriTra.Models;

public partial class ScreenTime : ObservableRecipient
{
    [ObservableProperty]
    private TimeSpan _screenTimeUsed;

    [ObservableProperty]
    private double _screenTimeProgress;

    [ObservableProperty]
    private string _screenTimeProgressText = "";
}
