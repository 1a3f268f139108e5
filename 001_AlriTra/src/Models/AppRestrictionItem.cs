/*
 * Observable row for an app restriction with name, type and icon glyph, each starting empty so
 * bound text is never null.
 */
using CommunityToolkit.Mvvm.ComponentModel;

namespace AlriTra.Models;

// Backing fields; CommunityToolkit [ObservableProperty] source-generates the public properties.
#pragma warning disable CS0169
public partial class AppRestrictionItem : ObservableObject
{
    [ObservableProperty]
    private string name = string.Empty;

    [ObservableProperty]
    private string type = string.Empty;

    [ObservableProperty]
    private string iconGlyph = string.Empty;
}
