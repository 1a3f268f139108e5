/*
 * Records one app's total usage in seconds, whether it is a game, and an optional catalog id.
 */
namespace AlriTra.Models;

public sealed record ShareableAppUsage(
    string AppName,
    bool IsGame,
    int TotalSeconds,
    string? CatalogGameId = null);
