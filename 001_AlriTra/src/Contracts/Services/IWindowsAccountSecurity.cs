namespace AlriTra.Contracts.Services;

/// <summary>
/// Inspects the identity of the operating system account that AlriTra is running
/// under. Family safety depends on children being <b>standard</b> users; if AlriTra
/// were launched from an elevated (administrator) token it would be able to dismiss the
/// very UAC prompts it needs to warn the user with, so we detect that situation and
/// refuse to operate rather than silently lose protection.
/// </summary>
public interface IWindowsAccountSecurity
{
    /// <returns>
    /// <see langword="true"/> when the running identity carries the <b>full</b>
    /// administrator token; <see langword="false"/> for elevated-to-administrator-group
    /// standard accounts or any non-administrator account. Also returns <see langword="false"/>
    /// on platforms or tokens that cannot be inspected.
    /// </returns>
    bool IsCurrentAccountAdministrator();
}
