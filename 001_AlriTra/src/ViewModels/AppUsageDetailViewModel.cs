/*
 * Backs the detail view for one app's usage. It holds observable durations, tracking flags, a
 * confidence badge and an icon, all refreshed when UpdateFromApps is handed the latest usage map.
 * The track and untrack commands write through the game repository, flip IsTracked and raise
 * AppTracked or AppUntracked. Subscribers to those events are added and removed through
 * AttachHandlers and DetachHandlers. Icon loading runs off the UI thread and checks a shared
 * request counter, so only the newest load ever sets AppIcon.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using AlriTra.Contracts.Services;
using AlriTra.Core.Contracts.Classification;
using AlriTra.Helpers;
using Microsoft.UI.Xaml.Media;
using Microsoft.UI.Xaml.Media.Imaging;
using System;

namespace AlriTra.ViewModels;

public partial class AppUsageDetailViewModel : ObservableObject
{
    /// <summary>
    /// This is captured from the constructing thread, and finished icons are queued back onto it.
    /// </summary>
    private readonly Microsoft.UI.Dispatching.DispatcherQueue _dispatcherQueue = Microsoft.UI.Dispatching.DispatcherQueue.GetForCurrentThread();
    private readonly IGameRepository _gameRepository;
    /// <summary>
    /// Each icon load increments this counter. A load whose id no longer matches has been
    /// superseded and disposes its bitmap instead of showing it.
    /// </summary>
    private long _iconLoadRequestId;

    [ObservableProperty]
    private string _appName = string.Empty;

    [ObservableProperty]
    private bool _isActive;

    [ObservableProperty]
    private TimeSpan _totalDuration;

    [ObservableProperty]
    private TimeSpan _trackedDuration;

    [ObservableProperty]
    private bool _isTracked;

    [ObservableProperty]
    private bool _isIgnored;

    [ObservableProperty]
    private string _processPath;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(ConfidenceBadgeText))]
    private double _confidenceScore;

    [ObservableProperty]
    [NotifyPropertyChangedFor(nameof(HasConfidenceBadge), nameof(ConfidenceBadgeText))]
    private GameConfidenceTier _confidenceTier;

    public bool HasConfidenceBadge => ConfidenceTier != GameConfidenceTier.Unknown;

    /// <summary>
    /// The score is formatted with no decimals, so a score of 87.6 shows as 88%.
    /// </summary>
    public string ConfidenceBadgeText => $"{ConfidenceTier} ({ConfidenceScore:0}%)";

    [ObservableProperty]
    private ImageSource _appIcon;

    public event Action<string> AppTracked;
    public event Action<string> AppUntracked;

    public AppUsageDetailViewModel(IGameRepository gameRepository)
    {
        _gameRepository = gameRepository;
    }

    [RelayCommand]
    private void TrackAppUsage()
    {
        // The guard stops repeated invocations from writing to the repository or raising the event
        // twice.
        if (!IsTracked)
        {
            _gameRepository.TrackGame(AppName);
            IsTracked = true;
            AppTracked?.Invoke(AppName);
        }
    }

    [RelayCommand]
    private void UnTrackAppUsage()
    {
        if (IsTracked)
        {
            _gameRepository.UntrackGame(AppName);
            IsTracked = false;
            AppUntracked?.Invoke(AppName);
        }
    }

    public void UpdateFromApps(System.Collections.Generic.Dictionary<string, AlriTra.Models.AppUsageDetail> apps, string currentAppName)
    {
        // An app missing from the map keeps its previous values, and only IsActive is recomputed.
        if (apps.TryGetValue(AppName, out var details))
        {
            TotalDuration = details.TotalDuration;
            TrackedDuration = details.TrackedDuration;
            ConfidenceScore = details.ConfidenceScore;
            ConfidenceTier = details.ConfidenceTier;
            // Only a changed path starts an icon load, so refreshes that carry the same path do
            // not extract the icon again.
            if (details.ProcessPath != ProcessPath)
            {
                ProcessPath = details.ProcessPath;
                if (!string.IsNullOrEmpty(ProcessPath))
                {
                    LoadIconAsync(ProcessPath);
                }
            }
        }
        IsActive = AppName.Equals(currentAppName, StringComparison.OrdinalIgnoreCase);
    }

    /// <summary>
    /// Any exception from extraction is caught below, so nothing escapes this async void method.
    /// </summary>
    private async void LoadIconAsync(string processPath)
    {
        var requestId = System.Threading.Interlocked.Increment(ref _iconLoadRequestId);
        try
        {
            var softwareBitmap = await System.Threading.Tasks.Task.Run(() => IconExtractor.GetSoftwareBitmapIconAsync(processPath));
            
            // A newer load started while extraction ran, so this bitmap is stale.
            if (System.Threading.Interlocked.Read(ref _iconLoadRequestId) != requestId)
            {
                softwareBitmap?.Dispose();
                return;
            }
            
            if (softwareBitmap != null)
            {
                _dispatcherQueue.TryEnqueue(() =>
                {
                    // Second check inside enqueue covers the window between Task.Run return and UI thread execution
                    if (System.Threading.Interlocked.Read(ref _iconLoadRequestId) != requestId)
                    {
                        softwareBitmap.Dispose();
                        return;
                    }
                    try
                    {
                        var source = new SoftwareBitmapSource();
                        // Continue to dispose the bitmap once it's processed, regardless of outcome
                        source.SetBitmapAsync(softwareBitmap).AsTask().ContinueWith(t => softwareBitmap.Dispose(), System.Threading.Tasks.TaskScheduler.Default);
                        
                        // The icon is assigned before SetBitmapAsync completes, and the bitmap is
                        // disposed only after that task finishes.
                        AppIcon = source;
                    }
                    catch (Exception)
                    {
                        softwareBitmap.Dispose();
                    }
                });
            }
        }
        catch (Exception)
        {
            // Ignore silently
        }
    }

    /// <summary>
    /// Pass the same delegate instances to DetachHandlers later, or they stay subscribed.
    /// </summary>
    public void AttachHandlers(Action<string> onTracked, Action<string> onUntracked)
    {
        AppTracked += onTracked;
        AppUntracked += onUntracked;
    }

    public void DetachHandlers(Action<string> onTracked, Action<string> onUntracked)
    {
        AppTracked -= onTracked;
        AppUntracked -= onUntracked;
    }


}
