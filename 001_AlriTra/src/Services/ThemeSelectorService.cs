/*
 * Keeps the app's selected ElementTheme, loads it from local settings at startup and saves it
 * under one key when it changes. It applies the theme to the main window's root element, title bar
 * and accent resources.
 */
using AlriTra.Contracts.Services;
using AlriTra.Helpers;

using Microsoft.UI.Xaml;

namespace AlriTra.Services;

public class ThemeSelectorService : IThemeSelectorService
{
    private const string SettingsKey = "AppBackgroundRequestedTheme";
    private readonly ILocalSettingsService _localSettingsService;
    public ElementTheme Theme { get; set; }

    public ThemeSelectorService(ILocalSettingsService localSettingsService)
    {
        _localSettingsService = localSettingsService;
    }

    public async Task InitializeAsync()
    {
        // Only the accent resources are applied here; the window's root element and title bar are
        // themed by SetRequestedThemeAsync.
        Theme = await LoadThemeFromSettingsAsync();
        AccentThemeApplier.Apply(Theme);
        await Task.CompletedTask;
    }

    public async Task SetThemeAsync(ElementTheme theme)
    {
        Theme = theme;

        // The theme is applied before it is saved, and the stored value is the enum name, for
        // example "Dark".
        await SetRequestedThemeAsync();
        await SaveThemeInSettingsAsync(Theme);
    }

    public async Task SetRequestedThemeAsync()
    {
        // When the window content is not a FrameworkElement, only the accent is applied.
        if (App.MainWindow.Content is FrameworkElement frameworkElement)
        {
            frameworkElement.RequestedTheme = Theme;
            TitleBarHelper.UpdateTitleBar(Theme);
        }

        AccentThemeApplier.Apply(Theme);
        await Task.CompletedTask;
    }

    private async Task<ElementTheme> LoadThemeFromSettingsAsync()
    {
        var themeName = await _localSettingsService.ReadSettingAsync<string>(SettingsKey);

        // A missing or unrecognised stored name fails to parse and falls back to Default; "Dark"
        // parses to ElementTheme.Dark.
        if (Enum.TryParse(themeName, out ElementTheme cacheTheme))
        {
            return cacheTheme;
        }

        return ElementTheme.Default;
    }

    private async Task SaveThemeInSettingsAsync(ElementTheme theme)
    {
        await _localSettingsService.SaveSettingAsync(SettingsKey, theme.ToString());
    }
}
