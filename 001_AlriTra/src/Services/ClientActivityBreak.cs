namespace AlriTra.Services;

/// <summary>
/// The break in effect when the client reports its activity, as the parent's dashboard shows it
/// (break title, end, and whether it blocks only games).
/// </summary>
public sealed record ClientActivityBreak(string? Title, DateTime? EndsAtUtc, bool GamesOnly);
