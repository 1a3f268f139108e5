/*
 * Runs a refresh callback on a fixed interval, but only while the page is open and the window is
 * visible. Start waits one full interval before the first refresh. Showing the window again
 * refreshes at once if the page is open. Every Run cancels the previous token source first, so
 * only the newest loop holds a live token.
 */
namespace AlriTra.Helpers;

public sealed class PageRefreshLoop
{
    private readonly TimeSpan _interval;
    private readonly Func<CancellationToken, Task> _refresh;
    private CancellationTokenSource? _cancellation;
    private bool _isPageOpen;
    private bool _isWindowVisible = true;

    public PageRefreshLoop(TimeSpan interval, Func<CancellationToken, Task> refresh)
    {
        _interval = interval;
        _refresh = refresh;
    }

    public void Start()
    {
        _isPageOpen = true;
        Run(refreshNow: false);
    }

    public void Stop()
    {
        _isPageOpen = false;
        Cancel();
    }

    public void SetWindowVisible(bool isVisible)
    {
        // Repeated reports of the same visibility return early, so they neither restart the timer
        // nor trigger an immediate refresh.
        if (_isWindowVisible == isVisible)
        {
            return;
        }

        _isWindowVisible = isVisible;
        if (!isVisible)
        {
            Cancel();
        }
        else if (_isPageOpen)
        {
            Run(refreshNow: true);
        }
    }

    private void Run(bool refreshNow)
    {
        Cancel();
        if (!_isWindowVisible)
        {
            return;
        }

        _cancellation = new CancellationTokenSource();
        // The loop is not awaited. Stopping it goes only through cancelling this token.
        _ = RunAsync(refreshNow, _cancellation.Token);
    }

    private void Cancel()
    {
        _cancellation?.Cancel();
        _cancellation?.Dispose();
        _cancellation = null;
    }

    private async Task RunAsync(bool refreshNow, CancellationToken cancellationToken)
    {
        // The timer is disposed when the loop ends, whether by cancellation or by the refresh
        // failing.
        using var timer = new PeriodicTimer(_interval);
        try
        {
            if (refreshNow)
            {
                await _refresh(cancellationToken);
            }

            while (await timer.WaitForNextTickAsync(cancellationToken))
            {
                await _refresh(cancellationToken);
            }
        }
        catch (OperationCanceledException)
        {
            // Expected when the loop is stopped or the window is hidden.
        }
    }
}
