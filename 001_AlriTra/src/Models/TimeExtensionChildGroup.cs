using System.Collections.ObjectModel;
using CommunityToolkit.Mvvm.ComponentModel;

namespace AlriTra.Models;

/// <summary>
/// A child's time-extension requests, split into pending and history.
/// </summary>
public partial class TimeExtensionChildGroup : ObservableObject
{
    /// <summary>
    /// UserId and Name default to empty strings so bindings never see null before they are filled.
    /// </summary>
    public string UserId { get; set; } = string.Empty;
    public string Name { get; set; } = string.Empty;
    /// <summary>
    /// The collections are settable, so a bound view must re-read them when an instance swaps a
    /// whole list.
    /// </summary>
    public ObservableCollection<TimeExtensionRequestItem> PendingRequests { get; set; } = new();
    public ObservableCollection<TimeExtensionRequestItem> HistoryRequests { get; set; } = new();
}
