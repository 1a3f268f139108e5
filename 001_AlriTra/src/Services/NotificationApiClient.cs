/*
 * Wraps the notification endpoints of the HTTP API: listing the current notifications, creating a
 * notification or a child-usage notification, and updating a notification's read or received
 * status. Each method turns a non-success status or an exception into a logged fallback of an
 * empty list, null or false, so callers never see those errors. Only cancellation of the list
 * fetch is passed on as an exception. SendGameTimeLimitWarningAsync builds a child-usage request
 * and sends it through CreateChildUsageNotificationAsync.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text.Json;
using System.Threading.Tasks;

using AlriTra.Core.Contracts.Services;
using AlriTra.Services.DTO.Notifications;

namespace AlriTra.Services;

/// <summary>
/// Service for managing child notifications via API
/// </summary>
public class NotificationApiClient : INotificationApiClient
{
    private readonly IHttpClientService _httpClient;
    private readonly ApplicationInsights.Core.Interfaces.ILoggerService _logger;

    public NotificationApiClient(
        IHttpClientService httpClient,
        ApplicationInsights.Core.Interfaces.ILoggerService logger)
    {
        _httpClient = httpClient;
        _logger = logger;
    }

    /// <summary>
    /// Get notifications for current child
    /// </summary>
    public Task<List<ApiNotification>> GetNotificationsAsync()
        => GetNotificationsAsync(System.Threading.CancellationToken.None);

    public async Task<List<ApiNotification>> GetNotificationsAsync(
        System.Threading.CancellationToken cancellationToken)
    {
        try
        {
            // Cancellation is checked before the request and again after the response, so a
            // cancelled call throws rather than returning data.
            cancellationToken.ThrowIfCancellationRequested();
            var response = await _httpClient.GetAsync<NotificationResponseWrapper>("/api/notification", cancellationToken);

            cancellationToken.ThrowIfCancellationRequested();
            // Success needs both a success status and a body. A 2xx reply with no body is logged
            // as an error, carrying that success code.
            if (response.HttpResponseMessage.IsSuccessStatusCode && response.Content is not null)
            {
                // A null list in the body becomes an empty list, so this method never returns
                // null.
                return response.Content.Notifications ?? new List<ApiNotification>();
            }

            _logger.LogEvent(
                "ApiGetNotifications_Error",
                new Dictionary<string, string>
                {
                    ["StatusCode"] = response.HttpResponseMessage.StatusCode.ToString()
                });
            return new List<ApiNotification>();
        }
        catch (OperationCanceledException)
        {
            // Rethrowing here lets callers tell cancellation apart from failure. Without it, the
            // general catch below would turn cancellation into an empty list.
            throw;
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            return new List<ApiNotification>();
        }
    }

    /// <summary>
    /// Create a new notification
    /// </summary>
    public async Task<ApiNotification?> CreateNotificationAsync(CreateNotificationRequest request)
    {
        try
        {
            var response = await _httpClient.PostAsync<CreateNotificationRequest, ApiNotification>("/api/notification", request);

            // A success reply without a body is logged as a failed creation and gives null.
            if (response.HttpResponseMessage.IsSuccessStatusCode && response.Content is not null)
            {
                _logger.LogEvent("NotificationCreated", new Dictionary<string, string>
                {
                    ["Title"] = request.Title
                });
                return response.Content;
            }

            _logger.LogEvent("NotificationCreationFailed", new Dictionary<string, string>
            {
                ["StatusCode"] = response.HttpResponseMessage.StatusCode.ToString()
            });
            return null;
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            return null;
        }
    }

    /// <summary>
    /// Create notification for child usage limit reached
    /// </summary>
    public async Task<bool> CreateChildUsageNotificationAsync(CreateChildUsageNotificationRequest request)
    {
        try
        {
            // This overload reads no response body, so only the status code decides success.
            var response = await _httpClient.PostAsync<CreateChildUsageNotificationRequest>("/api/notification/child-usage", request);

            if (response.HttpResponseMessage.IsSuccessStatusCode)
            {
                // "F1" gives one decimal place, for example 2.5 becomes "2.5" and 3 becomes "3.0".
                _logger.LogEvent("ChildUsageNotificationCreated", new Dictionary<string, string>
                {
                    ["GameName"] = request.GameName,
                    ["UsageType"] = request.UsageType,
                    ["RemainingMinutes"] = request.RemainingMinutes.ToString("F1")
                });
                return true;
            }

            _logger.LogEvent("ChildUsageNotificationFailed", new Dictionary<string, string>
            {
                ["StatusCode"] = response.HttpResponseMessage.StatusCode.ToString(),
                ["GameName"] = request.GameName
            });
            return false;
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            return false;
        }
    }

    /// <summary>
    /// Send notification for game time limit warning
    /// </summary>
    public async Task SendGameTimeLimitWarningAsync(string gameName, int remainingMinutes)
    {
        try
        {
            // The anonymous type's member names become the JSON property names. For example, "X"
            // with 5 minutes gives
            // {"gameName":"X","remainingMinutes":5,"usageType":"Game","warningType":"GameTime"}.
            var metadata = JsonSerializer.Serialize(new
            {
                gameName,
                remainingMinutes,
                usageType = "Game",
                warningType = "GameTime"
            });

            var request = new CreateChildUsageNotificationRequest
            {
                GameName = gameName,
                UsageType = "Game",
                RemainingMinutes = remainingMinutes,
                Metadata = metadata
            };

            // CreateChildUsageNotificationAsync already logs and swallows its own errors, so this
            // result only selects a second, game-specific event.
            var success = await CreateChildUsageNotificationAsync(request);

            if (success)
            {
                _logger.LogEvent("GameTimeWarningCreated", new Dictionary<string, string>
                {
                    ["GameName"] = gameName,
                    ["RemainingMinutes"] = remainingMinutes.ToString()
                });
            }
            else
            {
                _logger.LogEvent("GameTimeWarningFailed", new Dictionary<string, string>
                {
                    ["GameName"] = gameName,
                    ["RemainingMinutes"] = remainingMinutes.ToString()
                });
            }
        }
        catch (Exception ex)
        {
            // The call above never throws, so this catch mainly covers serialization and request
            // building.
            _logger.LogException(ex);
        }
    }

    /// <summary>
    /// Mark a notification as read
    /// </summary>
    public async Task<bool> MarkNotificationAsReadAsync(string notificationId)
    {
        try
        {
            // Marking a notification read also sets isReceived, so a read notification is always
            // reported as received as well.
            var request = new { isRead = true, isReceived = true };
            var response = await _httpClient.PutAsync($"/api/notification/{notificationId}/status", request);

            if (response.HttpResponseMessage.IsSuccessStatusCode)
            {
                _logger.LogEvent("NotificationMarkedAsRead", new Dictionary<string, string>
                {
                    ["NotificationId"] = notificationId
                });
                return true;
            }

            _logger.LogEvent("NotificationMarkAsReadFailed", new Dictionary<string, string>
            {
                ["NotificationId"] = notificationId,
                ["StatusCode"] = response.HttpResponseMessage.StatusCode.ToString()
            });
            return false;
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            return false;
        }
    }

    /// <summary>
    /// Acknowledge delivery after the desktop client receives and displays a notification.
    /// </summary>
    public async Task<bool> MarkNotificationAsReceivedAsync(string notificationId)
    {
        try
        {
            // Only isReceived is sent, so this body carries no read flag.
            var request = new { isReceived = true };
            var response = await _httpClient.PutAsync($"/api/notification/{notificationId}/status", request);

            if (response.HttpResponseMessage.IsSuccessStatusCode)
            {
                // Unlike marking as read, a successful receipt is not logged, and only failures
                // are recorded.
                return true;
            }

            _logger.LogEvent("NotificationMarkAsReceivedFailed", new Dictionary<string, string>
            {
                ["NotificationId"] = notificationId,
                ["StatusCode"] = response.HttpResponseMessage.StatusCode.ToString()
            });
            return false;
        }
        catch (Exception ex)
        {
            _logger.LogException(ex);
            return false;
        }
    }
}
