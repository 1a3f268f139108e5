/*
 * Observable warning settings and text; the toolkit generates a notifying property for each field.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace AlriTra.Contracts.Services;

public partial class WarningsData : ObservableObject
{
    [ObservableProperty] public int _warningMinutes;
    [ObservableProperty] public bool _warningBeforeTimeIsUp;
    [ObservableProperty] public bool _isForceShutDown;
    /// <summary>
    /// This field has no initializer, so it starts as null.
    /// </summary>
    [ObservableProperty] public string _warningText;
    [ObservableProperty] public bool _isWarningTextVisible;
}
