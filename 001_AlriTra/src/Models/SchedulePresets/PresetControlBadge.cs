namespace AlriTra.Models.SchedulePresets;

/// <summary>
/// One row of the preset card's "What this preset controls" summary — one of three domains
/// (daily limits, allowed hours, weekly allowance), mirroring the child detail page's domain
/// cards.
///
/// <para>Presented as a plain row rather than a badge: the state icon carries the
/// enabled/not-set meaning.</para></summary>
public sealed class PresetControlBadge
{
    /// <summary>
    /// <paramref name="isEnabled"/> is explicitly nullable: <c>null</c> means the preset payload
    /// didn't carry that control at all — the server omits <c>WeeklyAllowance</c> when disabled,
    /// and a payload can in principle omit any domain. Rendered neutrally ("not set") and in the
    /// tooltip, because that state is materially different from "carried but switched off" — it
    /// is the one case where applying the preset leaves a policy already on the target untouched.
    /// </summary>
    public PresetControlBadge(string label, string glyph, bool? isEnabled, string? enforcement, string valueText = "")
    {
        Label = label;
        Glyph = glyph;
        // Null stays apart from false: IsCarried records whether the domain was in the payload at
        // all.
        IsCarried = isEnabled.HasValue;
        // An omitted domain counts as not enabled, so IsForce and the Warn/Force wording only ever
        // apply to a carried, enabled domain.
        IsEnabled = isEnabled ?? false;
        // Only "ForceShutdown" (ignoring case) counts as force; any other value, including null,
        // reads as Warn.
        IsForce = IsEnabled && string.Equals(enforcement, "ForceShutdown", StringComparison.OrdinalIgnoreCase);
        ValueText = valueText;
    }

    public string Label { get; }
    public string Glyph { get; }

    /// <summary>Whether the preset carried this domain at all. When false the server omitted the
    /// domain from the payload and applying the preset leaves any policy the target already has
    /// unchanged — that is genuinely different from "carried, and switched off".</summary>
    public bool IsCarried { get; }
    public bool IsEnabled { get; }
    public bool IsForce { get; }

    /// <summary>
    /// The carried domain's own value, pre-formatted — weekly allowance's screen / gaming split
    /// ("1 h / 45 m") — or empty when the domain is a plain on/off switch.
    /// </summary>
    public string ValueText { get; }
    /// <summary>
    /// Whitespace-only text still counts as a value here, unlike the descriptions on the preset
    /// cards.
    /// </summary>
    public bool HasValue => !string.IsNullOrEmpty(ValueText);

    /// <summary>Accessible/automation text — the same string the view renders as the state
    /// label's <c>Text</c>, factored here so content tests and screen readers address the
    /// actual content rather than a re-derivation of it.</summary>
    public string DisplayText => IsCarried
        ? IsEnabled ? Label : $"{Label}: off"
        : $"{Label}: not set";

    /// <summary>The state's own tooltip — names the domain value (Warn / Force), disambiguating
    /// the one icon glyph the three states share.</summary>
    public string ToolTipText => IsCarried
        ? IsEnabled ? $"{Label} · {(IsForce ? "Force shutdown" : "Warn")}" : $"{Label}: off — applying this preset switches it off on the target"
        : $"{Label}: not set — applying this preset leaves the target's own setting alone";

    /// <summary>A stable key for the row's state — "Force", "Warn", "Off" or "Unset".</summary>
    public string StateKey => IsCarried
        ? IsEnabled ? (IsForce ? "Force" : "Warn") : "Off"
        : "Unset";
}
