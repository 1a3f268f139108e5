/*
 * Handles LimitScheduleChangedMessage by asking the screen-time and/or game-time tracking service
 * to re-evaluate enforcement, chosen by the message's LimitType string.
 */
using AlriTra.Contracts.Services;
using AlriTra.Events;

namespace AlriTra.Services;

/// <summary>
/// Re-evaluates local enforcement when limit settings change on the server.
/// </summary>
public sealed class TimeTrackingLimitsRefreshSubscriber : ISubscriber<LimitScheduleChangedMessage>
{
    private readonly IScreenTimeTrackingService _screenTimeTrackingService;
    private readonly IGameTimeTrackingService _gameTimeTrackingService;

    public TimeTrackingLimitsRefreshSubscriber(
        IScreenTimeTrackingService screenTimeTrackingService,
        IGameTimeTrackingService gameTimeTrackingService)
    {
        _screenTimeTrackingService = screenTimeTrackingService;
        _gameTimeTrackingService = gameTimeTrackingService;
    }

    public void OnEvent(LimitScheduleChangedMessage message)
    {
        // Two separate switches let "All" reach both services. "Screen" or "Game" triggers only
        // its own service, and any other value triggers neither.
        switch (message.LimitType)
        {
            case "Screen" or "All":
                _screenTimeTrackingService.EvaluateEnforcement();
                break;
        }

        switch (message.LimitType)
        {
            case "Game" or "All":
                _gameTimeTrackingService.EvaluateEnforcement();
                break;
        }
    }
}
