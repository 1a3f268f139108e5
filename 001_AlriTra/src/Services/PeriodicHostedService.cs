using ApplicationInsights.Core.Interfaces;
using Microsoft.Extensions.Hosting;

namespace AlriTra.Services;

/// <summary>
/// The loop the app's periodic hosted services share: on each tick of a fixed interval the job
/// runs if ShouldRun holds; a failed run is logged and the loop goes on until the host stops.
/// </summary>
public abstract class PeriodicHostedService : BackgroundService
{
    private readonly TimeSpan _interval;
    private readonly ILoggerService _logger;

    protected PeriodicHostedService(TimeSpan interval, ILoggerService logger)
    {
        _interval = interval;
        _logger = logger;
    }

    protected abstract bool ShouldRun();

    protected abstract Task RunOnceAsync(CancellationToken cancellationToken);

    protected override async Task ExecuteAsync(CancellationToken stoppingToken)
    {
        using var timer = new PeriodicTimer(_interval);
        try
        {
            // ConfigureAwait(false) moves the loop off the UI thread the host was started on.
            while (await timer.WaitForNextTickAsync(stoppingToken).ConfigureAwait(false))
            {
                if (!ShouldRun())
                {
                    continue;
                }

                try
                {
                    await RunOnceAsync(stoppingToken);
                }
                catch (Exception ex) when (!stoppingToken.IsCancellationRequested)
                {
                    _logger.LogException(ex);
                }
            }
        }
        catch (OperationCanceledException)
        {
            // The host is stopping.
        }
    }
}
