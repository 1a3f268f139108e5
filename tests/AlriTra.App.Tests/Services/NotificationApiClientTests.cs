using System.Text.Json;
using System.Text.Json.Nodes;
using AlriTra.Services;
using AlriTra.Services.DTO.Notifications;
using AlriTra.Tests.Jobs;
using Microsoft.Extensions.DependencyInjection;
using Xunit;

namespace AlriTra.AppTests.Services;

/// <summary>The notification client against the backend stand-in, at root-relative /api/notification.</summary>
[Collection("Backend")]
public class NotificationApiClientTests(BackendFixture backend)
{
    [Fact]
    public async Task NotificationIsCreatedThenReadFromTheFeedAndMarkedRead()
    {
        using var provider = await backend.SignInAsync("notify@example.com");
        var client = ActivatorUtilities.CreateInstance<NotificationApiClient>(provider);

        // The server's answer comes back with a generated Id.
        var created = await client.CreateNotificationAsync(new() { Title = "More time?", Content = "15 minutes", Type = NotificationType.TimeRequest });

        Assert.NotNull(created);
        Assert.NotEmpty(created.Id);
        Assert.Equal(("More time?", NotificationType.TimeRequest), (created.Title, created.Type));

        // The server lists what was created in the feed the badge poll reads.
        await backend.StoreAsync(provider, "api/notification", JsonSerializer.Serialize(new { notifications = new[] { created } }, JsonSerializerOptions.Web));
        var feed = Assert.Single(await client.GetNotificationsAsync());
        Assert.Equal((created.Id, "15 minutes", NotificationType.TimeRequest), (feed.Id, feed.Content, feed.Type));

        // Read also marks received; received alone leaves the read flag as the server has it.
        Assert.True(await client.MarkNotificationAsReadAsync(created.Id));
        // A second id keeps the two status records apart, so the received-only call can be checked
        // alone.
        Assert.True(await client.MarkNotificationAsReceivedAsync(created.Id + "-2"));
        var read = JsonNode.Parse((await backend.StoredAsync(provider, $"api/notification/{created.Id}/status"))!)!;
        var received = JsonNode.Parse((await backend.StoredAsync(provider, $"api/notification/{created.Id}-2/status"))!)!;
        Assert.Equal((true, true), ((bool)read["isRead"]!, (bool)read["isReceived"]!));
        // Received alone sends no isRead, so the stored record has none.
        Assert.Equal((true, null), ((bool)received["isReceived"]!, received["isRead"]));
    }

    [Fact]
    public async Task GameTimeWarningReachesTheParentAsAChildUsageNotification()
    {
        using var provider = await backend.SignInAsync("notify-game@example.com");

        // A warning sent with 5 minutes left.
        await ActivatorUtilities.CreateInstance<NotificationApiClient>(provider).SendGameTimeLimitWarningAsync("Minecraft", 5);

        var sent = JsonNode.Parse((await backend.StoredAsync(provider, "api/notification/child-usage"))!)!;
        // remainingMinutes is read as a double. usageType and violationReason arrive as names.
        Assert.Equal(("Minecraft", "Game", 5.0, "None"), ((string?)sent["gameName"], (string?)sent["usageType"], (double)sent["remainingMinutes"]!, (string?)sent["violationReason"]));
        // The metadata is a JSON string nested in the body, so it is parsed a second time.
        Assert.Equal("GameTime", (string?)JsonNode.Parse((string)sent["metadata"]!)!["warningType"]);
    }
}
