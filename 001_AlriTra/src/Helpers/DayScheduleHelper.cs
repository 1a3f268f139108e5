using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using Windows.UI;
using Windows.UI.ViewManagement;

namespace AlriTra.Helpers;

public static class DayScheduleHelper
{
    /// <summary>
    /// Fixed colours; only the card backgrounds vary by theme.
    /// </summary>
    private static readonly SolidColorBrush TodayBrush =
        new(Color.FromArgb(0xFF, 0x8A, 0x13, 0xA8));

    private static readonly SolidColorBrush DefaultBrush =
        new(Color.FromArgb(0xFF, 0xD4, 0xD4, 0xD4));

    private static readonly SolidColorBrush TodayCardBackgroundLight =
        new(Color.FromArgb(0xFF, 0xF6, 0xF2, 0xF7));

    private static readonly SolidColorBrush TodayCardBackgroundDark =
        new(Color.FromArgb(0xFF, 0x3A, 0x2F, 0x40));

    private static readonly SolidColorBrush DefaultCardBackgroundLight =
        new(Color.FromArgb(0xFF, 0xFF, 0xFF, 0xFF));

    private static readonly SolidColorBrush DefaultCardBackgroundDark =
        new(Color.FromArgb(0xFF, 0x2D, 0x2D, 0x2D));

    private static bool IsDarkTheme()
    {
        try
        {
            // Prefers the main window's resolved theme; any failure falls through to the OS colour
            // check.
            if (App.MainWindow?.Content is FrameworkElement fe)
            {
                return fe.ActualTheme == ElementTheme.Dark;
            }
        }
        catch
        {
        }

        try
        {
            var uiSettings = new UISettings();
            var fg = uiSettings.GetColorValue(UIColorType.Foreground);
            // A light system foreground implies a dark theme: all three channels above 128 count
            // as dark.
            return fg.R > 128 && fg.G > 128 && fg.B > 128;
        }
        catch
        {
            // Light is the default when neither source can be read.
            return false;
        }
    }

    public static Brush GetBorderBrush(bool isToday) =>
        isToday ? TodayBrush : DefaultBrush;

    public static Thickness GetBorderThickness(bool isToday) =>
        new(isToday ? 2.0 : 1.0);

    /// <summary>
    /// Card background for day rows. The second argument exists so expandable rows can force a re-evaluate
    /// while the OS black/white theme changes without the window <see cref="FrameworkElement.ActualTheme"/>
    /// path unexpectedly agreeing — do not remove the parameter.
    /// </summary>
    public static Brush GetCardBackground(bool isToday, int scheduleRowRenderTick)
    {
        // The theme is re-read on every call, so the second argument only serves to make bindings
        // call again.
        var dark = IsDarkTheme();
        if (isToday)
        {
            return dark ? TodayCardBackgroundDark : TodayCardBackgroundLight;
        }

        return dark ? DefaultCardBackgroundDark : DefaultCardBackgroundLight;
    }

    /// <summary>
    /// The warning shows only when game minutes exceed screen minutes; equal limits are allowed.
    /// </summary>
    public static Visibility GetValidationVisibility(int gameMinutes, int screenMinutes) =>
        gameMinutes <= screenMinutes ? Visibility.Collapsed : Visibility.Visible;

    /// <summary>
    /// True when the game window (optional limits) is nested inside the enabled screen window.
    /// Invalid or incomplete time text is treated as valid until both values parse.
    /// </summary>
    public static bool IsGameWindowWithinScreenWindow(
        string? gameStart,
        string? gameEnd,
        string? screenStart,
        string? screenEnd)
    {
        // Any missing or unparsable time reports valid, so the warning stays hidden while the user
        // is still typing.
        if (!TimeOnly.TryParse(gameStart, out var gs)
            || !TimeOnly.TryParse(gameEnd, out var ge)
            || !TimeOnly.TryParse(screenStart, out var ss)
            || !TimeOnly.TryParse(screenEnd, out var se))
        {
            return true;
        }

        // Nesting is a plain time comparison, so windows crossing midnight are not handled as
        // wrapping.
        return gs >= ss && ge <= se;
    }

    public static Visibility GetWindowValidationVisibility(
        string? gameStart,
        string? gameEnd,
        string? screenStart,
        string? screenEnd) =>
        IsGameWindowWithinScreenWindow(gameStart, gameEnd, screenStart, screenEnd)
            ? Visibility.Collapsed
            : Visibility.Visible;

    public static Visibility GetTodayDotVisibility(bool isToday) =>
        isToday ? Visibility.Visible : Visibility.Collapsed;

    /// <summary>
    /// Corner radius for a day row in the card stack (including compact list mode). Top/bottom
    /// corners are only rounded on the first and last present day respectively.
    /// </summary>
    public static CornerRadius GetCardCornerRadius(int index, int totalCount) =>
        totalCount <= 1
            ? new CornerRadius(10)
            : index == 0
                ? new CornerRadius(10, 10, 0, 0)
                : index == totalCount - 1
                    ? new CornerRadius(0, 0, 10, 10)
                    : new CornerRadius(0);

    public static string FormatMinutesAsHours(int totalMinutes)
    {
        // Zero and negative totals both read "0m", unlike the hour-free "45m" for positive values.
        if (totalMinutes <= 0)
        {
            return "0m";
        }

        var hours = totalMinutes / 60;
        var minutes = totalMinutes % 60;
        if (hours > 0 && minutes > 0)
        {
            return $"{hours}h {minutes}m";
        }

        if (hours > 0)
        {
            return $"{hours}h";
        }

        return $"{minutes}m";
    }

    public static string GetGameTimeSummary(int gameTimeLimitMinutes) =>
        $"{FormatMinutesAsHours(gameTimeLimitMinutes)} Gaming";

    public static string GetScreenTimeSummary(int screenTimeLimitMinutes) =>
        $"{FormatMinutesAsHours(screenTimeLimitMinutes)} Screen";

    /// <summary>
    /// One compact time-window string for a day row header, e.g. <c>"7:00 - 7:35"</c>.
    /// </summary>
    public static string GetTimeRange(string start, string end) =>
        $"{start} - {end}";

    /// <summary>
    /// Each card draws its top and sides; only the last card adds the bottom edge, so stacked
    /// cards don't double the line between them.
    /// </summary>
    public static Thickness GetCardBorderThickness(int index, int totalCount)
    {
        // With a count of zero no index matches, so every card gets the top-and-sides border.
        if (index == totalCount - 1)
        {
            return new Thickness(1);
        }
        return new Thickness(1, 1, 1, 0);
    }

    public static string FormatDailyLimit(int minutes) => FormatMinutesAsHours(minutes);

    public static string GetMasterSwitchTitle(bool isEnabled) =>
        isEnabled ? "Time limits are active" : "Time limits are paused";
}
