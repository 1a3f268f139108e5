namespace AlriTra.Models;

/// <summary>
/// Where the Profile Triage wizard has sorted a Windows account (<see cref="ProfileTriageItem.State"/>).
/// </summary>
public enum ProfileTriageState
{
    /// <summary>Not sorted yet; every account starts here.</summary>
    Untriaged,

    /// <summary>The account belongs to a child; ProfileTriageItem.ChildProfileId names the profile.</summary>
    Child,
}
