using AlriTra.Models;
using Microsoft.UI.Text;
using Microsoft.UI.Xaml;
using Microsoft.UI.Xaml.Media;
using FontWeight = Windows.UI.Text.FontWeight;

namespace AlriTra.Helpers;

/// <summary>
/// Looks of the schedule screens that follow a state: today's row, the rules tabs, preset pills,
/// break-day chips and toggles, enforcement tones and the break row being edited. Brushes are
/// read from the app's theme resources on every call, so a theme change shows at the next
/// evaluation.
/// </summary>
public static class ScheduleUiHelper
{
    public static string EditBreakLabel => "Edit break";

    public static string DuplicateBreakLabel => "Duplicate break";

    public static string DeleteBreakLabel => "Delete break";

    /// <summary>
    /// Today's row is tinted; other rows show the surface under them. The second argument only
    /// makes a binding evaluate again (e.g. after a theme change) and is not read.
    /// </summary>
    public static Brush GetTodayRowBackground(bool isToday, int scheduleRowRenderTick) =>
        isToday ? Brush("AppBadgeBackgroundBrush") : Transparent;

    /// <summary>
    /// The child's schedule uses the same tint for today's row (and for the block running now).
    /// </summary>
    public static Brush GetChildTodayRowBackground(bool isToday, int scheduleRowRenderTick = 0) =>
        GetTodayRowBackground(isToday, scheduleRowRenderTick);

    public static Brush GetTodayDotFill(bool isToday) =>
        isToday ? Brush("AllowedHoursTodayBrush") : Transparent;

    /// <summary>"1 unsaved change", "3 unsaved changes".</summary>
    public static string FormatUnsavedChanges(int count) =>
        count == 1 ? "1 unsaved change" : $"{count} unsaved changes";

    public static FontWeight GetTabFontWeight(bool isSelected) =>
        isSelected ? FontWeights.SemiBold : FontWeights.Normal;

    public static Brush GetTabForeground(bool isSelected) =>
        Brush(isSelected ? "AppAccentPrimaryBrush" : "AppTextMutedBrush");

    public static Visibility GetTabUnderlineVisibility(bool isSelected) =>
        isSelected ? Visibility.Visible : Visibility.Collapsed;

    public static Brush GetPresetPillBackground(bool isActive) =>
        Brush(isActive ? "AppBadgeBackgroundBrush" : "AppSurfaceBrush");

    public static Brush GetPresetPillBorder(bool isActive) =>
        Brush(isActive ? "AppAccentPrimaryBrush" : "AppCardBorderBrush");

    public static Brush GetPresetPillForeground(bool isActive) =>
        Brush(isActive ? "AppAccentPrimaryBrush" : "TextFillColorPrimaryBrush");

    /// <summary>
    /// Read-only chips for the days a break runs on: active days stand out, the rest recede.
    /// </summary>
    public static Brush GetDayChipBackground(bool isActive) =>
        Brush(isActive ? "AppBadgeBackgroundBrush" : "AppSurfaceSunkenBrush");

    public static Brush GetDayChipForeground(bool isActive) =>
        Brush(isActive ? "AppAccentPrimaryBrush" : "AppTextMutedBrush");

    public static FontWeight GetDayChipFontWeight(bool isActive) =>
        isActive ? FontWeights.SemiBold : FontWeights.Normal;

    /// <summary>
    /// Day toggles in the break editor: a selected day is filled with the accent.
    /// </summary>
    public static Brush GetDayToggleBackground(bool isSelected) =>
        Brush(isSelected ? "AppAccentPrimaryBrush" : "AppSurfaceBrush");

    public static Brush GetDayToggleBorder(bool isSelected) =>
        Brush(isSelected ? "AppAccentPrimaryBrush" : "AppCardBorderBrush");

    public static Brush GetDayToggleForeground(bool isSelected) =>
        Brush(isSelected ? "AppAccentForegroundBrush" : "TextFillColorPrimaryBrush");

    public static FontWeight GetDayToggleFontWeight(bool isSelected) =>
        isSelected ? FontWeights.SemiBold : FontWeights.Normal;

    /// <summary>
    /// Off is muted; Warn and Blocking take the caution and critical colours their info bars use.
    /// </summary>
    public static Brush GetEnforcementToneBrush(EnforcementTone tone) => tone switch
    {
        EnforcementTone.Warn => Brush("SystemFillColorCautionBrush"),
        EnforcementTone.Blocking => Brush("SystemFillColorCriticalBrush"),
        _ => Brush("AppTextMutedBrush"),
    };

    /// <summary>
    /// The break row being edited is outlined in the accent; other rows have no outline.
    /// </summary>
    public static Brush GetBreakRowBorder(bool isEditing) =>
        isEditing ? Brush("AppAccentPrimaryBrush") : Transparent;

    public static Thickness GetBreakRowBorderThickness(bool isEditing) =>
        new(isEditing ? 2 : 0);

    private static Brush Transparent => new SolidColorBrush(Microsoft.UI.Colors.Transparent);

    private static Brush Brush(string resourceKey) => ThemeResourceHelper.GetBrush(resourceKey);
}
