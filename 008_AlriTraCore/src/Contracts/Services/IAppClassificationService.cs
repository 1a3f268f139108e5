using AlriTra.Core.Contracts.Classification;

namespace AlriTra.Core.Contracts.Services;

/// <summary>
/// Coordinates built-in and user-defined allow/block rules and exposes generic-named APIs for legacy call sites.
/// </summary>
public interface IAppClassificationService
{
    /// <summary>
    /// Returns a broad game-likeness flag.
    /// </summary>
    bool IsGame(string windowTitle);

    /// <summary>
    /// Primary classification entry point: returns tier, score, and exclusion flags for the supplied signal bundle.
    /// </summary>
    GameClassificationResult Classify(GameClassificationContext context);

    /// <summary>
    /// Removes persisted user rules for a window title token.
    /// </summary>
    void RemoveApp(string windowTitle);

    /// <summary>
    /// Explicitly classifies a title as game.
    /// </summary>
    void AddApp(string windowTitle);
}
