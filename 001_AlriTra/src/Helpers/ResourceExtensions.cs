/*
 * Looks up localized strings and builds Windows toast XML for limit, time bank, break, schedule
 * and general notifications. Raw notification text goes through GetNotificationPresentation, which
 * takes a limit type from the caller or from keywords in the text and then picks a title, body,
 * optional detail line and buttons. The Generate methods splice that record into toast XML through
 * BuildToastDetailText and BuildToastActions. Every interpolated display string, including the
 * image path, is XML-escaped with SecurityElement.Escape.
 */
using Microsoft.Windows.ApplicationModel.Resources;

namespace AlriTra.Helpers;
// Some APIs like the Windows AppNotifications API don't support ms-resource:/// URI (just yet). 
// Here we use the ResourceLoader class directly as a workaround.
public static class ResourceExtensions
{
    /// <summary>
    /// One loader, built with the parameterless constructor and held in a static field, serves
    /// every GetLocalized lookup.
    /// </summary>
    private static readonly ResourceLoader _resourceLoader = new ResourceLoader();
    /// <summary>
    /// These icon glyphs are stored in NotificationPresentation. TimeBankGlyph is also the
    /// DetailIconGlyph of every preset.
    /// </summary>
    private const string GameTimeGlyph = "\uE7FC";
    private const string ScreenTimeGlyph = "\uE8F1";
    private const string TimeBankGlyph = "\uE8C7";
    private const string BreakGlyph = "\uE823";
    private const string ScheduleGlyph = "\uE787";
    private const string GeneralGlyph = "\uE91C";

    /// <summary>
    /// An extension on the key string, so callers write "Key".GetLocalized(). The result for an
    /// unknown key is whatever ResourceLoader.GetString returns.
    /// </summary>
    public static string GetLocalized(this string resourceKey)
    {
        return _resourceLoader.GetString(resourceKey);
    }
    /// <summary>
    /// No limit type is passed, so the presentation infers one from the text. imagePath is a prefix
    /// joined directly to "Assets/logo.ico" and needs its own trailing separator; for example
    /// "C:\App\" becomes "C:\App\Assets/logo.ico".
    /// </summary>
    public static string GenerateToastPayload(this string customText, string imagePath, bool isCritical = false)
    {
        // Critical notifications use "high"/"urgent" priority.
        // The "tag" collapses a re-fired critical notification into the one already on screen.
        var priority = isCritical ? "high" : "default";
        var scenario = isCritical ? "urgent" : "default";
        var tag = isCritical ? "critical" : "normal";
        // With no action overrides, only the time bank and general cases get a primary button from
        // their defaults. Game time, screen time, break and schedule toasts show Dismiss alone.
        var presentation = customText.GetNotificationPresentation();
        // When there is no detail, BuildToastDetailText returns an empty string, so the XML gets a
        // blank line and no empty text element.
        return $"""
        <toast launch='action=ToastClick' priority='{priority}' scenario='{scenario}' tag='{tag}'>
          <visual>
            <binding template='ToastGeneric'>
              <text>{System.Security.SecurityElement.Escape(presentation.Title)}</text>
              <text>{System.Security.SecurityElement.Escape(presentation.Body)}</text>
              {BuildToastDetailText(presentation)}
              <image placement='appLogoOverride' hint-crop='circle' src='{System.Security.SecurityElement.Escape(imagePath)}Assets/logo.ico'/>
            </binding>
          </visual>
          <actions>
            {BuildToastActions(presentation)}
          </actions>
          <audio src='ms-winsoundevent:Notification.Default'/>
        </toast>
        """;
    }

    /// <summary>
    /// The priority, scenario and tag are fixed at the critical values, so this toast collapses
    /// with critical toasts from GenerateToastPayload. The Request More Time button replaces
    /// whatever primary button the presentation would have chosen.
    /// </summary>
    public static string GenerateToastPayloadWithRequestMoreTime(this string customText, string imagePath, string limitType)
    {
        // The limit type is URL-escaped for the argument string; the ampersand is written as
        // "&amp;" because the arguments go into the XML unescaped.
        var encodedLimitType = Uri.EscapeDataString(limitType);
        // A limitType other than Game, GameTime, Screen or ScreenTime normalizes to null, so the
        // text's keywords decide the case. The raw value still goes, escaped, into the button
        // arguments.
        var presentation = customText.GetNotificationPresentation(limitType, "Request More Time", $"action=RequestMoreTime&amp;limitType={encodedLimitType}");
        return $"""
        <toast launch='action=ToastClick' priority='high' scenario='urgent' tag='critical'>
          <visual>
            <binding template='ToastGeneric'>
              <text>{System.Security.SecurityElement.Escape(presentation.Title)}</text>
              <text>{System.Security.SecurityElement.Escape(presentation.Body)}</text>
              {BuildToastDetailText(presentation)}
              <image placement='appLogoOverride' hint-crop='circle' src='{System.Security.SecurityElement.Escape(imagePath)}Assets/logo.ico'/>
            </binding>
          </visual>
          <actions>
            {BuildToastActions(presentation)}
          </actions>
          <audio src='ms-winsoundevent:Notification.Default'/>
        </toast>
        """;
    }

    /// <summary>
    /// Describes one toast for every builder. Title and Body become the first two text lines and
    /// DetailText an optional third. The secondary action is always rendered, and the primary one
    /// only when both its text and its arguments are non-blank.
    /// </summary>
    public sealed record NotificationPresentation(
        string Type,
        string Title,
        string Body,
        string IconGlyph,
        string? DetailText,
        string DetailIconGlyph,
        string SecondaryActionText,
        string SecondaryActionArguments,
        string? PrimaryActionText,
        string? PrimaryActionArguments);

    /// <summary>
    /// An extension on the title. Blank button labels fall back to the English defaults. This
    /// builder skips GetNotificationPresentation, sets no priority or scenario, and emits no detail
    /// line.
    /// </summary>
    public static string GenerateTimeBankPausedToastPayload(this string title, string message, string imagePath, string dismissText = "Dismiss", string viewTimeBankText = "View my time bank")
    {
        var presentation = new NotificationPresentation(
            Type: "TimeBankPaused",
            Title: title,
            Body: message,
            IconGlyph: TimeBankGlyph,
            DetailText: null,
            DetailIconGlyph: TimeBankGlyph,
            SecondaryActionText: string.IsNullOrWhiteSpace(dismissText) ? "Dismiss" : dismissText,
            SecondaryActionArguments: "action=Dismiss",
            PrimaryActionText: string.IsNullOrWhiteSpace(viewTimeBankText) ? "View my time bank" : viewTimeBankText,
            PrimaryActionArguments: "action=Schedule");

        // Its own tag keeps it separate from the "critical" and "normal" toasts, so it does not
        // collapse into them.
        return $"""
        <toast launch='action=ToastClick' tag='timebankpaused'>
          <visual>
            <binding template='ToastGeneric'>
              <text>{System.Security.SecurityElement.Escape(presentation.Title)}</text>
              <text>{System.Security.SecurityElement.Escape(presentation.Body)}</text>
              <image placement='appLogoOverride' hint-crop='circle' src='{System.Security.SecurityElement.Escape(imagePath)}Assets/logo.ico'/>
            </binding>
          </visual>
          <actions>
            {BuildToastActions(presentation)}
          </actions>
          <audio src='ms-winsoundevent:Notification.Default'/>
        </toast>
        """;
    }

    /// <summary>
    /// Builds text that GetNotificationPresentation treats as the time bank case. ("Game", 45)
    /// gives "Game time limit reached - using Time Bank (45 min available).", which contains "game
    /// time", "using Time Bank" and a matching minutes phrase. Any limit type other than Game or
    /// GameTime, including null or an unknown value, is labelled "Screen".
    /// </summary>
    public static string BuildTimeBankContinuationMessage(string limitType, int minutesAvailable)
    {
        var label = NormalizeLimitType(limitType) == "GameTime" ? "Game" : "Screen";
        return $"{label} time limit reached - using Time Bank ({minutesAvailable} min available).";
    }

    public static NotificationPresentation GetNotificationPresentation(
        this string customText,
        string? limitType = null,
        string? primaryActionText = null,
        string? primaryActionArguments = null)
    {
        // The fallback message contains none of the keywords checked below, so blank text ends in
        // the General case unless a limit type is passed.
        var text = string.IsNullOrWhiteSpace(customText)
            ? "AlriTra restriction is in effect."
            : customText.Trim();

        // An explicit, recognised limit type wins. Otherwise the text's wording decides, and null
        // leaves only the keyword-based cases.
        var normalizedLimitType = NormalizeLimitType(limitType) ?? InferLimitType(text);
        var isGameTime = normalizedLimitType == "GameTime";
        var isScreenTime = normalizedLimitType == "ScreenTime";

        // The time bank check runs first, so such a message is not shown as a plain limit. It
        // still needs a limit type, so "using Time Bank" text without game or screen wording falls
        // through to the later checks.
        if (text.Contains("using Time Bank", StringComparison.OrdinalIgnoreCase) && (isGameTime || isScreenTime))
        {
            // Title and body are replaced by fixed wording. The caller's text survives only as the
            // minutes extracted into DetailText.
            return new NotificationPresentation(
                Type: isGameTime ? "GameTimeBank" : "ScreenTimeBank",
                Title: isGameTime ? "Game time limit reached." : "Screen time limit reached.",
                Body: "You are now using time from your Time Bank.",
                IconGlyph: isGameTime ? GameTimeGlyph : ScreenTimeGlyph,
                DetailText: ExtractAvailableMinutesText(text),
                DetailIconGlyph: TimeBankGlyph,
                SecondaryActionText: "Dismiss",
                SecondaryActionArguments: "action=Dismiss",
                PrimaryActionText: primaryActionText ?? "View my time bank",
                PrimaryActionArguments: primaryActionArguments ?? "action=Schedule");
        }

        // The game and screen cases keep the caller's text as the body and pass the action
        // overrides through unchanged, so without overrides they have no primary button.
        if (isGameTime)
        {
            return new NotificationPresentation(
                Type: "GameTime",
                Title: GetLimitTitle(text, "Game time"),
                Body: text,
                IconGlyph: GameTimeGlyph,
                DetailText: null,
                DetailIconGlyph: TimeBankGlyph,
                SecondaryActionText: "Dismiss",
                SecondaryActionArguments: "action=Dismiss",
                PrimaryActionText: primaryActionText,
                PrimaryActionArguments: primaryActionArguments);
        }

        if (isScreenTime)
        {
            return new NotificationPresentation(
                Type: "ScreenTime",
                Title: GetLimitTitle(text, "Screen time"),
                Body: text,
                IconGlyph: ScreenTimeGlyph,
                DetailText: null,
                DetailIconGlyph: TimeBankGlyph,
                SecondaryActionText: "Dismiss",
                SecondaryActionArguments: "action=Dismiss",
                PrimaryActionText: primaryActionText,
                PrimaryActionArguments: primaryActionArguments);
        }

        // This is reached only when there is no limit type. The check matches a substring, so any
        // word containing "break" selects this case.
        if (text.Contains("break", StringComparison.OrdinalIgnoreCase))
        {
            return new NotificationPresentation(
                Type: "Break",
                Title: "Break reminder.",
                Body: text,
                IconGlyph: BreakGlyph,
                DetailText: null,
                DetailIconGlyph: TimeBankGlyph,
                SecondaryActionText: "Dismiss",
                SecondaryActionArguments: "action=Dismiss",
                PrimaryActionText: primaryActionText,
                PrimaryActionArguments: primaryActionArguments);
        }

        // "out of range" also counts as schedule wording, just as GetLimitTitle reads it as an
        // unavailable schedule.
        if (text.Contains("schedule", StringComparison.OrdinalIgnoreCase) || text.Contains("out of range", StringComparison.OrdinalIgnoreCase))
        {
            return new NotificationPresentation(
                Type: "Schedule",
                Title: "Schedule update.",
                Body: text,
                IconGlyph: ScheduleGlyph,
                DetailText: null,
                DetailIconGlyph: TimeBankGlyph,
                SecondaryActionText: "Dismiss",
                SecondaryActionArguments: "action=Dismiss",
                PrimaryActionText: primaryActionText,
                PrimaryActionArguments: primaryActionArguments);
        }

        // This is the final fallback: a generic title and, unless overridden, a Settings button.
        return new NotificationPresentation(
            Type: "General",
            Title: "AlriTra",
            Body: text,
            IconGlyph: GeneralGlyph,
            DetailText: null,
            DetailIconGlyph: TimeBankGlyph,
            SecondaryActionText: "Dismiss",
            SecondaryActionArguments: "action=Dismiss",
            PrimaryActionText: primaryActionText ?? "Settings",
            PrimaryActionArguments: primaryActionArguments ?? "action=Settings");
    }

    private static string BuildToastDetailText(NotificationPresentation presentation)
    {
        // Whitespace-only detail counts as absent, so no empty text element is emitted.
        if (string.IsNullOrWhiteSpace(presentation.DetailText))
        {
            return string.Empty;
        }

        return $"<text>{System.Security.SecurityElement.Escape(presentation.DetailText)}</text>";
    }

    /// <summary>
    /// The secondary button is always emitted and placed last. The primary button goes before it
    /// only when both its label and arguments are non-blank, so a label without arguments is
    /// dropped.
    /// </summary>
    private static string BuildToastActions(NotificationPresentation presentation)
    {
        var secondaryAction = $"<action content='{System.Security.SecurityElement.Escape(presentation.SecondaryActionText)}' arguments='{presentation.SecondaryActionArguments}'/>";
        if (string.IsNullOrWhiteSpace(presentation.PrimaryActionText) || string.IsNullOrWhiteSpace(presentation.PrimaryActionArguments))
        {
            return secondaryAction;
        }

        return $"""
        <action content='{System.Security.SecurityElement.Escape(presentation.PrimaryActionText)}' arguments='{presentation.PrimaryActionArguments}'/>
            {secondaryAction}
        """;
    }

    /// <summary>
    /// Game wording is checked before screen wording, so text that mentions both counts as game
    /// time.
    /// </summary>
    private static string? InferLimitType(string text)
    {
        if (text.Contains("game time", StringComparison.OrdinalIgnoreCase) || text.Contains("game limit", StringComparison.OrdinalIgnoreCase))
        {
            return "GameTime";
        }

        if (text.Contains("screen time", StringComparison.OrdinalIgnoreCase) || text.Contains("screen limit", StringComparison.OrdinalIgnoreCase))
        {
            return "ScreenTime";
        }

        return null;
    }

    /// <summary>
    /// Accepts the short and long forms case-insensitively and returns the long form. Any other
    /// value yields null, which sends the caller to keyword inference.
    /// </summary>
    private static string? NormalizeLimitType(string? limitType)
    {
        if (string.IsNullOrWhiteSpace(limitType))
        {
            return null;
        }

        if (limitType.Equals("Game", StringComparison.OrdinalIgnoreCase) ||
            limitType.Equals("GameTime", StringComparison.OrdinalIgnoreCase))
        {
            return "GameTime";
        }

        if (limitType.Equals("Screen", StringComparison.OrdinalIgnoreCase) ||
            limitType.Equals("ScreenTime", StringComparison.OrdinalIgnoreCase))
        {
            return "ScreenTime";
        }

        return null;
    }

    /// <summary>
    /// Reached-limit phrases are checked first, then "out of range" or any occurrence of "only",
    /// and otherwise the title is a warning. For example, "Game time is only allowed after school"
    /// with the label "Game time" gives "Game time schedule unavailable."
    /// </summary>
    private static string GetLimitTitle(string text, string label)
    {
        if (text.Contains("limit has been reached", StringComparison.OrdinalIgnoreCase) ||
            text.Contains("limit reached", StringComparison.OrdinalIgnoreCase))
        {
            return $"{label} limit reached.";
        }

        if (text.Contains("out of range", StringComparison.OrdinalIgnoreCase) ||
            text.Contains("only", StringComparison.OrdinalIgnoreCase))
        {
            return $"{label} schedule unavailable.";
        }

        return $"{label} warning.";
    }

    /// <summary>
    /// Matches "(45 min available)", "(45 mins available)" or "(45 minutes available)" in any case
    /// and rewrites it as "45 Minutes available". No match gives null, which hides the detail line.
    /// </summary>
    private static string? ExtractAvailableMinutesText(string text)
    {
        var match = System.Text.RegularExpressions.Regex.Match(
            text,
            @"\((?<minutes>\d+)\s*min(?:ute)?s?\s+available\)",
            System.Text.RegularExpressions.RegexOptions.IgnoreCase);

        if (!match.Success)
        {
            return null;
        }

        return $"{match.Groups["minutes"].Value} Minutes available";
    }
}
