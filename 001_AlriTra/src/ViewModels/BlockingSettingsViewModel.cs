/*
 * Holds a break option record and a blocking-module flag fixed off.
 */
namespace AlriTra.ViewModels;
public sealed record BreakStartAfterOption(string Label, int Minutes);

public static class ChildControlsFeatureFlags
{
    public static bool BlockingModuleEnabled { get; } = false;
}
