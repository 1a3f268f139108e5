namespace AlriTra.Helpers.Usage;

/// <summary>
/// The limitType values the V2 usage API takes (IUsageServiceV2.GetTodayUsageAsync).
/// </summary>
public static class V2UsageType
{
    public const string ScreenTime = "ScreenTime";
    public const string GameTime = "GameTime";
}
