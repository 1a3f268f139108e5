/*
 * Display row for one top app, where the icon and placeholder flags come from IconUrl and IsGame.
 * Exactly one of icon, game placeholder or initial placeholder is true at a time.
 */
namespace AlriTra.Models;

/// <summary>
/// UI row for Child Portal quarterly top-apps pulse.
/// </summary>
public class ChildTopAppItem
{
    public string DisplayName { get; set; } = string.Empty;

    public string TimePlayedText { get; set; } = string.Empty;

    public bool IsGame { get; set; }

    /// <summary>Resolved icon URL — cached thumbnail, store art, or empty.</summary>
    public string? IconUrl { get; set; }

    public bool HasIcon => !string.IsNullOrEmpty(IconUrl);

    public bool HasStoreLink { get; set; }

    public string? StoreUri { get; set; }

    public string StoreLinkText { get; set; } = string.Empty;

    /// <summary>
    /// new Uri throws if StoreUri is set but not a valid absolute URI, including an empty string.
    /// </summary>
    public System.Uri? StoreNavigateUri =>
        StoreUri != null ? new System.Uri(StoreUri) : null;

    public bool ShowGamePlaceholder => !HasIcon && IsGame;

    public bool ShowInitialPlaceholder => !HasIcon && !IsGame;

    public string Initial
    {
        get
        {
            var name = DisplayName;
            // Returns the first letter or digit, upper-cased. For example, "(beta) tool" gives
            // "B", and a name with none, or an empty name, gives "?".
            for (var i = 0; i < name.Length; i++)
            {
                var c = name[i];
                if (char.IsLetterOrDigit(c))
                {
                    return char.ToUpperInvariant(c).ToString();
                }
            }

            return "?";
        }
    }
}
