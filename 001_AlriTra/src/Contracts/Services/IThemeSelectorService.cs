/*
 * Contract holding the current element theme, with async initialize, set and apply.
 */
using Microsoft.UI.Xaml;

namespace AlriTra.Contracts.Services;

public interface IThemeSelectorService
{
    ElementTheme Theme { get; }

    Task InitializeAsync();

    Task SetThemeAsync(ElementTheme theme);

    Task SetRequestedThemeAsync();
}
